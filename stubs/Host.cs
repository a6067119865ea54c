// Stand-in for the Unity engine: the host loop, the part of the engine that runs the game. Scenes are
// registered as builders; one call runs a frame in Unity's order (Start, FixedUpdate + rigidbodies,
// Update, coroutines and Invokes, LateUpdate, tweens, end-of-frame destroys and scene change); input
// is set per frame; collisions/triggers are raised as the physics engine would; Reset starts afresh.
// Message methods (Awake, Start, Update, OnCollisionEnter, ...) are found by reflection, private and
// inherited ones too. An exception in a message is logged and kept in Host.Exceptions, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // ---------------- public API ----------------

        /// <summary>Name of the scene built last ("" before any).</summary>
        public static string CurrentScene { get; private set; } = "";
        /// <summary>Every scene built, in order.</summary>
        public static List<string> SceneHistory { get; } = new List<string>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitCalled { get; set; }
        /// <summary>Every Debug.Log/LogWarning/LogError line (warnings and errors prefixed by their type).</summary>
        public static List<string> LogMessages { get; } = new List<string>();
        /// <summary>Whether Debug output also goes to the console (default true).</summary>
        public static bool EchoLog { get; set; } = true;
        /// <summary>Exceptions thrown by game code inside the loop (Unity logs them and goes on).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        /// <summary>Calls made through the Android bridge (AndroidJavaClass/AndroidJavaObject).</summary>
        public static List<AndroidCall> AndroidCalls { get; } = new List<AndroidCall>();
        /// <summary>What the Android bridge answers a method by name (a test's own setting; else the default value).</summary>
        public static Dictionary<string, object> AndroidAnswers { get; } = new Dictionary<string, object>();

        public sealed class AndroidCall
        {
            public string ClassName { get; }
            public string Method { get; }
            public object[] Args { get; }
            public bool IsStatic { get; }
            public AndroidCall(string className, string method, object[] args, bool isStatic)
            { ClassName = className; Method = method; Args = args ?? new object[0]; IsStatic = isStatic; }
            public override string ToString() => ClassName + "." + Method + "(" + string.Join(", ", Args) + ")";
        }

        /// <summary>Application.platform as the game sees it (the real OS after Reset).</summary>
        public static RuntimePlatform Platform { get => Application.currentPlatform; set => Application.currentPlatform = value; }

        /// <summary>Destroys every object at once (no messages), forgets scenes, assets, coroutines, invokes,
        /// PlayerPrefs in memory (not the file), input, logs; Time, Screen and platform back to start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in liveObjects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            liveObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            pendingAwake.Clear(); batchDepth = 0; pendingScene = null;
            scenes.Clear(); sceneOrder.Clear(); Resources.Reset();
            PlayerPrefs.DeleteAll();
            Time.Reset(); Input.Reset(); Screen.Reset();
            Application.currentPlatform = Application.RealPlatform;
            QuitCalled = false; CurrentScene = ""; SceneHistory.Clear();
            LogMessages.Clear(); Exceptions.Clear(); AndroidCalls.Clear(); AndroidAnswers.Clear();
            DG.Tweening.TweenHost.Clear();
        }

        /// <summary>A new start of the program: Unity saves PlayerPrefs on quit, then Reset, and the new
        /// start reads the saved PlayerPrefs again.</summary>
        public static void Restart()
        {
            PlayerPrefs.Save();
            Reset();
            PlayerPrefs.Reload();
        }

        /// <summary>How a scene's objects are built (the builder makes GameObjects, adds components, sets fields).</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        /// <summary>Builds the scene now (its builder, or an empty scene); Awake/OnEnable of the objects made
        /// run after the whole scene exists, in creation order, for active objects.</summary>
        public static void LoadScene(string name)
        {
            // Unity finds a scene by name whatever its case: the registered name is the scene's.
            name = sceneOrder.Find(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) ?? name;
            CurrentScene = name; SceneHistory.Add(name);
            BeginBatch();
            try { if (scenes.TryGetValue(name, out Action build)) build?.Invoke(); }
            finally { EndBatch(); }
            ProcessDestroys();   // an object that destroys itself in Awake is gone before any Start, as in Unity
        }

        /// <summary>A GameObject outside the scene (a prefab asset): not found, not run, not unloaded;
        /// Instantiate makes live copies. Build its children under it before adding their components.</summary>
        public static GameObject NewPrefab(string name)
        {
            var g = new GameObject(name) { isAsset = true };
            return g;
        }

        /// <summary>An asset for Resources.Load(path). A GameObject becomes a prefab asset (see NewPrefab).</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            path = Resources.Normalize(path);
            if (asset is GameObject g) g.transform.root.gameObject.isAsset = true;
            if (asset != null && string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.registered[path] = asset;
        }

        /// <summary>One frame, in Unity's order.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime; Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale; Time.time += Time.deltaTime;

            // Start, for behaviours that existed when the frame began
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && b.awoken && Runs(b)) { b.started = true; Send(b, "Start"); }

            // FixedUpdate and the physics step (once a frame, by the scaled delta)
            if (Time.deltaTime > 0)
            {
                foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Send(b, "FixedUpdate");
                foreach (GameObject g in liveObjects.ToArray())
                    if (g.activeInHierarchy)
                        foreach (Rigidbody rb in g.GetComponents<Rigidbody>()) Guard(() => rb.Step(Time.deltaTime));
            }

            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Send(b, "Update");
            RunCoroutines();
            RunInvokes();
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Runs(b)) Send(b, "LateUpdate");

            Guard(() => DG.Tweening.TweenHost.Step(Time.deltaTime, Time.unscaledDeltaTime));

            ProcessDestroys();
            if (pendingScene != null)
            {
                string next = pendingScene; pendingScene = null;
                foreach (GameObject g in liveObjects.ToArray())
                    if (!g.destroyed && g.transform.parentRaw == null && !g.dontDestroyOnLoad && !g.isAsset) DestroyNow(g);
                LoadScene(next);
            }
            Input.EndFrame();
        }

        public static void Frames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) Frame(deltaTime); }

        /// <summary>Runs frames until done() (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++) { if (done()) return true; Frame(deltaTime); }
            return done();
        }

        // input for the next frame
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        /// <summary>GetKeyDown is true in the next frame only.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Input.keys.Add(key)) Input.keysDown.Add(key);
            if (!down) Input.keys.Remove(key);
        }
        /// <summary>GetMouseButtonDown/Up true in the next frame only; GetMouseButton while held.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (Input.mouse[button] == pressed) return;
            Input.mouse[button] = pressed;
            if (pressed) Input.mouseDown[button] = true; else Input.mouseUp[button] = true;
        }
        /// <summary>The touches of the next frame. After a frame, Began/Moved ones turn Stationary and
        /// Ended/Canceled ones are gone.</summary>
        public static void SetTouches(params Touch[] touches) { Input.touchList.Clear(); Input.touchList.AddRange(touches); }

        /// <summary>OnCollisionEnter(Collision) on a's behaviours (about b) and on b's (about a).</summary>
        public static void Collide(GameObject a, GameObject b)
        {
            Collision ca = MakeCollision(a, b), cb = MakeCollision(b, a);
            SendAll(a, "OnCollisionEnter", ca);
            SendAll(b, "OnCollisionEnter", cb);
        }
        /// <summary>OnTriggerEnter(Collider) on a's behaviours (b's collider) and on b's (a's collider).</summary>
        public static void Trigger(GameObject a, GameObject b)
        {
            Collider colA = a.GetComponent<Collider>(), colB = b.GetComponent<Collider>();
            SendAll(a, "OnTriggerEnter", colB);
            SendAll(b, "OnTriggerEnter", colA);
        }

        // ---------------- engine internals ----------------

        internal static readonly List<GameObject> liveObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static int batchDepth;
        static long orderCounter;

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; public bool dead; }

        internal static void QueueSceneChange(string name) => pendingScene = name;

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }
        static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void RegisterGameObject(GameObject g) => liveObjects.Add(g);

        /// <summary>Awake (and OnEnable) now, or after the scene build / Instantiate that is under way.</summary>
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            b.order = orderCounter++;
            behaviours.Add(b);
            if (batchDepth > 0) pendingAwake.Add(b);
            else if (b.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        static void AwakeAndEnable(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void BeginBatch() => batchDepth++;
        internal static void EndBatch()
        {
            if (--batchDepth > 0) return;
            MonoBehaviour[] list = pendingAwake.ToArray(); pendingAwake.Clear();
            foreach (MonoBehaviour b in list)
                if (!b.destroyed && !b.awoken && b.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        /// <summary>The subtree's objects and whether each was active in the hierarchy.</summary>
        internal static List<(GameObject, bool)> ActiveSnapshot(GameObject root)
        {
            var l = new List<(GameObject, bool)>();
            void Walk(Transform t) { l.Add((t.gameObject, t.gameObject.activeInHierarchy)); foreach (Transform c in t.children) Walk(c); }
            Walk(root.transform);
            return l;
        }

        /// <summary>Awake/OnEnable for what became active, OnDisable (and coroutines stopped) for what went inactive.</summary>
        internal static void ActivationChanged(List<(GameObject, bool)> before)
        {
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (now == was || g.destroyed) continue;
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.destroyed) continue;
                    if (now)
                    {
                        if (batchDepth > 0 && !b.awoken) { if (!pendingAwake.Contains(b)) pendingAwake.Add(b); }
                        else AwakeAndEnable(b);
                    }
                    else
                    {
                        if (b.awoken && b.enabled) Send(b, "OnDisable");
                        StopCoroutines(b, c => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>A method by name on the type or a base type, private ones too.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methodCache[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message method if the behaviour has it (an IEnumerator result runs as a coroutine).</summary>
        static void Send(MonoBehaviour b, string message, object arg = null, bool hasArg = false)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null) return;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[] { hasArg ? arg : null };
                object r = m.Invoke(b, args);
                if (r is IEnumerator e && !b.destroyed && b.gameObject.activeInHierarchy) StartCoroutine(b, e, null);
            }
            catch (Exception e) { Report(e); }
        }
        static void Send(MonoBehaviour b, string message, object arg) => Send(b, message, arg, true);

        static void SendAll(GameObject g, string message, object arg)
        {
            if (g == null || !g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) if (!b.destroyed) Send(b, message, arg);
        }

        static Collision MakeCollision(GameObject self, GameObject other)
        {
            Collider mine = self.GetComponent<Collider>(), theirs = other.GetComponent<Collider>();
            Rigidbody ra = self.GetComponent<Rigidbody>(), rb = other.GetComponent<Rigidbody>();
            Vector3 point = mine != null ? mine.ClosestPoint(other.transform.position) : other.transform.position;
            Vector3 normal = (self.transform.position - other.transform.position).normalized;
            return new Collision
            {
                gameObject = other, collider = theirs, rigidbody = rb,
                relativeVelocity = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero),
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = mine, otherCollider = theirs } },
            };
        }

        // ---- coroutines ----

        /// <summary>Runs the routine to its first yield now; then the loop resumes it when its yield is done.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more || c.done) { Finish(c); return; }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: { float until = Time.time + w.seconds; c.ready = () => Time.time >= until; break; }
                case Coroutine other: c.ready = () => other.done; break;
                // Frames are simulated (far faster than a network), so the next frame waits for the
                // download to end and then resumes the coroutine.
                case WWW www: c.ready = () => { www.Wait(); return true; }; break;
                case CustomYieldInstruction cy: c.ready = () => !cy.keepWaiting; break;
                case IEnumerator nested:
                    {
                        Coroutine child = StartCoroutine(c.owner, nested, null);
                        c.ready = () => child == null || child.done; break;
                    }
                default: c.ready = null; break;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Time.frameCount <= c.yieldFrame) continue;
                bool go;
                try { go = c.ready == null || c.ready(); }
                catch (Exception e) { Report(e); Finish(c); continue; }
                if (go) Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(c);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            if (FindMethod(owner.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes.Where(e => e.owner == (object)owner && (method == null || e.method == method))) e.dead = true;
            invokes.RemoveAll(e => e.dead);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.dead) continue;
                if (e.owner.destroyed) { e.dead = true; continue; }
                if (Time.time < e.due) continue;
                if (e.rate > 0) e.due += e.rate; else e.dead = true;
                try { FindMethod(e.owner.GetType(), e.method).Invoke(e.owner, null); }
                catch (Exception ex) { Report(ex); }
            }
            invokes.RemoveAll(e => e.dead);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add((obj, t > 0 ? Time.time + t : float.NegativeInfinity));
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => d.due <= Time.time);
                foreach (var (obj, _) in due) if (!obj.destroyed) DestroyNow(obj);
            }
        }

        /// <summary>OnDisable/OnDestroy, then gone: a GameObject with its children and components, or one component.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                var all = new List<GameObject>();
                void Walk(Transform t) { all.Add(t.gameObject); foreach (Transform c in t.children) Walk(c); }
                Walk(g.transform);
                foreach (GameObject x in all)
                    foreach (MonoBehaviour b in x.components.OfType<MonoBehaviour>().ToArray()) Farewell(b, x.activeInHierarchy);
                g.transform.parentRaw?.children.Remove(g.transform);
                g.transform.parentRaw = null;
                foreach (GameObject x in all)
                {
                    x.destroyed = true;
                    foreach (Component c in x.components) { c.destroyed = true; if (c is MonoBehaviour b) behaviours.Remove(b); }
                    liveObjects.Remove(x);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (c is MonoBehaviour b) { Farewell(b, b.gameObject.activeInHierarchy); behaviours.Remove(b); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Farewell(MonoBehaviour b, bool active)
        {
            if (b.destroyed || !b.awoken) return;
            if (active && b.enabled) Send(b, "OnDisable");
            Send(b, "OnDestroy");
            StopCoroutines(b, c => true);
            CancelInvoke(b, null);
        }
    }
}
