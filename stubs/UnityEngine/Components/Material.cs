// Stand-in for UnityEngine's Material (engine not available here): a shader and property values, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    // Property values are kept by property id (Shader.PropertyToID), so the name and id forms of
    // each call reach the same value. A property never set reads as the shader's blank default:
    // "_Color" white, other colours clear, numbers 0, textures null.
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private Shader m_Shader;
        private int m_RenderQueue = -1;

        // Values belong to one material: a copy made by Instantiate gets its own dictionaries.
        private int m_StateOwner;
        private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            m_StateOwner = GetInstanceID();
        }

        // A copy of source: its shader, name and every property value.
        public Material(Material source)
        {
            m_StateOwner = GetInstanceID();
            if (source == null)
            {
                return;
            }
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        private void EnsureOwnState()
        {
            if (m_StateOwner == GetInstanceID())
            {
                return;
            }
            m_StateOwner = GetInstanceID();
            m_Colors = new Dictionary<int, Color>(m_Colors);
            m_Floats = new Dictionary<int, float>(m_Floats);
            m_Vectors = new Dictionary<int, Vector4>(m_Vectors);
            m_Textures = new Dictionary<int, Texture>(m_Textures);
            m_Keywords = new HashSet<string>(m_Keywords);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public Color color
        {
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexId); }
            set { SetTexture(MainTexId, value); }
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            EnsureOwnState();
            if (mat == null)
            {
                return;
            }
            mat.EnsureOwnState();
            foreach (KeyValuePair<int, Color> kv in mat.m_Colors)
            {
                m_Colors[kv.Key] = kv.Value;
            }
            foreach (KeyValuePair<int, float> kv in mat.m_Floats)
            {
                m_Floats[kv.Key] = kv.Value;
            }
            foreach (KeyValuePair<int, Vector4> kv in mat.m_Vectors)
            {
                m_Vectors[kv.Key] = kv.Value;
            }
            foreach (KeyValuePair<int, Texture> kv in mat.m_Textures)
            {
                m_Textures[kv.Key] = kv.Value;
            }
            foreach (string k in mat.m_Keywords)
            {
                m_Keywords.Add(k);
            }
        }

        // The blank shaders declare no property list, so every property counts as present.
        public bool HasProperty(string name)
        {
            return name != null;
        }

        public bool HasProperty(int nameID)
        {
            return true;
        }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

        public void SetColor(int nameID, Color value)
        {
            EnsureOwnState();
            m_Colors[nameID] = value;
        }

        public Color GetColor(int nameID)
        {
            EnsureOwnState();
            Color c;
            if (m_Colors.TryGetValue(nameID, out c))
            {
                return c;
            }
            return nameID == ColorId ? Color.white : Color.clear;
        }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

        public void SetFloat(int nameID, float value)
        {
            EnsureOwnState();
            m_Floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            EnsureOwnState();
            float f;
            return m_Floats.TryGetValue(nameID, out f) ? f : 0f;
        }

        // Integers are kept as floats, as the engine does.
        public void SetInt(string name, int value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(Shader.PropertyToID(name)); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }

        public void SetVector(int nameID, Vector4 value)
        {
            EnsureOwnState();
            m_Vectors[nameID] = value;
        }

        public Vector4 GetVector(int nameID)
        {
            EnsureOwnState();
            Vector4 v;
            return m_Vectors.TryGetValue(nameID, out v) ? v : Vector4.zero;
        }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

        public void SetTexture(int nameID, Texture value)
        {
            EnsureOwnState();
            m_Textures[nameID] = value;
        }

        public Texture GetTexture(int nameID)
        {
            EnsureOwnState();
            Texture t;
            return m_Textures.TryGetValue(nameID, out t) ? t : null;
        }

        public void EnableKeyword(string keyword)
        {
            EnsureOwnState();
            m_Keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            EnsureOwnState();
            m_Keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            EnsureOwnState();
            return m_Keywords.Contains(keyword);
        }
    }
}
