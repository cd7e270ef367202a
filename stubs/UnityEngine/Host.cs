// Part of the Unity engine stand-in (not a Unity API): the host that loads a built scene, steps frames
// in real time, and the console that stands in for keyboard, touch screen, camera and display.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        // ---- settings (kept across Reset) ----
        public static string PlayerPrefsFile { get; set; }
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static string ProductName { get; set; } = "FaceAttendance";
        public static string Version { get; set; } = "1.0";
        public static string CompanyName { get; set; } = "DefaultCompany";

        /// <summary>Path of the picture in front of the camera (JPEG/PNG); null = black.</summary>
        public static string CameraPicture { get; set; }
        public static bool QuitRequested => quit;
        internal static volatile bool quit;

        /// <summary>The control clicked this frame (for GraphicRaycaster); null otherwise.</summary>
        internal static GameObject ClickedThisFrame { get; private set; }

        const double FramePeriod = 1.0 / 30;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame, nextFrame;
        static readonly List<Action> pendingInput = new List<Action>();

        /// <summary>Forgets the whole world (objects, input, time, quit flag, camera picture,
        /// PlayerPrefs read from the file) so a new scene can be built.</summary>
        public static void Reset()
        {
            World.Clear();
            Input.Clear();
            Input.mousePosition = new Vector3(0, 0, 0);
            pendingInput.Clear();
            ClickedThisFrame = null;
            quit = false;
            Time.deltaTime = 0; Time.time = 0; Time.frameCount = 0;
            lastFrame = clock.Elapsed.TotalSeconds;
            PlayerPrefs.Forget();
            Screen.Reset();
            CameraPicture = null;
        }

        /// <summary>Marks a built object (and everything under it) as a prefab: kept outside the scene
        /// (no life cycle, not found by Find), only a source for Instantiate.</summary>
        public static GameObject Prefab(GameObject root)
        {
            root.m_IsAsset = true;
            return root;
        }

        /// <summary>The objects built so far form the scene: Awake (and OnEnable) on the active ones,
        /// all before any Start; from now on new objects get Awake at once.</summary>
        public static void LoadScene()
        {
            InContext(World.LoadScene);
            lastFrame = clock.Elapsed.TotalSeconds;
        }

        static void InContext(Action a)
        {
            var prev = SynchronizationContext.Current;
            var ctx = World.context;
            ctx.thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(ctx);
            try { a(); }
            finally { SynchronizationContext.SetSynchronizationContext(prev); }
        }

        /// <summary>One frame: time, input, posted work, Start, Update, coroutines, posted work,
        /// destruction, clearing the one-frame input.</summary>
        public static void Step()
        {
            InContext(() =>
            {
                double now = clock.Elapsed.TotalSeconds;
                Time.frameCount++;
                Time.deltaTime = (float)Math.Min(Math.Max(now - lastFrame, 0), 1.0 / 3);
                Time.time += Time.deltaTime;
                lastFrame = now;
                var input = pendingInput.ToArray();
                pendingInput.Clear();
                foreach (var a in input)
                    try { a(); } catch (Exception e) { Debug.LogException(e); }
                World.context.Pump();
                World.StartAndUpdate();
                World.StepCoroutines();
                World.context.Pump();
                World.DestroyMarked();
                Input.Clear();
                ClickedThisFrame = null;
            });
        }

        static void Pace()
        {
            double now = clock.Elapsed.TotalSeconds;
            nextFrame = Math.Max(nextFrame + FramePeriod, now - FramePeriod);
            if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
        }

        /// <summary>Steps frames (about 30 a second) until the condition holds; false on timeout.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            nextFrame = clock.Elapsed.TotalSeconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= end) return false;
                Step();
                Pace();
            }
            return true;
        }

        /// <summary>Steps frames (about 30 a second) for that many real seconds, or until Application.Quit.</summary>
        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            nextFrame = clock.Elapsed.TotalSeconds;
            while (clock.Elapsed.TotalSeconds < end && !quit)
            {
                Step();
                Pace();
            }
        }

        /// <summary>Reads one command a line while frames run; one command is applied per frame.
        /// Ends at end of input, `quit` or Application.Quit.</summary>
        public static void RunConsole(TextReader input, TextWriter output)
        {
            var lines = new ConcurrentQueue<string>();
            int eof = 0;
            var reader = new Thread(() =>
            {
                try { string l; while ((l = input.ReadLine()) != null) lines.Enqueue(l); }
                finally { Volatile.Write(ref eof, 1); }
            }) { IsBackground = true, Name = "console input" };
            reader.Start();
            nextFrame = clock.Elapsed.TotalSeconds;
            while (!quit)
            {
                if (lines.TryDequeue(out var line))
                {
                    string r = Execute(line);
                    if (r.Length > 0) { output.WriteLine(r); output.Flush(); }
                    if (quit) break;
                }
                else if (Volatile.Read(ref eof) == 1 && lines.IsEmpty) break;
                Step();
                Pace();
            }
            output.Flush();
        }

        // ---- console commands ----
        /// <summary>Applies one console command; returns what it prints ("" if nothing). Input commands
        /// (click, type, pick, key) take effect in the next frame, one command per frame.</summary>
        public static string Execute(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            GameObject go;
            string err;
            switch (cmd.ToLowerInvariant())
            {
                case "click":
                    if ((go = Lookup(rest, out err)) == null) return err;
                    Queue(() => Click(go));
                    return "";
                case "type":
                {
                    int s = rest.IndexOf(' ');
                    string name = s < 0 ? rest : rest.Substring(0, s), text = s < 0 ? "" : rest.Substring(s + 1);
                    if ((go = Lookup(name, out err)) == null) return err;
                    var field = go.GetComponent<InputField>();
                    if (field == null) return "'" + name + "' has no InputField";
                    Queue(() => field.text = text);
                    return "";
                }
                case "pick":
                {
                    int s = rest.LastIndexOf(' ');
                    if (s < 0 || !int.TryParse(rest.Substring(s + 1), out int index)) return "usage: pick NAME INDEX";
                    string name = rest.Substring(0, s).Trim();
                    if ((go = Lookup(name, out err)) == null) return err;
                    var dd = go.GetComponent<Dropdown>();
                    if (dd == null) return "'" + name + "' has no Dropdown";
                    Queue(() => dd.value = index);
                    return "";
                }
                case "key":
                {
                    var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0 || !Enum.TryParse(parts[0], true, out KeyCode key) || int.TryParse(parts[0], out _))
                        return "unknown key '" + rest + "' (known: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))) + ")";
                    bool shift = parts.Length > 1 && parts[1].Equals("shift", StringComparison.OrdinalIgnoreCase);
                    Queue(() => { Input.down.Add(key); if (shift) Input.held.Add(KeyCode.LeftShift); });
                    return "";
                }
                case "camera":
                    if (rest.Equals("off", StringComparison.OrdinalIgnoreCase)) { CameraPicture = null; return ""; }
                    if (!File.Exists(rest)) return "no such picture: " + rest;
                    CameraPicture = Path.GetFullPath(rest);
                    return "";
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float secs)) return "usage: wait SECONDS";
                    Run(secs);
                    return "";
                case "screen":
                    return ScreenText();
                case "quit":
                    quit = true;
                    return "";
                default:
                    return "unknown command '" + cmd + "' (click, type, pick, key, camera, wait, screen, quit)";
            }
        }

        static void Queue(Action a)
        {
            if (pendingInput.Count > 0) Step();   // one input command per frame
            pendingInput.Add(a);
        }

        /// <summary>An active GameObject by name or path suffix A/B/C; NAME#k picks the k-th of several.</summary>
        static GameObject Lookup(string name, out string error)
        {
            error = null;
            int pick = 0;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out pick)) name = name.Substring(0, hash);
            if (name.Length == 0) { error = "name missing"; return null; }
            var found = World.SceneObjects().Where(g => g.activeInHierarchy && World.PathMatches(g, name)).ToList();
            if (found.Count == 0) { error = "no active object '" + name + "'"; return null; }
            if (pick > 0)
            {
                if (pick <= found.Count) return found[pick - 1];
                error = "only " + found.Count + " active objects '" + name + "'";
                return null;
            }
            if (found.Count == 1) return found[0];
            error = "ambiguous '" + name + "', use a path or NAME#k: " + string.Join(", ", found.Take(10).Select(World.PathOf)) + (found.Count > 10 ? ", ..." : "");
            return null;
        }

        static void Click(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            ClickedThisFrame = go;
            Input.mouseDown = true;
            Input.mousePosition = new Vector3(ScreenWidth / 2f, ScreenHeight / 2f, 0);
            // As Unity's event system: the nearest object up the hierarchy that handles clicks gets it.
            for (var t = go.transform; !(t is null); t = t.m_Parent)
            {
                var handlers = t.gameObject.GetComponents<IPointerClickHandler>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                var data = new PointerEventData(EventSystem.current) { position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
                foreach (var h in handlers)
                    try { h.OnPointerClick(data); } catch (Exception e) { Debug.LogException(e); }
                return;
            }
        }

        /// <summary>Each active panel (an object with a CanvasGroup) and under it every active Text,
        /// InputField, Dropdown, Toggle, Button and Image, one line each, indented by depth.</summary>
        static string ScreenText()
        {
            var sb = new StringBuilder();
            foreach (var go in World.SceneObjects())
                if (go.transform.m_Parent is null) Walk(go, -1, sb);
            return sb.ToString().TrimEnd('\n');
        }

        static void Walk(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.m_ActiveSelf) return;
            if (go.GetComponent<CanvasGroup>() != null)
            {
                if (depth < 0) depth = 0;
                sb.Append(' ', depth * 2).Append(go.name).Append(" [panel]\n");
            }
            if (depth >= 0)
                foreach (var c in go.m_Components)
                {
                    string d = Describe(c);
                    if (d != null) sb.Append(' ', depth * 2).Append(go.name).Append(' ').Append(d).Append('\n');
                }
            foreach (var child in go.transform.m_Children) Walk(child.gameObject, depth < 0 ? -1 : depth + 1, sb);
        }

        static string Describe(Component c)
        {
            if (c is Behaviour b && !b.enabled) return null;
            string d;
            switch (c)
            {
                case Text t: d = "Text " + Quote(t.text); break;
                case InputField f: d = "InputField " + Quote(f.text); break;
                case Dropdown dd: d = "Dropdown value=" + dd.value + " options=[" + string.Join(", ", dd.options.Select(o => Quote(o.text))) + "]"; break;
                case Toggle tg: d = "Toggle " + (tg.isOn ? "on" : "off"); break;
                case Button _: d = "Button"; break;
                case Image i:
                    Color32 k = i.color;
                    bool white = k.r == 255 && k.g == 255 && k.b == 255 && k.a == 255;
                    return "Image" + (i.sprite != null ? " sprite=" + i.sprite.name : "")
                        + (white ? "" : " color=" + k.r + "," + k.g + "," + k.b + "," + k.a);
                default: return null;
            }
            if (c is Selectable s && !s.IsInteractable()) d += " (not interactable)";
            return d;
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
    }
}
