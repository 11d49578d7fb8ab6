// Stand-in for UnityEngine's Material (headless: a shader and a bag of named properties; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Replaced, never changed in place, so a shallow copy of a material never shares later changes.
        Dictionary<string, object> props = new Dictionary<string, object>();
        Shader m_Shader;
        internal Object instanceOwner;   // the Renderer whose own instance this is (see Renderer.material)

        public Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
                return;
            m_Shader = source.m_Shader;
            props = source.props;
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        void Set(string name, object value)
        {
            var copy = new Dictionary<string, object>(props);
            copy[name] = value;
            props = copy;
        }

        T Get<T>(string name, T fallback)
        {
            object v;
            return props.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }

        // A colour never set reads white, as a shader's colour properties default to.
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetColor(string name, Color value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTexture(string name, Texture value) { Set(name, value); }

        public bool SetPass(int pass) { return true; }
    }
}
