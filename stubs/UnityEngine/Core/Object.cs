// Stand-in of Unity's UnityEngine.Object (part of the Unity engine stand-in): name, Instantiate,
// Destroy at the end of the frame, FindObjectOfType, and "destroyed equals null".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other == null ? IsNull(this) : ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        static bool IsNull(Object o) => o is null || o.m_Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- Instantiate -------------------------------------------------------------------
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot is null)
            {
                // An object that is neither a GameObject nor a Component is copied shallowly, so
                // its reference fields such as arrays stay shared with the original; Unity copies
                // it through serialization.
                var copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(srcRoot, map, pairs);
            var cloner = new Cloner(map);
            foreach (var (s, d) in pairs) cloner.CopyFields(s, d);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            Transform rt = root.transform, st = srcRoot.transform;
            if (parent is null)
            {
                if (!(st.parent is null)) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            else
            {
                if (worldStays) { rt.SetParentRaw(null); rt.position = st.position; rt.rotation = st.rotation; }
                rt.SetParent(parent, worldStays);
            }
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            World.Sync(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.m_Children)
                CloneTree(child.gameObject, map, pairs).transform.SetParentRaw(go.transform);
            return go;
        }

        // ---- Destroy -----------------------------------------------------------------------
        /// <summary>Marks the object; it goes at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            World.MarkForDestroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in World.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (c is T t) return t;
            return null;
        }
    }
}
