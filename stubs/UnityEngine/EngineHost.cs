// Host side of the engine stand-in: NOT a Unity API. Tests and the example drive frames, input and scenes through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        class InvokeCall { public MonoBehaviour target; public string method; public double due; public int frame; }
        class DestroyCall { public Object target; public double due; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<DestroyCall> destroys = new List<DestroyCall>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Every Debug.Log* line ("Log: ...", "Warning: ...", "Error: ...", "Exception: Type: message").
        public static readonly List<string> Logs = new List<string>();

        // Build order of the scenes, for SceneManager.LoadScene(int) and Scene.buildIndex.
        public static readonly List<string> BuildScenes = new List<string>();

        // Same as SceneManager.sceneLoaded: build the named scene's objects here.
        public static event Action<Scene, LoadSceneMode> SceneLoaded
        {
            add { SceneManager.sceneLoaded += value; }
            remove { SceneManager.sceneLoaded -= value; }
        }

        internal static bool InStep { get; private set; }

        // Everything back to a fresh start: objects gone (no callbacks), scene "", time 0, input, queues, quit flag,
        // logs, build list and PlayerPrefs (memory and file).
        public static void Reset()
        {
            foreach (MonoBehaviour mb in behaviours) mb.destroyed = true;
            foreach (Coroutine c in coroutines) c.Stop();
            GameObject.ClearAll();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            lock (later) later.Clear();
            lock (Logs) Logs.Clear();
            BuildScenes.Clear();
            InStep = false;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
        }

        // One frame: Later callbacks, Start of new scripts, Update, coroutines, Invokes, FixedUpdate, physics, LateUpdate,
        // OnGUI, end-of-frame coroutines, pending destroys, a pending scene load; then the input's "this frame" flags clear.
        public static void Step(float dt = 1f / 60f)
        {
            if (InStep) throw new InvalidOperationException("EngineHost.Step called from inside a frame");
            // Frames run faster than real time; while a web request is out, each frame lasts at least 2 ms.
            if (WWW.InFlight > 0) System.Threading.Thread.Sleep(2);
            InStep = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = dt;
                Time.deltaTime = dt * Time.timeScale;
                Time.timeD += Time.deltaTime;
                Time.unscaledTimeD += dt;
                RunLater();
                StartPending();
                CallAll("Update");
                RunCoroutines(false);
                RunInvokes();
                CallAll("FixedUpdate");
                try { PhysicsSystem.Step(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); }
                CallAll("LateUpdate");
                CallAll("OnGUI");
                RunCoroutines(true);
                RunDestroys();
            }
            finally { InStep = false; }
            if (SceneManager.pending != null) LoadPendingScene();
            Input.EndFrame();
        }

        // Steps until that much unscaled time has passed.
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            double end = Time.unscaledTimeD + seconds;
            while (Time.unscaledTimeD < end - 1e-7) Step(dt);
        }

        // Steps until cond() holds (checked before each frame) or maxSeconds of unscaled time passed.
        public static bool RunUntil(Func<bool> cond, float maxSeconds = 60f, float dt = 1f / 60f)
        {
            double end = Time.unscaledTimeD + maxSeconds;
            while (!cond())
            {
                if (Time.unscaledTimeD >= end - 1e-7) return false;
                Step(dt);
            }
            return true;
        }

        // Runs a at the start of the next Step (safe from any thread).
        public static void Later(Action a)
        {
            lock (later) later.Add(a);
        }

        // ---- input ----
        public static void KeyDown(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
        public static void KeyUp(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }

        public static void MouseDown(int button, Vector3 position)
        {
            Input.mousePosition = position;
            Input.mouseHeld.Add(button);
            Input.mouseDown.Add(button);
        }

        public static void MouseUp(int button) { Input.mouseHeld.Remove(button); Input.mouseUp.Add(button); }

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

        // The touches the next frame sees (cleared after that frame).
        public static void SetTouches(params Touch[] touches) { Input.currentTouches = (Touch[])touches.Clone(); }

        // A click on the object's collider: OnMouseDown then OnMouseUp on its scripts.
        public static void Tap(GameObject go)
        {
            go.Dispatch("OnMouseDown", null);
            go.Dispatch("OnMouseUp", null);
        }

        // ---- prefabs and prefs ----

        // Marks a root object (and all below it) as a prefab asset: no life cycle, not found by Find*, kept over scene loads;
        // Instantiate makes live copies. Components added after this get no Awake.
        public static GameObject Prefab(GameObject root)
        {
            if (root.transform.parent != null) root.transform.SetParent(null, false);
            root.isAsset = true;
            return root;
        }

        public static GameObject NewPrefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        // Forgets the PlayerPrefs in memory; the next read loads the JSON file again (an app restart).
        public static void ReloadPlayerPrefs() { PlayerPrefs.Reload(); }

        // ---- the engine's inner part ----

        internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallMethod(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMethod(mb, "OnEnable");
        }

        // Awake/OnEnable for scripts of fresh copies (Instantiate).
        internal static void Activate(List<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) AwakeAndEnable((MonoBehaviour)c);
            }
        }

        // After SetActive or a new parent: Awake/OnEnable for what became active, OnDisable (and coroutines stopped)
        // for what became inactive.
        internal static void ActiveChanged(List<GameObject> tree, bool[] before)
        {
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                bool now = go.activeInHierarchy;
                if (now == before[i] || go.IsAsset) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    if (now) AwakeAndEnable(mb);
                    else
                    {
                        if (mb.awoken && mb.enabled) CallMethod(mb, "OnDisable");
                        foreach (Coroutine co in CoroutinesOf(mb)) co.Stop();
                    }
                }
            }
        }

        static void RunLater()
        {
            Action[] now;
            lock (later) { now = later.ToArray(); later.Clear(); }
            foreach (Action a in now)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.IsAsset;
        }

        static void StartPending()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !mb.awoken || !Live(mb)) continue;
                mb.started = true;
                IEnumerator routine = CallMethod(mb, "Start") as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started || !Live(mb)) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, 0);
                if (m != null) Call(mb, m, null);
            }
        }

        internal static void AddCoroutine(Coroutine c) { coroutines.Add(c); }

        internal static List<Coroutine> CoroutinesOf(MonoBehaviour mb)
        {
            List<Coroutine> list = new List<Coroutine>();
            foreach (Coroutine c in coroutines) if (c.owner == mb && !c.done) list.Add(c);
            return list;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            List<Coroutine> ready = new List<Coroutine>();
            foreach (Coroutine c in coroutines) if (c.Ready(endOfFrame)) ready.Add(c);
            foreach (Coroutine c in ready)
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            invokes.Add(new InvokeCall { target = mb, method = method, due = Time.timeD + time, frame = Time.frameCount });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Exists(i => i.target == mb && i.method == method);
        }

        static void RunInvokes()
        {
            List<InvokeCall> due = invokes.FindAll(i => i.due <= Time.timeD + 1e-6 && i.frame < Time.frameCount);
            foreach (InvokeCall call in due)
            {
                if (!invokes.Remove(call) || call.target.destroyed) continue;
                MethodInfo m = FindMethod(call.target.GetType(), call.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
                else Call(call.target, m, null);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            destroys.Add(new DestroyCall { target = obj, due = Time.timeD + t });
        }

        static void RunDestroys()
        {
            List<DestroyCall> due = destroys.FindAll(d => d.due <= Time.timeD + 1e-6);
            foreach (DestroyCall d in due)
            {
                destroys.Remove(d);
                if (d.target) DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = go.Tree();
                bool[] active = new bool[tree.Count];
                for (int i = 0; i < tree.Count; i++) active[i] = tree[i].activeInHierarchy && !tree[i].IsAsset;
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                go.transform.parentT = null;
                for (int i = 0; i < tree.Count; i++)
                {
                    foreach (Component c in tree[i].components.ToArray()) DestroyComponent(c, active[i]);
                    tree[i].destroyed = true;
                    GameObject.Unregister(tree[i]);
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy && !comp.gameObject.IsAsset);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (active && mb.awoken && mb.enabled) CallMethod(mb, "OnDisable");
                if (mb.awoken) CallMethod(mb, "OnDestroy");
                foreach (Coroutine co in CoroutinesOf(mb)) co.Stop();
                CancelInvokes(mb, null);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void LoadPendingScene()
        {
            string name = SceneManager.pending;
            SceneManager.pending = null;
            foreach (GameObject go in GameObject.All)
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            SceneManager.activeName = name;
            SceneManager.RaiseLoaded(name);
        }

        // ---- calling script methods by name ----

        // A method of the script's own classes (not the engine's base classes), any visibility, with that many parameters.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount) { found = m; break; }
                }
            }
            methods[key] = found;
            return found;
        }

        // Calls a method without arguments if the script has it; exceptions are logged. Returns its result.
        internal static object CallMethod(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            return m == null ? null : Call(mb, m, null);
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // SendMessage / Dispatch: the method on every script of the object; true when some script had it.
        internal static bool Message(GameObject go, string name, object arg, bool hasArg, bool enabledOnly)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || (enabledOnly && !mb.enabled)) continue;
                Type type = mb.GetType();
                MethodInfo one = FindMethod(type, name, 1);
                MethodInfo none = FindMethod(type, name, 0);
                if (hasArg && one != null) Call(mb, one, new object[] { arg });
                else if (none != null) Call(mb, none, null);
                else if (one != null) Call(mb, one, new object[] { DefaultOf(one.GetParameters()[0].ParameterType) });
                else continue;
                received = true;
            }
            return received;
        }

        static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }
    }
}
