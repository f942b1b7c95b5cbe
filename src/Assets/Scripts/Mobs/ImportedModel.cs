/*
 * A model built from prefab renderers that all share one material copy made in Awake, so each
 * colour change reaches every renderer at once. Light changes set that material's colour from the
 * light level. ShowBlood flashes it toward red and tweens it back to the light colour, and PlayDie
 * tips the model over. Mesh exposes the current geometry, baking a skinned mesh when one is
 * present.
 */
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Assets.Scripts.Mobs
{
    public class ImportedModel : ModelBase
    {
        private const float MaxBloodTime = 1f;
        private Transform _transform;

        public Transform RenderersContainer;
        private Renderer[] _renderers;
        private Material _modelMaterial;
        
        [HideInInspector]
        public Color BloodColorTween;
        private Tweener _bloodTweener;
        
        protected override void Awake()
        {
            base.Awake();
            _transform = transform;
            _renderers = RenderersContainer.GetComponentsInChildren<Renderer>();
            // First() throws if RenderersContainer holds no renderers. The copy keeps colour edits
            // off the source material asset.
            _modelMaterial = new Material(_renderers.First().sharedMaterial);

            for(var i = 0; i < _renderers.Length;i++)
                _renderers[i].sharedMaterial = _modelMaterial;
        }

        public float PlayDie()
        {
            // Tips the model 90 degrees onto its right or left side with equal chance over 0.5
            // seconds. The returned 0.5 matches this duration, so callers can wait for it.
            HOTween.To(transform, 0.5f,
                new TweenParms()
                .Prop("rotation", _transform.rotation * Quaternion.FromToRotation(Vector3.up, Random.value < 0.5f ? Vector3.right : Vector3.left))
                .Ease(EaseType.EaseInCubic));

            return 0.5f;
        }

        public override Material Skin
        {
            get { return _modelMaterial; }
            // Copies properties instead of swapping the object, so every renderer keeps sharing
            // _modelMaterial.
            set { _modelMaterial.CopyPropertiesFromMaterial(value); }
        }

        void SetColor(Color color)
        {
            _modelMaterial.color = color;
        }

        public void ShowBlood(float severity)
        {
            var toColor = LightComputer.LightLevelToColor(LightLevel);
            // Severity is clamped to the range 0.5 to 1: a severity of 0.2 gives a colour halfway
            // to red, and 1 or more gives pure red.
            BloodColorTween = Color.Lerp(toColor, Color.red, Mathf.Clamp(severity, 0.5f, 1f));

            // The previous flash is killed, so two tweens never write the colour at once.
            if (_bloodTweener != null)
                _bloodTweener.Kill();
            // HOTween finds the field by the name "BloodColorTween", so renaming that field breaks
            // the tween.
            _bloodTweener = HOTween.To(this, MaxBloodTime, 
                new TweenParms()
                    .Prop("BloodColorTween", toColor)
                    .OnUpdate(() =>
                    {
                        // The colour is pushed to the material only on every third frame.
                        if (Time.frameCount % 3 == 0)
                            SetColor(BloodColorTween);
                    }));
        }

        public override void SetLight(byte lightLevel)
        {
            if (lightLevel == LightLevel)
                return;

            SetColor(LightComputer.LightLevelToColor(lightLevel));
            base.SetLight(lightLevel);
        }

        public override IEnumerable<Tools.Tuple<Transform, Mesh>> Mesh
        {
            get
            {
                // A skinned mesh is baked into a new Mesh on every read, giving the caller a
                // snapshot of the current pose.
                var skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null)
                {
                    var directMesh = new Mesh();
                    skinnedMeshRenderer.BakeMesh(directMesh);
                    return new[] { new Tools.Tuple<Transform, Mesh>(skinnedMeshRenderer.transform, directMesh) };
                }
                // Without a skinned renderer, the shared meshes of all MeshFilters are returned
                // directly, not copied.
                var readableMeshes = new List<Tools.Tuple<Transform, Mesh>>();
                for (var i = 0; i < GetComponentsInChildren<MeshFilter>().Length; i++)
                {
                    var meshFilter = GetComponentsInChildren<MeshFilter>()[i];
                    readableMeshes.Add(new Tools.Tuple<Transform, Mesh>(meshFilter.transform, meshFilter.sharedMesh));
                }
                return readableMeshes;
            }
        }
    }
}
