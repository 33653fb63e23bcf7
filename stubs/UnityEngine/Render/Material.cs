// Stand-in for UnityEngine.Material, Shader, MaterialPropertyBlock (Unity engine): properties kept by name/id, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        /// <summary>
        /// Always true here; Unity reports whether the shader can run on the current graphics
        /// hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        /// <summary>
        /// Any non-empty name yields a shader, made and cached on first request, so a misspelled
        /// name still returns one; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            lock (shaders) if (!shaders.TryGetValue(name, out s) || s == null) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { globals[nameID] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int nameID, Color value) { globals[nameID] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalVector(int nameID, Vector4 value) { globals[nameID] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }
        public static float GetGlobalFloat(string name) { object v; return globals.TryGetValue(PropertyToID(name), out v) && v is float ? (float)v : 0f; }
    }

    public class Material : Object
    {
        Dictionary<int, object> props = new Dictionary<int, object>();
        HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            CopyFrom(source);
        }

        public Shader shader { get; set; }
        /// <summary>
        /// A fixed 2000 for every material; in Unity the default queue comes from the shader's
        /// Queue tag.
        /// </summary>
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get { return new List<string>(keywords).ToArray(); } set { keywords = new HashSet<string>(value ?? new string[0]); } }

        internal void CopyFrom(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            props = new Dictionary<int, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
        }

        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.CopyFrom(this);
            return m;
        }

        public void CopyPropertiesFromMaterial(Material mat) { props = new Dictionary<int, object>(mat.props); keywords = new HashSet<string>(mat.keywords); }

        static int Id(string name) { return Shader.PropertyToID(name); }
        T Get<T>(int id, T fallback) { object v; return props.TryGetValue(id, out v) && v is T ? (T)v : fallback; }

        // The properties it holds, and the two that the Material API itself names (color, mainTexture).
        public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || props.ContainsKey(Id(name)); }
        public bool HasProperty(int nameID) { return nameID == Id("_Color") || nameID == Id("_MainTex") || props.ContainsKey(nameID); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void SetColor(string name, Color value) { props[Id(name)] = value; }
        public void SetColor(int nameID, Color value) { props[nameID] = value; }
        public Color GetColor(string name) { return Get(Id(name), Color.white); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }
        public void SetFloat(string name, float value) { props[Id(name)] = value; }
        public void SetFloat(int nameID, float value) { props[nameID] = value; }
        public float GetFloat(string name) { return Get(Id(name), 0f); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetInt(string name, int value) { props[Id(name)] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetVector(string name, Vector4 value) { props[Id(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { props[nameID] = value; }
        public Vector4 GetVector(string name) { return Get(Id(name), Vector4.zero); }
        public void SetTexture(string name, Texture value) { props[Id(name)] = value; }
        public void SetTexture(int nameID, Texture value) { props[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Id(name), null); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
        public void SetTextureOffset(string name, Vector2 value) { props[Id(name + "_ST_Offset")] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(Id(name + "_ST_Offset"), Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { props[Id(name + "_ST_Scale")] = value; }
        public Vector2 GetTextureScale(string name) { return Get(Id(name + "_ST_Scale"), Vector2.one); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
        /// <summary>
        /// Always returns true and does nothing; Unity activates the given shader pass for the GL
        /// drawing calls that follow.
        /// </summary>
        public bool SetPass(int pass) { return true; }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var kv in start.props)
            {
                object e;
                if (!end.props.TryGetValue(kv.Key, out e)) { props[kv.Key] = kv.Value; continue; }
                if (kv.Value is Color) props[kv.Key] = Color.Lerp((Color)kv.Value, (Color)e, t);
                else if (kv.Value is float) props[kv.Key] = Mathf.Lerp((float)kv.Value, (float)e, t);
                else if (kv.Value is Vector4) props[kv.Key] = Vector4.Lerp((Vector4)kv.Value, (Vector4)e, t);
                else if (kv.Value is Vector2) props[kv.Key] = Vector2.Lerp((Vector2)kv.Value, (Vector2)e, t);
                else props[kv.Key] = t < 0.5f ? kv.Value : e;
            }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        internal void CopyTo(MaterialPropertyBlock dest) { dest.props.Clear(); foreach (var kv in props) dest.props[kv.Key] = kv.Value; }
        T Get<T>(int id, T fallback) { object v; return props.TryGetValue(id, out v) && v is T ? (T)v : fallback; }
        public bool isEmpty { get { return props.Count == 0; } }
        public void Clear() { props.Clear(); }
        public void SetColor(string name, Color value) { props[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { props[nameID] = value; }
        public Color GetColor(string name) { return Get(Shader.PropertyToID(name), Color.clear); }
        public Color GetColor(int nameID) { return Get(nameID, Color.clear); }
        public void SetFloat(string name, float value) { props[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { props[nameID] = value; }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
        public void SetVector(string name, Vector4 value) { props[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { props[nameID] = value; }
        public void SetTexture(string name, Texture value) { props[Shader.PropertyToID(name)] = value; }
    }
}
