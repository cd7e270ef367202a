// Stand-in of Unity's Material (named textures, mainTexture = "_MainTex") and Renderer/MeshRenderer.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;
        bool m_Instanced;

        public bool enabled { get; set; } = true;


        // As Unity: the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
}
