// Stand-in of Unity's GameObject (part of the Unity engine stand-in): activity, Find, components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;     // a prefab kept outside the scene (Host.Prefab)
        [NonSerialized] Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            World.Register(this);
            if (withTransform) Attach(new Transform());
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; !(t is null); t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            World.Sync(this);
        }

        /// <summary>Attaches a component without life cycle (used by AddComponent and Instantiate).</summary>
        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t)
            {
                var old = m_Transform;
                if (!(old is null)) { t.TakeOver(old); m_Components[m_Components.IndexOf(old)] = t; old.m_Destroyed = true; }
                else m_Components.Insert(0, t);
                m_Transform = t;
                return;
            }
            m_Components.Add(c);
            if (c is MonoBehaviour mb) World.Register(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // A RectTransform replaces the plain Transform, as in Unity; another Transform is not added.
            if (typeof(Transform).IsAssignableFrom(type) && !(m_Transform is null) && type.IsInstanceOfType(m_Transform)) return m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            World.Sync(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Self first, then the children depth first. Inactive children are searched too
        /// (the scripts' calendar cells depend on it).</summary>
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(true);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
                foreach (var c in m_Components) if (c is T t) return t;
            foreach (var child in m_Transform.m_Children)
            {
                var r = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components) if (c is T t) list.Add(t);
            foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Parents are searched whether or not they are active, whereas Unity's
        /// GetComponentInParent without includeInactive skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; !(t is null); t = t.m_Parent)
            {
                var r = t.gameObject.GetComponent<T>();
                if (r != null) return r;
            }
            return default;
        }

        /// <summary>Finds an active GameObject by name, or by path "A/B/C" (a suffix of its hierarchy
        /// path; a leading '/' anchors it at the root).</summary>
        public static GameObject Find(string name)
        {
            foreach (var go in World.SceneObjects())
                if (go.activeInHierarchy && World.PathMatches(go, name)) return go;
            return null;
        }
    }
}
