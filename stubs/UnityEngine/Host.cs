// Not a Unity type: the host's side of this engine stand-in. The program that plays the game (example/) or a test registers
// the scenes as builders, feeds input and runs the frames here; Unity's own player loop does this in the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> pendingStart = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, int> layersByName = new Dictionary<string, int>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static string pendingScene;
        static int sceneHandles;
        internal static Scene loadingScene, persistentScene;

        public static string DataPath { get; private set; } = Path.GetTempPath();
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static int ErrorCount { get; internal set; }

        // Starts afresh: no objects, no scenes, time at zero, PlayerPrefs read from the given data folder, the game's
        // Assets folder (Application.dataPath) made inside it.
        public static void Reset(string dataPath)
        {
            // What the previous run left compares equal to null, like destroyed objects (the game keeps some in statics).
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            layersByName.Clear();
            resources.Clear();
            OpenedUrls.Clear();
            pendingScene = null;
            QuitRequested = false;
            ErrorCount = 0;
            DataPath = dataPath;
            Directory.CreateDirectory(Path.Combine(dataPath, "Assets"));
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Load();
            // Each Reset seeds Random with 1, so every run draws the same numbers; Unity seeds its
            // generator differently at each start of the player.
            Random.InitState(1);
            Physics2D.gravity = new Vector2(0, -9.81f);
            persistentScene = new Scene(++sceneHandles, "DontDestroyOnLoad");
            loadingScene = new Scene(++sceneHandles, "");
        }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
        public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
        public static void SetLayerName(int layer, string name) { layersByName[name] = layer; }
        public static void SetScreen(int width, int height) { Screen.Set(width, height); }
        public static void SetMouse(Vector3 screenPosition, bool buttonDown) { Input.hostMouse = screenPosition; Input.hostButton = buttonDown; }
        public static void PressKey(KeyCode key) { Input.hostKeys.Add(key); }

        // Builds objects the way a scene load does: Awake and OnEnable run once the builder has set every field.
        public static void Build(Action builder) { Activation.Deferred(builder); }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && go.ownerScene != persistentScene) DestroyNow(go);
            loadingScene = new Scene(++sceneHandles, name);
            Build(builder);
        }

        internal static void RequestScene(string name) { pendingScene = name; }
        internal static Scene activeScene { get { return loadingScene; } }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }
        internal static IEnumerable<GameObject> RootsOf(Scene scene)
        {
            return objects.Where(go => go.transform.parent == null && go.ownerScene == scene).ToArray();
        }

        internal static void ScheduleDestroy(Object obj) { destroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = go.Subtree().Select(g => (g, g.activeInHierarchy)).ToList();
                // As in Unity, every component gets OnDisable before any is destroyed, so OnDisable still finds its siblings.
                foreach (var (g, active) in tree)
                    if (active) foreach (Component c in g.components.ToArray()) if (!c.destroyed) Activation.Sleep(c);
                foreach (var (g, _) in tree)
                    foreach (Component c in g.components.ToArray()) EndComponent(c, false);
                foreach (var (g, _) in tree) { g.destroyed = true; objects.Remove(g); }
                go.transform.Link(null);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                EndComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void EndComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active) Activation.Sleep(c);
            if (c.awoken) Messages.Call(c, "OnDestroy");
            if (c is MonoBehaviour m) m.StopAllCoroutines();
            c.destroyed = true;
        }

        static MonoBehaviour[] Running()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Messages.Call(b, message);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
            {
                Component[] due = pendingStart.ToArray();
                pendingStart.Clear();
                bool ran = false;
                foreach (Component c in due)
                {
                    if (c.destroyed || c.started) continue;
                    if (!((Behaviour)c).isActiveAndEnabled) { pendingStart.Add(c); continue; }
                    c.started = true;
                    ran = true;
                    Messages.Call(c, "Start");
                }
                if (!ran) break;
            }
        }

        static void RunCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready(phase)) c.Step();
            coroutines.RemoveAll(c => c.done);
        }

        // One frame of the given length in seconds: fixed steps, Update, coroutines, LateUpdate, end of frame, destroys, scene load.
        public static void Frame(float seconds)
        {
            Time.frames++;
            Input.BeginFrame();
            Time.unscaledDelta = seconds;
            Time.unscaledNow += seconds;
            Time.scaledDelta = Math.Min(seconds, 1f / 3f) * Time.timeScale;
            Time.scaledTime += Time.scaledDelta;
            RunStarts();
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.scaledTime + 1e-4f)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                RunCoroutines(Coroutine.Wait.FixedUpdate);
                Time.inFixedStep = false;
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines(Coroutine.Wait.NextFrame);
            Broadcast("LateUpdate");
            // Each active camera's view this frame, between its viewport's lower left and upper right corners.
            var views = Camera.allCameras.Select(c => (low: c.ViewportToWorldPoint(Vector3.zero), high: c.ViewportToWorldPoint(Vector3.one))).ToArray();
            foreach (GameObject go in objects.ToArray())
            {
                Renderer r = go.GetComponent<Renderer>();
                if (r == null) continue;
                Bounds b = r.bounds;
                // Visibility here is a flat test of the renderer's bounds against each camera's x
                // and y range, ignoring depth; in Unity a renderer is visible when any camera
                // draws it, the editor's scene view included.
                bool seen = r.enabled && go.activeInHierarchy && Array.Exists(views, v =>
                    b.max.x >= v.low.x && b.min.x <= v.high.x && b.max.y >= v.low.y && b.min.y <= v.high.y);
                if (seen == r.visible) continue;
                r.visible = seen;
                Messages.Send(go, seen ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
            Time.rendered++;
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            // Destroy takes effect here, after the visibility pass and the end-of-frame
            // coroutines; Unity carries out delayed destroys before rendering.
            Object[] doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object obj in doomed) DestroyNow(obj);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        // Tells every script that the application is paused or resumed, as a phone does when the app goes to the background.
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Running()) Messages.Call(b, "OnApplicationPause", paused);
        }
    }
}
