// Stand-in for the Unity engine: Material and Shader (they keep the values set on them; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Never null here: any name gets a cached shader, while the engine returns null for an
            // unknown name.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Props = new Dictionary<string, object>(source.m_Props);
            m_Keywords = new HashSet<string>(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        /// <summary>
        /// Unset gives a fixed 2000 here, while the engine gives the shader's own queue.
        /// </summary>
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => Get<Texture>("_MainTex", null); set => SetTexture("_MainTex", value); }

        T Get<T>(string prop, T fallback) => m_Props.TryGetValue(prop, out object v) && v is T t ? t : fallback;

        public void SetColor(string prop, Color c) => m_Props[prop] = c;
        public Color GetColor(string prop) => Get(prop, prop == "_Color" ? Color.white : new Color(0, 0, 0, 0));
        public void SetFloat(string prop, float f) => m_Props[prop] = f;
        public void SetInt(string prop, int i) => m_Props[prop] = (float)i;
        public void SetTexture(string prop, Texture t) => m_Props[prop] = t;

        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
    }
}
