// Stands in for the engine's host part (the player): scene and resource registration, the frame loop on
// simulated time, and a console that reads commands (show, map, click, drag, tap, key, pause, resume,
// answer, wait, quit) and prints what a screen would show.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static readonly List<string> errors = new List<string>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static string pendingLoad;
        internal static bool quitting;
        internal static GameObject holder;
        static int sdkRequests;   // SDK requests in flight over HTTP (FB.API): simulated time waits for their answers too

        const float FrameStep = 1f / 30f;
        public static TextWriter Out { get; set; } = Console.Out;
        public static event Action<bool> onAnswer;
        // The errors the game logged (Debug.LogError and exceptions caught in its messages) since Reset.
        public static IReadOnlyList<string> Errors => errors;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterResource(string path, Func<Object> make) => resources[path] = make;
        public static void Post(Action a) => posted.Enqueue(a);

        // A template object under an inactive holder: it never wakes and is never found; Instantiate makes live copies.
        public static GameObject Prefab(string name)
        {
            if (Object.Dead(holder))
            {
                holder = new GameObject("[prefabs]") { keep = true };
                holder.SetActive(false);
            }
            var go = new GameObject(name);
            go.transform.SetParent(holder.transform, false);
            return go;
        }

        public static void Reset()
        {
            // OnDestroy code may make new objects (singletons): destroy until nothing is left
            for (int round = 0; round < 5 && Engine.roots.Count > 0; round++)
                foreach (GameObject r in Engine.roots.ToArray()) Engine.DestroyNow(r);
            foreach (GameObject g in Engine.AllObjects()) g.destroyed = true;
            Engine.roots.Clear();
            Engine.pendingDestroy.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.suspendWake = 0;
            Engine.fixedTime = 0;
            pendingLoad = null; pendingOps.Clear();
            while (posted.TryDequeue(out _)) { }
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.Reset();
            Random.seed = 1;   // tests run the same way every time
            PlayerPrefs.Reload();
            Resources.cache.Clear();
            Application.loadedLevelName = "";
            quitting = false; holder = null;
            errors.Clear();
            Out = Console.Out;
        }

        public static void Load(string scene)
        {
            Application.LoadLevelAsync(scene);
            for (int i = 0; i < 1000 && pendingLoad != null; i++) Step();
            Step();   // the scene's objects start
        }

        public static void Wait(float seconds)
        {
            float end = Time.time + seconds - FrameStep / 2;
            while (Time.time < end && !quitting) Step();
        }

        // One frame: posted callbacks, fixed steps (FixedUpdate, physics), Start, Update, Invoke, coroutines,
        // LateUpdate, then the end of the frame (Destroy, scene loads, input reset).
        public static void Step()
        {
            while (posted.TryDequeue(out Action a))
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            WaitForHttp();
            Time.frameCount++;
            Time.time = (float)(Time.frameCount * (double)FrameStep);
            StartPending();
            Time.deltaTime = Time.fixedDeltaTime;
            while (Engine.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Engine.fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = FrameStep;
            StartPending();
            Each("Update");
            foreach (var inv in Engine.invokes.Where(i => i.at <= Time.time + 1e-5f).OrderBy(i => i.at).ToList())
            {
                if (!Engine.invokes.Contains(inv)) continue;
                Engine.invokes.Remove(inv);
                if (!Object.Dead(inv.owner) && !Engine.Send(inv.owner, inv.method, null, true))
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
            foreach (Coroutine co in Engine.coroutines.ToList()) if (co.Ready) co.Step();
            Engine.coroutines.RemoveAll(c => c.done);
            Each("LateUpdate");
            foreach (var d in Engine.pendingDestroy.Where(p => p.Key <= Time.time + 1e-5f).ToList())
            {
                Engine.pendingDestroy.Remove(d);
                Engine.DestroyNow(d.Value);
            }
            if (pendingLoad != null) DoLoad();
            Input.EndFrame();
        }

        static IEnumerable<Component> Running() =>
            Engine.LiveObjects().SelectMany(g => g.components.ToArray()).Where(c => c.isOn && !c.destroyed);
        static void Each(string message)
        {
            foreach (Component c in Running().ToList())
                if (c.started && c.isOn && !c.destroyed) Engine.Message(c, message);
        }
        static void StartPending()
        {
            for (int round = 0; round < 10; round++)
            {
                var fresh = Running().Where(c => !c.started).ToList();
                if (fresh.Count == 0) return;
                foreach (Component c in fresh)
                    if (!c.started && c.isOn && !c.destroyed) { c.started = true; Engine.Message(c, "Start"); }
            }
        }

        // Simulated time must not race real HTTP: block (up to 30 s) while a coroutine waits on a WWW
        // or an SDK request has not answered yet.
        static void WaitForHttp()
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline && (Volatile.Read(ref sdkRequests) > 0
                   || Engine.coroutines.Any(c => !c.done && c.WaitsOn != null && !c.WaitsOn.isDone)))
                Thread.Sleep(5);
        }
        internal static void SdkRequest(bool started)
        {
            if (started) Interlocked.Increment(ref sdkRequests); else Interlocked.Decrement(ref sdkRequests);
        }

        static void DoLoad()
        {
            string name = pendingLoad;
            pendingLoad = null;
            foreach (GameObject r in Engine.roots.ToArray())
                if (!r.keep && r != holder) Engine.DestroyNow(r);
            if (!scenes.TryGetValue(name, out Action build))
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered");
            else
            {
                Application.loadedLevelName = name;
                Engine.suspendWake++;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { Engine.suspendWake--; }
                Engine.WakeAll();
            }
            foreach (AsyncOperation op in pendingOps.ToList()) { op.done = true; pendingOps.Remove(op); }
        }

        // The text of `show`: the scene and each active object, indented by depth, with what its components show.
        // An object that shows nothing, takes no click (no Collider, no OnClick) and has nothing shown below it is left out.
        public static string Show()
        {
            var sb = new StringBuilder("scene: " + Application.loadedLevelName + "\n");
            foreach (GameObject r in Engine.roots.ToArray()) ShowTree(r, 0, sb);
            return sb.ToString();
        }
        static void ShowTree(GameObject g, int depth, StringBuilder sb)
        {
            if (g.destroyed || !g.activeSelf) return;
            var line = new StringBuilder().Append(' ', depth * 2).Append(g.name);
            bool worth = false;
            foreach (Component c in g.components)
            {
                if (c.destroyed) continue;
                string d = c.Describe();
                if (d != null) line.Append(" [").Append(d).Append(']');
                worth |= d != null || c is Collider || Engine.FindMethod(c.GetType(), "OnClick", null) != null;
            }
            var below = new StringBuilder();
            foreach (Transform t in g.transform.children.ToArray()) ShowTree(t.gameObject, depth + 1, below);
            if (worth || below.Length > 0) sb.Append(line).Append('\n').Append(below);
        }

        static void SendToAll(string message, object arg)
        {
            foreach (Component c in Engine.LiveObjects().SelectMany(g => g.components.ToArray()).ToList())
                if (!c.destroyed) Engine.Send(c, message, arg, arg == null);
        }
        internal static void SendQuit() => SendToAll("OnApplicationQuit", null);

        static GameObject FindActive(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            return Engine.LiveObjects().FirstOrDefault(g => Engine.EndsWithPath(g.transform, parts, false));
        }
        // NGUI's camera sends input to the object under the pointer, unless mouse input is off or its collider is disabled.
        // What is pending starts first, as in the engine Start runs before the frame's input (tap and key reach Update after it).
        static GameObject Pointed(string path)
        {
            StartPending();
            GameObject g = FindActive(path);
            if (g == null) { Out.WriteLine("no active object '" + path + "'"); return null; }
            var cam = Object.FindObjectOfType(typeof(UICamera)) as UICamera;
            Collider col = g.GetComponent<Collider>();
            if (cam != null && !cam.useMouse || col != null && !col.enabled) { Out.WriteLine("'" + path + "' does not take input now"); return null; }
            return g;
        }
        static float Num(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        // Runs one console command; false when it ends the session.
        public static bool Execute(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            try
            {
                switch (w[0].ToLowerInvariant())
                {
                    case "show": Out.Write(Show()); break;
                    case "map": Out.WriteLine(Camera.MapPicture()); break;
                    case "click":
                        {
                            GameObject g = Pointed(string.Join(" ", w.Skip(1)));
                            if (g == null) break;
                            g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                            g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                            g.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                            Step();
                            break;
                        }
                    case "drag":
                        {
                            GameObject g = Pointed(w[1]);
                            if (g == null) break;
                            g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                            Step();
                            g.SendMessage("OnDrag", new Vector2(Num(w[2]), Num(w[3])), SendMessageOptions.DontRequireReceiver);
                            Step();
                            g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                            Step();
                            break;
                        }
                    case "tap":
                        Input.mousePosition = new Vector3(Num(w[1]), Num(w[2]), 0);
                        Input.mouseDown = Input.mouseHeld = true;
                        for (int i = 0; i < 4; i++) Step();
                        Input.mouseHeld = false; Input.mouseUp = true;
                        Step();
                        break;
                    case "key":
                        if (!Enum.TryParse(w[1], true, out KeyCode key)) { Out.WriteLine("unknown key " + w[1]); break; }
                        Input.keysDown.Add(key);
                        Step();
                        break;
                    case "pause": SendToAll("OnApplicationFocus", false); SendToAll("OnApplicationPause", true); Step(); break;
                    case "resume": SendToAll("OnApplicationPause", false); SendToAll("OnApplicationFocus", true); Step(); break;
                    case "answer":
                        onAnswer?.Invoke(w[1].StartsWith("y", StringComparison.OrdinalIgnoreCase));
                        Step();
                        break;
                    case "wait": Wait(Num(w[1])); break;
                    case "quit": quitting = true; break;
                    default:
                        Out.WriteLine("commands: show, map, click NAME, drag NAME DX DY, tap X Y, key escape, pause, resume, answer yes|no, wait SECONDS, quit");
                        break;
                }
            }
            catch (IndexOutOfRangeException) { Out.WriteLine("missing argument: " + line); }
            catch (FormatException) { Out.WriteLine("not a number: " + line); }
            return !quitting;
        }

        // The console player: loads the first scene, then runs commands from input until `quit` or its end.
        public static void Run(TextReader input, TextWriter output, string firstScene = "preloader")
        {
            Out = output;
            Load(firstScene);
            Out.WriteLine("scene " + Application.loadedLevelName + " started; type commands (show, wait 1, quit ...)");
            string line;
            while (!quitting && (line = input.ReadLine()) != null)
                if (!Execute(line)) break;
            SendQuit();
            PlayerPrefs.Save();
            Out.WriteLine("bye");
            Out.Flush();
        }
    }
}
