// Part of the Unity engine stand-in: the world (every object), the life cycle (Awake, OnEnable, Start,
// Update, OnDisable, OnDestroy found by reflection), coroutines, end-of-frame destruction, main-thread context.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class World
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static bool sceneLoaded;
        internal static MainThreadContext context = new MainThreadContext();

        /// <summary>Forgets the world; the old objects count as destroyed (no callbacks run).</summary>
        internal static void Clear()
        {
            // Unlike Unity unloading a scene, which runs OnDisable and OnDestroy on its scripts,
            // this only flags the old objects and components as destroyed. Pending coroutines and
            // destructions are dropped along with the lists.
            foreach (var go in objects)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            objects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            toDestroy = new List<Object>();
            sceneLoaded = false;
            context = new MainThreadContext();
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        internal static bool InScene(GameObject go) => !go.m_Destroyed && !go.transform.root.gameObject.m_IsAsset;

        /// <summary>Scene objects in hierarchy order (roots in creation order, children depth first).</summary>
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in objects.ToArray())
                if (go.transform.m_Parent is null && !go.m_IsAsset && !go.m_Destroyed) AddTree(go, list);
            return list;
        }
        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transform.m_Children) AddTree(c.gameObject, list);
        }

        internal static string PathOf(GameObject go)
        {
            string p = go.name;
            for (var t = go.transform.m_Parent; !(t is null); t = t.m_Parent) p = t.name + "/" + p;
            return p;
        }

        internal static bool PathMatches(GameObject go, string path)
        {
            if (path.IndexOf('/') < 0) return go.name == path;
            bool anchored = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            var t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.m_Parent)
                if (t is null || t.name != parts[i]) return false;
            return !anchored || t is null;
        }

        // ---- life cycle ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return methods[(type, name)] = m;
            }
        }

        /// <summary>Calls a message method if the script defines it; exceptions are logged.</summary>
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (r is System.Collections.IEnumerator e && name == "Start") mb.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Brings the behaviours of a subtree in line with its state: Awake when first active
        /// in a loaded scene, OnEnable/OnDisable when active-and-enabled changes; coroutines of inactive
        /// objects stop.</summary>
        internal static void Sync(GameObject root)
        {
            if (root is null || root.m_Destroyed) return;
            var list = new List<GameObject>();
            AddTree(root, list);
            foreach (var go in list)
            {
                if (go.m_Destroyed) continue;
                bool live = sceneLoaded && InScene(go);
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    bool active = go.activeInHierarchy;
                    if (live && active && !mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
                    bool on = live && mb.m_Awoken && go.activeInHierarchy && mb.enabled && !mb.m_Destroyed;
                    if (on && !mb.m_Enabled2) { mb.m_Enabled2 = true; Call(mb, "OnEnable"); }
                    else if (!on && mb.m_Enabled2) { mb.m_Enabled2 = false; Call(mb, "OnDisable"); }
                }
                if (!go.activeInHierarchy)
                    foreach (var co in coroutines) if (ReferenceEquals(co.m_Owner.m_GameObject, go)) co.m_Done = true;
            }
        }

        internal static void LoadScene()
        {
            sceneLoaded = true;
            // Awake and OnEnable run here in hierarchy order, root by root and depth first. Unity
            // guarantees no order between objects, so a script that depends on this order may
            // behave differently there.
            foreach (var go in SceneObjects())
                if (go.transform.m_Parent is null) Sync(go);
        }

        internal static void StartAndUpdate()
        {
            // Of the per-frame messages, only Start and Update are called here, not Unity's
            // FixedUpdate or LateUpdate.
            var snapshot = behaviours.ToArray();
            foreach (var mb in snapshot)
                if (mb.m_Enabled2 && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Call(mb, "Start"); }
            foreach (var mb in snapshot)
                if (mb.m_Enabled2 && mb.m_Started && !mb.m_Destroyed) Call(mb, "Update");
        }

        internal static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed || co.m_Frame == Time.frameCount || !co.Ready) continue;
                co.Advance();
            }
            coroutines.RemoveAll(c => c.m_Done || c.m_Owner.m_Destroyed);
        }

        // ---- destruction ----
        internal static void MarkForDestroy(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }

        internal static void DestroyMarked()
        {
            while (toDestroy.Count > 0)
            {
                var obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (obj.m_Destroyed) continue;
                if (obj is GameObject go) DestroyTree(go, true);
                else if (obj is Transform t) Debug.LogError("Destroying the transform component is not allowed (" + t.name + ").");
                else if (obj is Component c) DestroyComponent(c);
                else obj.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Enabled2) { mb.m_Enabled2 = false; Call(mb, "OnDisable"); }
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                foreach (var co in coroutines) if (co.m_Owner == mb) co.m_Done = true;
            }
            c.m_GameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go, bool detach)
        {
            foreach (var child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject, false);
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_Enabled2) { mb.m_Enabled2 = false; Call(mb, "OnDisable"); }
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
            foreach (var co in coroutines) if (ReferenceEquals(co.m_Owner.m_GameObject, go)) co.m_Done = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            if (detach) go.transform.SetParentRaw(null);
            objects.Remove(go);
            go.m_Destroyed = true;
        }
    }

    /// <summary>The main thread's SynchronizationContext: work posted from anywhere runs in the frame's pumps.</summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        internal Thread thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) throw error;
        }
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs only what was queued before this pump started.</summary>
        internal void Pump()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
            {
                try { w.Item1(w.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
