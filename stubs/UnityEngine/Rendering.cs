// Stand-in for the game engine's rendering objects (UnityEngine): meshes, renderers, materials, shaders,
// textures and fonts. Nothing is drawn; they hold what the scripts put in them (a Mesh computes its bounds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Vector2[] _uv2 = new Vector2[0];
        Color[] _colors = new Color[0];
        List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }

        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }

        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }

        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])(value ?? new Color[0]).Clone(); }

        public Color32[] colors32
        {
            get
            {
                var result = new Color32[_colors.Length];
                for (int i = 0; i < result.Length; i++) result[i] = _colors[i];
                return result;
            }
            set
            {
                value ??= new Color32[0];
                _colors = new Color[value.Length];
                for (int i = 0; i < value.Length; i++) _colors[i] = value[i];
            }
        }

        public int vertexCount => _vertices.Length;

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                while (_subMeshes.Count < value) _subMeshes.Add(new int[0]);
                if (value >= 0 && _subMeshes.Count > value) _subMeshes.RemoveRange(value, _subMeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) => (int[])_subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            // A submesh index at or past the end adds empty submeshes up to it here, where Unity
            // logs an error and leaves the mesh unchanged.
            if (submesh >= _subMeshes.Count) subMeshCount = submesh + 1;
            _subMeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public Bounds bounds { get; set; }

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            // keepVertexLayout is ignored, and all data is dropped either way. In Unity the flag
            // only decides whether the vertex attribute layout is kept.
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _uv2 = new Vector2[0];
            _colors = new Color[0];
            _subMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], new Vector3(0f, 0f, 0f));
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Appends the meshes, their vertices through each instance's matrix; one submesh in all or one each.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var cols = new List<Color>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = verts.Count;
                foreach (Vector3 v in m._vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                foreach (Vector3 v in m._normals) norms.Add(useMatrices ? ci.transform.MultiplyVector(v).normalized : v);
                uvs.AddRange(m._uv);
                cols.AddRange(m._colors);
                int[] tris = m._subMeshes[Math.Min(ci.subMeshIndex, m._subMeshes.Count - 1)];
                var shifted = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++) shifted[i] = tris[i] + offset;
                if (mergeSubMeshes) merged.AddRange(shifted);
                else subs.Add(shifted);
            }
            _vertices = verts.ToArray();
            _normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            _uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            _colors = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
            _subMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
            if (_subMeshes.Count == 0) _subMeshes.Add(new int[0]);
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public int subMeshIndex { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }

        // The engine gives the filter its own copy the first time mesh is read.
        bool _ownMesh;

        public Mesh mesh
        {
            get
            {
                if (_mesh == null) { _mesh = new Mesh(); _ownMesh = true; }
                else if (!_ownMesh) { _mesh = Instantiate(_mesh); _ownMesh = true; }
                return _mesh;
            }
            set { _mesh = value; _ownMesh = true; }
        }
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        bool _ownMaterials;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])(value ?? new Material[0]).Clone();
        }

        // The engine gives the renderer its own copies of the materials the first time they are read.
        public Material material
        {
            get
            {
                OwnMaterials();
                return _materials.Length > 0 ? _materials[0] : null;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterials = true;
            }
        }

        void OwnMaterials()
        {
            if (_ownMaterials) return;
            _ownMaterials = true;
            if (_materials.Length == 0) _materials = new[] { new Material((Shader)null) };
            for (int i = 0; i < _materials.Length; i++)
                if (_materials[i] != null) _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
        }

        // The mesh's box through the transform (its eight corners).
        public Bounds bounds
        {
            get
            {
                // Only a MeshFilter on the same object is read. A SkinnedMeshRenderer's own
                // sharedMesh therefore gives no box here, unlike Unity, where its bounds cover
                // that mesh.
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
                Vector3 c = local.center, e = local.extents;
                var b = new Bounds(transform.TransformPoint(c), new Vector3(0f, 0f, 0f));
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        // Without bones, the baked mesh is a copy of the shared mesh.
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh == null) return;
            mesh.vertices = sharedMesh.vertices;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
            mesh.colors = sharedMesh.colors;
            mesh.subMeshCount = sharedMesh.subMeshCount;
            for (int i = 0; i < sharedMesh.subMeshCount; i++) mesh.SetTriangles(sharedMesh.GetTriangles(i), i);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public Vector2 mainTextureScale
        {
            get => _properties.TryGetValue("_MainTex_ST", out object v) ? (Vector2)v : new Vector2(1f, 1f);
            set => _properties["_MainTex_ST"] = value;
        }

        /// <summary>
        /// Starts at 2000 whatever the shader. Unity reports the shader's own queue until one is
        /// set, for example 3000 for a transparent shader.
        /// </summary>
        public int renderQueue { get; set; } = 2000;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            renderQueue = mat.renderQueue;
            foreach (var pair in mat._properties) _properties[pair.Key] = pair.Value;
        }

        public Color GetColor(string propertyName) => _properties.TryGetValue(propertyName, out object v) ? (Color)v : new Color(1f, 1f, 1f, 1f);

        public void SetColor(string propertyName, Color color) => _properties[propertyName] = color;

        public Texture GetTexture(string propertyName) => _properties.TryGetValue(propertyName, out object v) ? (Texture)v : null;

        public void SetTexture(string propertyName, Texture texture) => _properties[propertyName] = texture;

        public Vector2 GetTextureOffset(string propertyName) => _properties.TryGetValue(propertyName + "_Offset", out object v) ? (Vector2)v : new Vector2(0f, 0f);

        public void SetTextureOffset(string propertyName, Vector2 offset) => _properties[propertyName + "_Offset"] = offset;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            lock (_shaders)
            {
                // An unknown name makes and keeps a new empty shader, so this never gives null.
                // Unity returns null for a shader it cannot find.
                if (!_shaders.TryGetValue(name, out Shader shader)) _shaders[name] = shader = new Shader { name = name };
                return shader;
            }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;

        // A blank texture, as a placeholder asset.
        internal Texture2D() : this(0, 0) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipmap is ignored here. In Unity it decides whether the texture gets a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            _pixels = new Color[width * height];
        }

        public TextureFormat format { get; }
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset() : this(new byte[0]) { }

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text => new System.IO.StreamReader(new System.IO.MemoryStream(_bytes), System.Text.Encoding.UTF8, true).ReadToEnd();

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                var mi = type.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                mi?.Invoke(so, null);
            }
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
