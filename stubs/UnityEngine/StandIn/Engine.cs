// Stand-in of the Unity engine: the runtime the host drives. It keeps the scene's objects in
// creation order, runs Awake, Start, FixedUpdate, Update, invokes, coroutines and LateUpdate each
// frame of a fixed step, destroys at the end of the frame, loads scenes from builders the host
// registers, and clones objects for Instantiate with Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances exactly this much scaled time, however much real time passes,
        /// unlike Unity, where frame length varies.
        /// </summary>
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
        static readonly List<(Object target, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Task> network = new List<Task>();
        static readonly List<Action> taps = new List<Action>();
        static int buildDepth;
        static string pendingScene;
        static AsyncOperation pendingAsync;
        static int pendingAsyncFrames;

        internal static bool BuildingAssets { get; private set; }
        internal static string ActiveScene { get; private set; } = "";
        internal static double time;
        internal static float timeScale = 1f;
        internal static int frameCount;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static Vector3 mousePosition;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers the code that builds a scene, by the name the scripts load it with.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Objects created inside build are prefabs: kept out of the scene until instantiated.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            bool was = BuildingAssets;
            BuildingAssets = true;
            try { return build(); }
            finally { BuildingAssets = was; }
        }

        /// <summary>Forgets every object, scene, time and saved-data cache, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); awakeQueue.Clear(); destroyQueue.Clear();
            routines.Clear(); invokes.Clear(); scenes.Clear(); keysDown.Clear(); taps.Clear();
            WaitForNetwork();
            buildDepth = 0; pendingScene = null; pendingAsync = null;
            time = 0; timeScale = 1f; frameCount = 0; ActiveScene = "";
            QuitRequested = false; mousePosition = Vector3.zero;
            AudioListener.volume = 1f;
            PlayerPrefs.Unload();
            Resources.Clear();
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is not MonoBehaviour mb || c.gameObjectValue.isAsset) return;
            behaviours.Add(mb);
            if (buildDepth > 0) awakeQueue.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Awake(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        static void FlushAwake()
        {
            while (awakeQueue.Count > 0)
            {
                MonoBehaviour[] queued = awakeQueue.ToArray();
                awakeQueue.Clear();
                foreach (MonoBehaviour mb in queued)
                    if (mb.gameObject.activeInHierarchy) Awake(mb);
            }
        }

        /// <summary>
        /// On activation only Awake is run, and on deactivation coroutines are stopped; unlike
        /// Unity, no OnEnable or OnDisable message is sent.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset) return;
            bool nowActive = go.activeInHierarchy;
            if (wasActive == nowActive) return;
            foreach (MonoBehaviour mb in Behaviours(go.transform))
            {
                if (nowActive)
                {
                    if (buildDepth > 0) awakeQueue.Add(mb);
                    else if (mb.gameObject.activeInHierarchy) Awake(mb);
                }
                else StopCoroutines(mb);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours(Transform root)
        {
            foreach (Component c in root.gameObject.components.ToArray())
                if (c is MonoBehaviour mb) yield return mb;
            foreach (Transform child in root.children.ToArray())
                foreach (MonoBehaviour mb in Behaviours(child)) yield return mb;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            destroyQueue.Add((obj, time + delay));
        }

        /// <summary>
        /// Unlike Unity, no OnDisable or OnDestroy message is sent to the behaviours destroyed
        /// here.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                foreach (Component c in go.components) Forget(c);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        public static IEnumerable<T> FindAll<T>()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T found && !c.destroyed) yield return found;
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (PathMatches(go.transform, path)) return go;
            }
            return null;
        }

        /// <summary>True when the transform's last names are the path's names.</summary>
        public static bool PathMatches(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parentValue)
                if (t == null || t.gameObject.name != path[i]) return false;
            return true;
        }

        /// <summary>Every live scene object, in creation order; the host reads it for taps and for show.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            buildDepth++;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && from is not Transform) Serializer.Copy(from, (Component)pair.Value, map);
                Transform t = clone.transform;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            }
            finally { buildDepth--; }
            if (buildDepth == 0) FlushAwake();
            return original is Component c2 ? map[c2] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Type[] types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var go = new GameObject(source.name, types) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Component c in go.components) ComponentAdded(c);
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentValue = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>True when a builder is registered for the scene; otherwise logs Unity's error.</summary>
        static bool Known(string name)
        {
            if (scenes.ContainsKey(name)) return true;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        internal static void RequestScene(string name)
        {
            if (Known(name)) pendingScene = name;
        }

        internal static AsyncOperation RequestSceneAsync(string name)
        {
            if (!Known(name)) return null;
            pendingAsync = new AsyncOperation();
            pendingAsync.sceneName = name;
            pendingAsyncFrames = 0;
            return pendingAsync;
        }

        /// <summary>Unloads the scene's objects but the kept ones, builds the named scene and wakes it.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.persistent) DestroyNow(go);
            ActiveScene = name;
            int kept = objects.Count;
            buildDepth++;
            try { scenes[name](); }
            finally { buildDepth--; }
            foreach (GameObject go in objects.Skip(kept).ToArray())
                foreach (Component c in go.components) Serializer.FillNulls(c);
            if (buildDepth == 0) FlushAwake();
        }

        // ---------------------------------------------------------------- messages

        internal static void Call(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = Messages.Find(mb.GetType(), message, args.Length);
            if (method == null) return;
            Guard(() => method.Invoke(mb, args.Length == 0 ? null : args));
        }

        /// <summary>Runs script code; an exception is printed with its stack and the frame goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { Report(e.InnerException); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);

        /// <summary>Sends a message such as OnApplicationFocus to every active behaviour that has it.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy && mb.awoken) Call(mb, message, args);
        }

        // ---------------------------------------------------------------- coroutines and invokes

        sealed class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingOn;
            public double resumeAt;
            public int steppedFrame;
            public Coroutine handle;
        }

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double due;
            public float repeat;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, handle = new Coroutine() };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(r => r.owner == owner).ToArray()) Finish(r);
        }

        static void Finish(Routine r)
        {
            routines.Remove(r);
            r.handle.finished = true;
        }

        static void Step(Routine r)
        {
            r.steppedFrame = frameCount;
            while (true)
            {
                IEnumerator top = r.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(r); return; }
                if (!routines.Contains(r)) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { Finish(r); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.waitingOn = current;
                if (current is WaitForSeconds wait) r.resumeAt = time + wait.seconds;
                return;
            }
        }

        static bool Ready(Routine r)
        {
            if (r.steppedFrame >= frameCount) return false;
            switch (r.waitingOn)
            {
                case WaitForSeconds _: return time >= r.resumeAt - 1e-6;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine co: return co.finished;
                default: return true;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay, float repeat)
        {
            MethodInfo method = Messages.Find(owner.GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{methodName} couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = time + delay, repeat = repeat });
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame of the fixed step: starts, updates, invokes, coroutines, destroys, loads.</summary>
        public static void Frame()
        {
            frameCount++;
            time += FrameStep * timeScale;
            Time.deltaTimeValue = FrameStep * timeScale;

            StartPass();
            // FixedUpdate runs exactly once per frame while timeScale is above zero, unlike Unity,
            // which runs it zero or more times per frame by its own fixed timestep.
            if (timeScale > 0f) Each("FixedUpdate");
            StartPass();
            Action[] now = taps.ToArray();
            taps.Clear();
            foreach (Action tap in now) Guard(tap);
            Each("Update");
            RunInvokes();
            RunRoutines();
            Each("LateUpdate");
            EndOfFrame();
        }

        static void StartPass()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    Call(mb, "Start");
                }
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, message);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry) || entry.due > time + 1e-6) continue;
                if (entry.repeat < 0f) invokes.Remove(entry);
                else entry.due = Math.Max(entry.due + entry.repeat, time + 1e-4);
                Guard(() => entry.method.Invoke(entry.owner, null));
            }
        }

        static void RunRoutines()
        {
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && Ready(r)) Step(r);
        }

        static void EndOfFrame()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.due > time + 1e-6) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            WaitForNetwork();
            keysDown.Clear();
            // Progress is fixed here rather than following real loading as in Unity: it reads 0.3,
            // 0.6 and 0.9 after the first three frames, and the scene loads at the end of the
            // fourth.
            if (pendingAsync != null)
            {
                pendingAsyncFrames++;
                if (pendingAsync.progress < 0.9f) pendingAsync.progressValue = Math.Min(0.9f, pendingAsyncFrames * 0.3f);
                else
                {
                    AsyncOperation op = pendingAsync;
                    pendingAsync = null;
                    LoadScene(op.sceneName);
                    op.progressValue = 1f;
                    op.done = true;
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>Network requests finish within the frame that started them, so runs do not depend on real time.</summary>
        internal static void Track(Task task)
        {
            lock (network) network.Add(task);
        }

        static void WaitForNetwork()
        {
            Task[] pending;
            lock (network) { pending = network.ToArray(); network.Clear(); }
            try { Task.WaitAll(pending, TimeSpan.FromSeconds(30)); } catch (AggregateException) { }
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameStep);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs the host's tap (or the ad's close) in the next frame's Update, where the event system would deliver it.</summary>
        public static void Tap(Action tap) => taps.Add(tap);

        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void SetPointer(float x, float y) => mousePosition = new Vector3(x, y, 0f);
    }

    /// <summary>Finds a script's message method by name along the base-class chain, public or not.</summary>
    public static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int parameters = 0)
        {
            if (cache.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                if (found != null) break;
            }
            cache[(type, name, parameters)] = found;
            return found;
        }
    }
}
