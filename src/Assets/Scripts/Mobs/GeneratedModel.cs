/*
 * A model whose mesh is handed in through SetMesh and lit by rewriting its vertex colours. SetMesh
 * stores the mesh's colours as BaseLighting. Each light change scales their red channel into grey
 * colours and writes them back to the shared mesh. The model owns that mesh and destroys it when
 * the model itself is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class GeneratedModel : ModelBase
    {
        protected MeshFilter MeshFilter { get; set; }

        protected override void Awake()
        {
            base.Awake();
            MeshFilter = gameObject.GetComponentInChildren<MeshFilter>();
        }

        void OnDestroy()
        {
            // Destroys the mesh set by SetMesh along with the model, so a mesh passed in must not
            // be used by other objects.
            if (MeshFilter != null)
                Destroy(MeshFilter.sharedMesh);
        }

        protected Color32[] BaseLighting { get; set; }
        
        public override void SetLight(byte lightLevel)
        {
            // Skips the work when there is no mesh, the mesh is empty, or the level is unchanged.
            if(MeshFilter.sharedMesh == null || MeshFilter.sharedMesh.vertexCount == 0 || LightLevel == lightLevel)
                return;

            SetLightForcibly(lightLevel);
        }

        /// <summary>
        /// Needs BaseLighting from SetMesh first. For example, red 200 at coefficient 0.5 becomes
        /// (100,100,100,255); the other channels and alpha of the base colours are ignored.
        /// </summary>
        protected void SetLightForcibly(byte lightLevel)
        {
            float lightCoef = LightComputer.LightCoef[lightLevel];
            var modLighting = new Color32[BaseLighting.Length];
            for (int i = 0; i < modLighting.Length; i++)
            {
                byte c = (byte)(BaseLighting[i].r * lightCoef);
                modLighting[i] = new Color32(c, c, c, 255);
            }

            MeshFilter.sharedMesh.colors32 = modLighting;
            base.SetLight(lightLevel);
        }
        
        public virtual void SetMesh(Mesh mesh, params Material[] materials)
        {
            // The renderer is taken from the first child, while MeshFilter came from
            // GetComponentInChildren.
            var renderer = transform.GetChild(0).GetComponent<Renderer>();
            renderer.sharedMaterials = materials;
            MeshFilter.sharedMesh = mesh;
            // Mesh.colors32 returns a copy, so later writes to the mesh colours leave BaseLighting
            // untouched.
            BaseLighting = mesh.colors32;
        }

        public void SetMaterial(params Material[] materials)
        {
            var renderer = transform.GetChild(0).GetComponent<Renderer>();
            renderer.sharedMaterials = materials;
        }
        
        public Vector3 Scale
        {
            set { MeshFilter.gameObject.transform.localScale = value; }
        }
        
        public override IEnumerable<Tools.Tuple<Transform, Mesh>> Mesh
        {
            get { return new[] {new Tools.Tuple<Transform, Mesh>(MeshFilter.transform, MeshFilter.sharedMesh)}; }
        }

        public override Material Skin
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }
    }
}
