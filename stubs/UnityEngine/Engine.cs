// Stand-in for Unity's player loop: scene loading, messages (Awake, OnEnable, Start, FixedUpdate, Update, triggers),
// coroutines, Invoke and deferred Destroy. Everything runs on the caller's thread when the host calls Step.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Drives Unity-style script messages without Unity. The host calls Step or Run. Each frame
    /// runs pending Starts, then as many fixed steps as the frame's game time covers (FixedUpdate,
    /// Physics.Step, then coroutines waiting for the fixed update). It then runs Update,
    /// OnFrameUpdate, per-frame coroutines, due invokes and due destroys, ends input, and performs
    /// any scene load requested during the frame. Object and component creation report here through
    /// Register and Added, which fill the object, behaviour, collider and camera lists the loop
    /// walks. Exceptions from messages are collected in Exceptions as well as logged.
    /// </summary>
    public static class Engine {
        public static Action<string> SceneLoader;
        public static string ActiveSceneName { get; private set; } = "";
        public static int FrameCount { get; private set; }
        public static event Action OnFrameUpdate;
        // Exceptions thrown by script messages, coroutines and invokes (also logged through Debug.LogError).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static double time;
        internal static int tick;
        private static double fixedTime;
        private static bool loading;
        private static string pendingScene;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> invoking = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();

        // Player loop ----------------------------------------------------------------------------------------------------
        public static void Run(int frames) {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>
        /// Converts seconds to a frame count by rounding seconds divided by fixedDeltaTime,
        /// ignoring timeScale. With fixedDeltaTime 0.02, Run(1f) steps 50 frames, which cover only
        /// 0.5 s of game time when timeScale is 0.5.
        /// </summary>
        public static void Run(float seconds) { Run((int)Math.Round(seconds / Time.fixedDeltaTime)); }

        public static void Step() {
            FrameCount++;
            Time.frameCount = FrameCount;
            // Every frame lasts exactly fixedDeltaTime times timeScale of game time, so at
            // timeScale 1 each frame runs exactly one FixedUpdate. In Unity, a frame's length
            // follows real elapsed time, and the number of fixed steps per frame varies.
            double dt = (double)Time.fixedDeltaTime * Time.timeScale;
            double frameTime = time + dt;
            RunStarts();
            double fixedStep = Time.fixedDeltaTime;
            while (fixedStep > 0 && fixedTime + fixedStep <= frameTime + 1e-9) {
                fixedTime += fixedStep;
                SetTime(fixedTime, fixedStep);
                foreach (MonoBehaviour mb in Live()) {
                    if (mb.messages.FixedUpdate == null || !StillLive(mb)) continue;
                    if (!mb.started) CallStart(mb);
                    if (StillLive(mb)) Call(mb, mb.messages.FixedUpdate, null);
                }
                Physics.Step();
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            }
            SetTime(frameTime, dt);
            tick++;
            RunStarts();
            foreach (MonoBehaviour mb in Live()) {
                if (mb.messages.Update == null || !StillLive(mb)) continue;
                if (!mb.started) CallStart(mb);
                if (StillLive(mb)) Call(mb, mb.messages.Update, null);
            }
            if (OnFrameUpdate != null) {
                try { OnFrameUpdate(); } catch (Exception e) { Report(e); }
            }
            ResumeCoroutines(Coroutine.Wait.Frame);
            RunInvokes();
            RunDestroys();
            Input.EndFrame();
            if (pendingScene != null) {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        private static void SetTime(double t, double dt) {
            time = t;
            Time.time = (float)t;
            Time.deltaTime = (float)dt;
        }

        private static List<MonoBehaviour> Live() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in behaviours) {
                if (StillLive(mb)) list.Add(mb);
            }
            return list;
        }

        private static bool StillLive(MonoBehaviour mb) { return mb.live && !mb.destroyed; }

        private static void RunStarts() {
            foreach (MonoBehaviour mb in Live()) {
                if (!mb.started && StillLive(mb)) CallStart(mb);
            }
        }

        private static void CallStart(MonoBehaviour mb) {
            mb.started = true;
            Call(mb, mb.messages.Start, null);
        }

        private static void ResumeCoroutines(Coroutine.Wait phase) {
            tick++;
            List<Coroutine> ready = new List<Coroutine>();
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                if (mb.destroyed) continue;
                foreach (Coroutine co in mb.coroutines.ToArray()) {
                    bool ok;
                    try { ok = co.Ready(phase, tick); } catch (Exception e) { Report(e); co.Stop(); continue; }
                    if (ok) ready.Add(co);
                }
            }
            foreach (Coroutine co in ready) {
                if (!co.done && !co.owner.destroyed) co.Advance();
            }
        }

        internal static void Invoking(MonoBehaviour mb) {
            if (!invoking.Contains(mb)) invoking.Add(mb);
        }

        private static void RunInvokes() {
            foreach (MonoBehaviour mb in invoking.ToArray()) {
                if (mb.destroyed) { invoking.Remove(mb); continue; }
                foreach (Invocation inv in mb.invokes.ToArray()) {
                    if (inv.at > time + 1e-6 || !mb.invokes.Remove(inv)) continue;
                    MethodInfo m = FindMethod(mb.GetType(), inv.method, 0);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called.");
                    else Call(mb, m, null);
                }
                if (mb.invokes.Count == 0) invoking.Remove(mb);
            }
        }

        internal sealed class Invocation {
            public readonly string method;
            public readonly double at;
            public Invocation(string method, double at) { this.method = method; this.at = at; }
        }

        // Scenes --------------------------------------------------------------------------------------------------------
        internal static void RequestLoad(string name) { pendingScene = name; }

        /// <summary>
        /// Destroys the old root objects and runs the loader immediately, unlike a single-mode
        /// scene load in Unity, which completes only in a later frame. Step defers requests made
        /// through RequestLoad to the end of its frame.
        /// </summary>
        public static void LoadScene(string name) {
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed && go.transform.parent == null && !go.IsAsset) DestroyNow(go);
            }
            pendingDestroy.Clear();
            pendingScene = null;
            ActiveSceneName = name;
            loading = true;
            try {
                if (SceneLoader != null) SceneLoader(name);
            } finally {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed) RefreshObject(go);
            }
        }

        public static GameObject AsPrefab(GameObject go) {
            go.isPrefabRoot = true;
            return go;
        }

        // Registry --------------------------------------------------------------------------------------------------------
        internal static void Register(GameObject go) { objects.Add(go); }

        // Scene objects (not assets, not destroyed) in creation order.
        internal static IEnumerable<GameObject> SceneObjects() {
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed && !go.IsAsset) yield return go;
            }
        }

        internal static void Added(Component c, bool refresh) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) {
                mb.messages = Messages.Of(mb.GetType());
                behaviours.Add(mb);
                if (refresh) Refresh(mb);
            }
            Collider col = c as Collider;
            if (col != null) Physics.colliders.Add(col);
            Camera cam = c as Camera;
            if (cam != null) Camera.all.Add(cam);
        }

        // Brings a behaviour in line with its object's state: Awake on first activation, OnEnable/OnDisable on changes.
        internal static void Refresh(MonoBehaviour mb) {
            if (loading || mb.destroyed || mb.gameObject.IsAsset) return;
            if (!mb.gameObject.activeInHierarchy) {
                if (mb.live) { mb.live = false; Call(mb, mb.messages.OnDisable, null); }
                mb.StopAllCoroutines();
                return;
            }
            if (!mb.awoken) {
                mb.awoken = true;
                Call(mb, mb.messages.Awake, null);
            }
            bool want = mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy;
            if (want && !mb.live) {
                mb.live = true;
                Call(mb, mb.messages.OnEnable, null);
            } else if (!want && mb.live) {
                mb.live = false;
                Call(mb, mb.messages.OnDisable, null);
            }
        }

        internal static void RefreshTree(GameObject go) {
            if (loading || go.destroyed) return;
            RefreshObject(go);
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        private static void RefreshObject(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Refresh(mb);
            }
        }

        // Destroy -------------------------------------------------------------------------------------------------------
        internal static void ScheduleDestroy(Object obj, float delay) {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(0f, delay)));
        }

        private static void RunDestroys() {
            foreach (KeyValuePair<Object, double> p in pendingDestroy.ToArray()) {
                if (p.Value > time + 1e-6) continue;
                pendingDestroy.Remove(p);
                if (!p.Key.destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj) {
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null) {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) {
                    if (!(c is Transform)) DestroyNow(c);
                }
                go.transform.DetachForDestroy();
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            } else if (comp != null) {
                if (comp is Transform) return;
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null) {
                    if (mb.live) { mb.live = false; Call(mb, mb.messages.OnDisable, null); }
                    if (mb.awoken) Call(mb, mb.messages.OnDestroy, null);
                    mb.StopAllCoroutines();
                    mb.invokes.Clear();
                    behaviours.Remove(mb);
                }
                if (comp is Collider) Physics.colliders.Remove((Collider)comp);
                if (comp is Camera) Camera.all.Remove((Camera)comp);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            } else {
                obj.destroyed = true;
            }
        }

        // Messages ------------------------------------------------------------------------------------------------------
        internal sealed class Messages {
            private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
            public MethodInfo Awake, OnEnable, OnDisable, OnDestroy, Start, Update, FixedUpdate;
            public MethodInfo OnTriggerEnter, OnTriggerStay, OnTriggerExit;

            public static Messages Of(Type t) {
                Messages m;
                if (cache.TryGetValue(t, out m)) return m;
                m = new Messages {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
                    Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0),
                    FixedUpdate = FindMethod(t, "FixedUpdate", 0),
                    OnTriggerEnter = FindMethod(t, "OnTriggerEnter", 1), OnTriggerStay = FindMethod(t, "OnTriggerStay", 1),
                    OnTriggerExit = FindMethod(t, "OnTriggerExit", 1),
                };
                cache[t] = m;
                return m;
            }
        }

        // The most derived method of that name and parameter count, whatever its access.
        internal static MethodInfo FindMethod(Type t, string name, int args) {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length == args && !m.IsAbstract && !m.ContainsGenericParameters) return m;
                }
            }
            return null;
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object arg) {
            if (m == null) return;
            try {
                m.Invoke(mb, arg == null ? null : new object[] { arg });
            } catch (TargetInvocationException e) {
                Report(e.InnerException ?? e);
            } catch (Exception e) {
                Report(e);
            }
        }

        internal static void Report(Exception e) {
            Exceptions.Add(e);
            string frame = "";
            StackTrace st = new StackTrace(e, true);
            if (st.FrameCount > 0) {
                StackFrame f = st.GetFrame(0);
                MethodBase m = f.GetMethod();
                frame = "\n  at " + (m != null ? m.DeclaringType + "." + m.Name : "?") +
                    (f.GetFileName() != null ? " (" + System.IO.Path.GetFileName(f.GetFileName()) + ":" + f.GetFileLineNumber() + ")" : "");
            }
            Debug.LogError(e.GetType().Name + ": " + e.Message + frame);
        }
    }
}
