// Stand-in for UnityEngine's Material (engine not available here): a shader and property values, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    // Property values are kept by property id (Shader.PropertyToID), so the name and id forms of
    // each call reach the same value. A property never set reads as the shader's blank default:
    // "_Color" white, other colours clear, numbers 0.
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private Shader m_Shader;

        // Values belong to one material: a copy made by Instantiate gets its own dictionaries.
        private int m_StateOwner;
        private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();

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
    }
}
