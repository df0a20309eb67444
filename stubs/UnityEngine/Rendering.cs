// Stand-in for the Unity engine's renderers, Material, Shader, Mesh and MeshFilter: blank
// placeholders that draw nothing and keep the values the code sets.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        Material[] sharedList = new Material[0];
        bool instanced;

        [field: SerializeField]
        public bool enabled { get; set; } = true;
        // Seen by a camera: its bounds' centre is in the view of an enabled camera.
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy && Camera.AnySees(bounds.center, gameObject.layer); } }

        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = this is SkinnedMeshRenderer ? ((SkinnedMeshRenderer)this).sharedMesh : (filter != null ? filter.sharedMesh : null);
                if (mesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Vector3 s = transform.lossyScale;
                Vector3 size = mesh.bounds.size;
                // The mesh box is scaled by lossyScale with rotation ignored, unlike Unity, whose
                // bounds are the world-axis box around the turned mesh: a 2 by 1 box turned 90
                // degrees about y is 1 by 2 in Unity but stays 2 by 1 here.
                return new Bounds(transform.TransformPoint(mesh.bounds.center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }

        public Material sharedMaterial
        {
            get { return sharedList.Length > 0 ? sharedList[0] : null; }
            set
            {
                if (sharedList.Length == 0)
                    sharedList = new Material[1];
                sharedList[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedList.Clone(); }
            set { sharedList = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        // As in Unity, touching .material gives this renderer its own copies of the materials.
        void Instance()
        {
            if (instanced)
                return;
            instanced = true;
            if (sharedList.Length == 0)
                sharedList = new[] { new Material((Shader)null) };
            for (int i = 0; i < sharedList.Length; i++)
            {
                if (sharedList[i] != null)
                    sharedList[i] = new Material(sharedList[i]) { name = sharedList[i].name + " (Instance)" };
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField]
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// No skinning is done, unlike Unity, which bakes the current deformed pose: this copies
        /// the shared mesh's vertices, triangles, normals and uv as they are, and bones have no
        /// effect.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null)
            {
                mesh.Clear();
                return;
            }
            mesh.vertices = sharedMesh.vertices;
            mesh.triangles = sharedMesh.triangles;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
        }
    }

    public class TrailRenderer : Renderer
    {
        [field: SerializeField]
        public float time { get; set; } = 5f;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Material : Object
    {
        // Immutable maps, so that a copy made by Instantiate keeps its own values.
        ImmutableDictionary<string, object> values = ImmutableDictionary<string, object>.Empty;
        ImmutableDictionary<int, Texture> texturesById = ImmutableDictionary<int, Texture>.Empty;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            values = source.values;
            texturesById = source.texturesById;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        T Get<T>(string key, T fallback)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        void Set(string key, object value)
        {
            values = values.SetItem(key, value);
        }

        // The shader's own property list is not known here: a material has the properties that
        // were given a value on it.
        public bool HasProperty(string propertyName)
        {
            return values.ContainsKey(propertyName) || values.ContainsKey(propertyName + "#offset") || values.ContainsKey(propertyName + "#scale");
        }

        public void SetColor(string propertyName, Color value)
        {
            Set(propertyName, value);
        }

        public Color GetColor(string propertyName)
        {
            return Get(propertyName, new Color(0f, 0f, 0f, 0f));
        }

        public void SetFloat(string propertyName, float value)
        {
            Set(propertyName, value);
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            Set(propertyName, value);
        }

        public Vector4 GetVector(string propertyName)
        {
            return Get(propertyName, new Vector4(0f, 0f, 0f, 0f));
        }

        public void SetTexture(string propertyName, Texture value)
        {
            Set(propertyName, new TextureSlot { texture = value });
        }

        public Texture GetTexture(string propertyName)
        {
            TextureSlot slot = Get<TextureSlot>(propertyName, null);
            return slot != null ? slot.texture : null;
        }

        /// <summary>
        /// Textures set by ID are kept apart from those set by name, unlike Unity, where an ID and
        /// its property name address the same slot, so a texture set one way is not found the other
        /// way here.
        /// </summary>
        public void SetTexture(int nameID, Texture value)
        {
            texturesById = texturesById.SetItem(nameID, value);
        }

        public Texture GetTexture(int nameID)
        {
            Texture t;
            return texturesById.TryGetValue(nameID, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            Set(propertyName + "#offset", offset);
        }

        sealed class TextureSlot
        {
            public Texture texture;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
        static readonly Dictionary<string, Texture> globalTextures = new Dictionary<string, Texture>();

        // Shaders are named placeholders: asking for a name gives the same shader every time.
        public static Shader Find(string name)
        {
            // Unlike Unity, which gives null for a name no shader has, any name yields a shader
            // here, made on first request.
            Shader s;
            if (!shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader { name = name };
                shaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalFloat(string propertyName, float value)
        {
            globalFloats[propertyName] = value;
        }

        public static void SetGlobalVector(string propertyName, Vector4 value)
        {
            globalVectors[propertyName] = value;
        }

        public static void SetGlobalTexture(string propertyName, Texture value)
        {
            globalTextures[propertyName] = value;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertexValues;
        int[] triangleValues;
        Vector3[] normalValues;
        Vector2[] uvValues;
        Color[] colorValues;

        public Mesh()
        {
            Clear();
        }

        // As in Unity, the arrays are handed out and taken in as copies.
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexValues.Clone(); }
            set { vertexValues = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])triangleValues.Clone(); }
            set { triangleValues = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalValues.Clone(); }
            set { normalValues = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvValues.Clone(); }
            set { uvValues = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])colorValues.Clone(); }
            set { colorValues = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        /// <summary>
        /// Bounds change only when set, unlike Unity, where assigning triangles recalculates them
        /// from the vertices, so a mesh built in code keeps its old or zero bounds here unless they
        /// are set.
        /// </summary>
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertexValues = new Vector3[0];
            triangleValues = new int[0];
            normalValues = new Vector3[0];
            uvValues = new Vector2[0];
            colorValues = new Color[0];
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        Mesh meshRef;
        bool instanced;

        public Mesh sharedMesh
        {
            get { return meshRef; }
            set { meshRef = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    Mesh copy = new Mesh { name = meshRef != null ? meshRef.name + " Instance" : "" };
                    if (meshRef != null)
                    {
                        copy.vertices = meshRef.vertices;
                        copy.triangles = meshRef.triangles;
                        copy.normals = meshRef.normals;
                        copy.uv = meshRef.uv;
                        copy.colors = meshRef.colors;
                        copy.bounds = meshRef.bounds;
                    }
                    meshRef = copy;
                }
                return meshRef;
            }
            set
            {
                meshRef = value;
                instanced = true;
            }
        }
    }
}
