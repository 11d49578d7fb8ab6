// The host API of the headless UnityEngine stand-in: scenes, frames, time, quitting (not a Unity API; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step advances time by exactly this amount, times timeScale, whereas Unity measures
        /// the real duration of each frame.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        const double Eps = 1e-6;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static string pendingScene;
        static bool quit, pauseSent;

        internal static int hold, frameCount;
        internal static double time, unscaledTime, fixedTime, levelLoadTime;
        internal static float timeScale = 1f, fixedDeltaTime = 0.02f;
        internal static bool inFixed;

        public static event Action OnStep;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string name)
        {
            if (name == null || !scenes.ContainsKey(name)) {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            pendingScene = name; // loaded at the end of the frame
        }

        static void LoadPending()
        {
            while (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject root in Roots(false))
                    if (!root.keep) DestroyNow(root);
                objects.RemoveAll(o => o.destroyed);
                destroyQueue.RemoveAll(e => !e.Key);
                levelLoadTime = time;
                hold++;
                try {
                    scenes[name]();
                } catch (Exception e) {
                    Debug.LogException(e);
                } finally {
                    hold--;
                }
                if (hold == 0)
                    foreach (GameObject go in ActiveObjects()) SyncOne(go);
            }
        }

        // A prefab-like object outside the scene: never active, never in frames, kept across scene loads.
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        public static void Step()
        {
            if (quit) return;
            try {
                frameCount++;
                unscaledTime += FrameTime;
                time += FrameTime * timeScale;
                if (!pauseSent) {
                    pauseSent = true;
                    ApplicationPause(false, 0f);
                }
                RunStarts();
                while (fixedDeltaTime > 0f && fixedTime + fixedDeltaTime <= time + Eps) {
                    fixedTime += fixedDeltaTime;
                    inFixed = true;
                    foreach (MonoBehaviour b in Behaviours()) if (Ready(b)) Call(b.fixedUpdate);
                    foreach (GameObject go in ActiveObjects())
                        foreach (Component c in go.components.ToArray()) {
                            if (c.destroyed || !go.activeInHierarchy) continue;
                            try { c.EngineFixedUpdate(fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
                        }
                    inFixed = false;
                    Routines.Resume(Routines.Fixed);
                }
                foreach (MonoBehaviour b in Behaviours()) if (Ready(b)) Call(b.update);
                Routines.ResumeFrame();
                Routines.RunTimers();
                foreach (MonoBehaviour b in Behaviours()) if (Ready(b)) Call(b.lateUpdate);
                if (OnStep != null) {
                    try { OnStep(); } catch (Exception e) { Debug.LogException(e); }
                }
                Routines.Resume(Routines.EndOfFrame);
                FlushDestroys();
            } finally {
                inFixed = false;
            }
            if (!quit) LoadPending();
        }

        // The app goes to the background (true) or comes back (false) after secondsAway of real time.
        public static void ApplicationPause(bool paused, float secondsAway)
        {
            unscaledTime += secondsAway;
            foreach (MonoBehaviour b in Behaviours())
                if (b.awoken) Messages.Call(b, Messages.Find(b.GetType(), "OnApplicationPause", false), paused);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames && !quit; i++) Step();
        }

        public static void Quit()
        {
            if (quit) return;
            foreach (MonoBehaviour b in Behaviours()) Messages.Call(b, "OnApplicationQuit");
            foreach (GameObject root in Roots(false)) DestroyNow(root);
            objects.RemoveAll(o => o.destroyed);
            PlayerPrefs.Save();
            quit = true;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parentT == null) DestroyNow(go);
            objects.Clear();
            scenes.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            Routines.Clear();
            Resources.Clear();
            pendingScene = null;
            quit = pauseSent = inFixed = false;
            hold = frameCount = 0;
            time = unscaledTime = fixedTime = levelLoadTime = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            PlayerPrefs.Reload();
        }

        static List<GameObject> Roots(bool assets)
        {
            return objects.FindAll(o => !o.destroyed && o.transform.parentT == null && (assets || !o.asset));
        }

        public static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in Roots(false))
                if (root.activeFlag) list.AddRange(Tree(root, false));
            return list;
        }

        // The object and its descendants, each parent before its children; only active ones unless all.
        internal static List<GameObject> Tree(GameObject go, bool all)
        {
            var list = new List<GameObject>();
            if (all || go.activeInHierarchy) Walk(go, all, list);
            return list;
        }

        static void Walk(GameObject go, bool all, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.transform.children)
                if (all || c.go.activeFlag) Walk(c.go, all, list);
        }

        internal static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parentT; t != null; t = t.parentT) path = t.name + "/" + path;
            return path;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in ActiveObjects())
                foreach (Component c in go.components) {
                    var b = c as MonoBehaviour;
                    if (b != null && !b.destroyed) list.Add(b);
                }
            return list;
        }

        static bool Ready(MonoBehaviour b)
        {
            if (b.destroyed || !b.started || !b.onEnabled) return false;
            b.MakeActions();
            return true;
        }

        static void Call(Action a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void RunStarts()
        {
            for (int guard = 0; startQueue.Count > 0 && guard < 100; guard++) {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour b in batch) {
                    if (b.destroyed || b.started || !b.onEnabled) continue;
                    b.started = true;
                    Messages.Call(b, "Start");
                }
            }
        }

        // Brings the messages of the object and its descendants in line with their activity.
        internal static void Sync(GameObject go)
        {
            foreach (GameObject g in Tree(go, true)) SyncOne(g);
        }

        static void SyncOne(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) {
                var b = c as MonoBehaviour;
                if (b != null) SyncBehaviour(b);
            }
        }

        internal static void SyncBehaviour(MonoBehaviour b)
        {
            if (b.destroyed || b.go == null) return;
            if (b.go.activeInHierarchy) {
                if (hold > 0) return;
                if (!b.awoken) {
                    b.awoken = true;
                    Messages.Call(b, "Awake");
                }
                if (b.enabledFlag && !b.onEnabled && !b.destroyed && b.go.activeInHierarchy) {
                    b.onEnabled = true;
                    if (!b.started) startQueue.Add(b);
                    Messages.Call(b, "OnEnable");
                } else if (!b.enabledFlag && b.onEnabled) {
                    b.onEnabled = false;
                    Messages.Call(b, "OnDisable");
                }
            } else {
                if (b.onEnabled) {
                    b.onEnabled = false;
                    Messages.Call(b, "OnDisable");
                }
                Routines.Stop(b, c => true);
            }
        }

        internal static void DestroyLater(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        static void FlushDestroys()
        {
            for (int guard = 0; guard < 100; guard++) {
                var due = destroyQueue.FindAll(e => e.Value <= time + Eps);
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(e => e.Value <= time + Eps);
                foreach (var e in due) DestroyNow(e.Key);
            }
            objects.RemoveAll(o => o.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null) {
                List<GameObject> tree = Tree(go, true);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Disable(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Kill(c);
                foreach (GameObject g in tree) g.destroyed = true;
                if (go.transform.parentT != null) RemoveRef(go.transform.parentT.children, go.transform);
            } else if (comp != null) {
                if (comp is Transform) {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Disable(comp);
                Kill(comp);
                RemoveRef(comp.go.components, comp);
            } else {
                obj.destroyed = true;
            }
        }

        // Removes by identity: Object.Equals treats destroyed objects as equal, as Unity does.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        static void Disable(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || !b.onEnabled) return;
            b.onEnabled = false;
            Messages.Call(b, "OnDisable");
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            var b = c as MonoBehaviour;
            if (b != null) {
                if (b.awoken) Messages.Call(b, "OnDestroy");
                Routines.Stop(b, x => true);
                Routines.CancelInvoke(b, null);
            }
            try { c.EngineOnDestroy(); } catch (Exception e) { Debug.LogException(e); }
            c.destroyed = true;
        }
    }
}
