// Stand-in for the Unity engine: the host's entry points (frame loop, scenes, assets, input) and the player loop itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the editor and the player do around the scripts: the build list of scenes, the frame loop,
    /// the life cycle, coroutines, invokes, messages, destroy and instantiate. Its public members are
    /// the stand-in's own entry points; see stubs/README.md.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static int deferAwake;
        static bool inFrame;
        static int frame;
        static float fixedAccumulator;
        static int pendingLoad = -1;
        static AsyncOperation pendingOperation;
        static int pendingFrames;

        /// <summary>Raised by Reset so each part of the stand-in clears its own static state.</summary>
        internal static event Action Resetting;

        /// <summary>Every line Debug wrote since the last Reset ("Log: ", "Warning: ", "Error: " prefixes).</summary>
        public static readonly List<string> logs = new List<string>();
        /// <summary>Lines drawn with Debug.DrawLine: start, end and colour.</summary>
        public static readonly List<(Vector3 start, Vector3 end, Color color)> debugLines = new List<(Vector3, Vector3, Color)>();
        /// <summary>Assets handed to Resources.UnloadAsset.</summary>
        public static readonly List<Object> unloadedAssets = new List<Object>();
        /// <summary>When true, Debug output is also written to the console.</summary>
        public static bool echo = true;

        // ---- host entry points ----

        /// <summary>Adds a scene to the build list; its builder creates the scene's objects in code.</summary>
        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        /// <summary>Makes an asset loadable with Resources.Load(path).</summary>
        public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

        /// <summary>A prefab: an object that is an asset, outside every scene, whose scripts never run.
        /// Objects parented under it become part of it.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>Runs code that builds objects the way a scene file is read: all fields are set
        /// before any Awake, then Awake and OnEnable run in creation order.</summary>
        public static void Build(Action build)
        {
            deferAwake++;
            try { build(); }
            finally { deferAwake--; }
            if (deferAwake == 0) AwakeAll(null);
        }

        public static void SetMouse(Vector3 position, bool held) { Input.mousePositionValue = position; Input.mouseHeld[0] = held; }
        public static void SetKey(KeyCode key, bool held) { if (held) Input.keys.Add(key); else Input.keys.Remove(key); }

        /// <summary>The application goes to the background (true) or comes back (false).</summary>
        public static void SetApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours(false)) Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>What the editor's scene view does: OnDrawGizmos (and OnDrawGizmosSelected when selected).</summary>
        public static void DrawGizmos(bool selected)
        {
            foreach (MonoBehaviour mb in Behaviours(false))
            {
                Gizmos.color = Color.white;
                Gizmos.matrix = Matrix4x4.identity;
                Call(mb, "OnDrawGizmos");
                if (selected) Call(mb, "OnDrawGizmosSelected");
            }
        }

        /// <summary>Plays frames of the given length until that much real time has passed.</summary>
        public static void Run(float seconds, float frameSeconds = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += frameSeconds) Step(frameSeconds);
        }

        /// <summary>Plays one frame of the given real seconds.</summary>
        public static void Step(float seconds = 1f / 60f)
        {
            inFrame = true;
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.realtimeSinceStartup += seconds;
            float dt = Math.Min(seconds, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += dt;
            RunStarts();
            fixedAccumulator += dt;
            int steps = 0;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-7f && steps++ < 10000)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Dispatch("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                RunStarts();
            }
            Time.deltaTime = dt;
            RunStarts();
            Dispatch("Update");
            RunInvokes();
            RunCoroutines(false);
            Dispatch("LateUpdate");
            RunCoroutines(true);
            RunDestroyQueue();
            if (pendingOperation != null && --pendingFrames <= 0)
            {
                AsyncOperation op = pendingOperation;
                pendingOperation = null;
                pendingLoad = -1;
                LoadNow(op.sceneIndex, false);
                op.isDone = true;
            }
            else if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                LoadNow(index, false);
            }
            Input.EndFrame();
            inFrame = false;
        }

        /// <summary>Destroys every object and clears all state of the stand-in (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            assets.Clear();
            pendingLoad = -1;
            pendingOperation = null;
            deferAwake = 0;
            fixedAccumulator = 0f;
            Time.ResetState();
            Input.ResetState();
            Application.ResetState();
            PlayerPrefs.DeleteAll();
            Resetting?.Invoke();
            logs.Clear();
            debugLines.Clear();
            unloadedAssets.Clear();
        }

        // ---- scenes ----

        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " is not in the build list"); return; }
            if (inFrame) pendingLoad = index;
            else LoadNow(index, false);
        }

        internal static AsyncOperation RequestLoadAsync(int index)
        {
            var op = new AsyncOperation { sceneIndex = index };
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " is not in the build list"); return op; }
            pendingOperation = op;
            // In this stub an async load always completes at the end of the second Step after the
            // request, whatever the scene holds, and it then replaces the scene the same way a
            // plain load does; in Unity the time depends on what the scene loads.
            pendingFrames = 2;
            return op;
        }

        internal static void LoadNow(int index, bool additive)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " is not in the build list"); return; }
            if (!additive)
            {
                foreach (GameObject go in LiveObjects())
                    if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                Application.loadedLevel = index;
                Application.loadedLevelName = scenes[index].Key;
            }
            Build(scenes[index].Value);
        }

        // ---- objects and the life cycle ----

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static bool IsAsset(GameObject go) { return go.transform.root.gameObject.isAsset; }

        internal static List<GameObject> LiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in objects)
                if (!go.destroyed && !IsAsset(go)) list.Add(go);
            return list;
        }

        /// <summary>Scripts on active objects, enabled ones only unless told otherwise.</summary>
        static List<MonoBehaviour> Behaviours(bool enabledOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && mb.awoken && (!enabledOnly || mb.enabledValue)) list.Add(mb);
            }
            return list;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                return ReplaceTransform(go);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = go;
            if (c is MonoBehaviour && type.Assembly != engineAssembly) SetDefaults(c, 0);
            go.components.Add(c);
            if (c is MonoBehaviour mb && deferAwake == 0 && !IsAsset(go) && go.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.enabledValue && go.activeInHierarchy) Call(mb, "OnEnable");
            }
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform
            {
                gameObjectRef = go, localPositionValue = old.localPositionValue, localRotationValue = old.localRotationValue,
                localScaleValue = old.localScaleValue, parentValue = old.parentValue, children = old.children
            };
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
            foreach (Transform child in rt.children) child.parentValue = rt;
            go.components[0] = rt;
            return rt;
        }

        /// <summary>What the editor gives a new script: empty arrays, lists and strings, new serializable classes.</summary>
        static void SetDefaults(object target, int depth)
        {
            if (depth > 6) return;
            for (Type t = target.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        if (ft.Assembly != engineAssembly) SetDefaults(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t != typeof(string) && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Awake then OnEnable for every script not yet awake on an active object (below root, or everywhere).</summary>
        static void AwakeAll(GameObject root)
        {
            List<GameObject> list = root == null ? LiveObjects() : Subtree(root);
            foreach (GameObject go in list)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.activeInHierarchy)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                        if (mb.enabledValue && go.activeInHierarchy) Call(mb, "OnEnable");
                    }
        }

        static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            return list;
        }

        internal static List<Behaviour> ActiveBehaviours(GameObject go)
        {
            var list = new List<Behaviour>();
            if (IsAsset(go)) return list;
            foreach (GameObject g in Subtree(go))
                if (g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is Behaviour b) list.Add(b);
            return list;
        }

        internal static void ActivationChanged(GameObject go, List<Behaviour> before)
        {
            if (deferAwake > 0 || IsAsset(go)) return;
            List<Behaviour> after = ActiveBehaviours(go);
            var wasActive = new HashSet<Behaviour>(before);
            var isActive = new HashSet<Behaviour>(after);
            foreach (Behaviour b in before)
                if (!isActive.Contains(b) && b is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabledValue) Call(mb, "OnDisable");
                    StopCoroutines(mb, c => true);
                }
            foreach (Behaviour b in after)
                if (!wasActive.Contains(b) && b is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                    if (mb.enabledValue && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
                }
        }

        internal static void SendLifecycle(MonoBehaviour mb, string message)
        {
            if (!mb.awoken || deferAwake > 0) return;
            Call(mb, message);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
                if (entry.Value <= Time.time + 1e-6f)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Transform t) obj = t.gameObject;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        EndComponent(c);
                foreach (GameObject g in tree) g.destroyed = true;
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c)
            {
                EndComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken && !IsAsset(c.gameObject))
            {
                if (mb.enabledValue && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m, x => true);
                invokes.RemoveAll(i => i.owner == (object)m);
            }
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            deferAwake++;
            try
            {
                root = CloneTree(source, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(pair.Key is Transform && !(pair.Key is RectTransform)))
                        CopyComponent(from, (Component)pair.Value, map);
                root.name = source.name + "(Clone)";
                root.transform.localPositionValue = position ?? source.transform.position;
                root.transform.localRotationValue = rotation ?? source.transform.rotation;
            }
            finally { deferAwake--; }
            if (deferAwake == 0) AwakeAll(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.activeSelfValue = source.activeSelfValue;
            if (source.transform is RectTransform) ReplaceTransform(go);
            Transform t = go.transform, st = source.transform;
            t.localPositionValue = st.localPositionValue;
            t.localRotationValue = st.localRotationValue;
            t.localScaleValue = st.localScaleValue;
            if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectRef = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children) CloneTree(child.gameObject, t, map);
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            Type stop = from is MonoBehaviour ? typeof(MonoBehaviour) : from is Behaviour ? typeof(Behaviour) : typeof(Component);
            if (from is RectTransform) stop = typeof(Transform);
            CopyFields(from, to, from.GetType(), stop, map, 0);
        }

        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != stop; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    bool engine = t.Assembly == engineAssembly;
                    if (!engine && !IsSerialized(f)) continue;
                    object value = f.GetValue(from);
                    if (!engine && value != null && !typeof(Object).IsAssignableFrom(value.GetType()) && value.GetType().IsClass
                        && !(value is string) && !(value is IList) && !IsSerializableClass(value.GetType())) continue;
                    f.SetValue(to, CopyValue(value, map, depth));
                }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate || depth > 10) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (value is IDictionary dict && type.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (type.Assembly == engineAssembly || IsSerializableClass(type))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, typeof(object), map, depth + 1);
                return copy;
            }
            return value;
        }

        // ---- methods by name ----

        internal static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return methodCache[key] = list.ToArray();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo[] all = Methods(type, name);
            return all.FirstOrDefault(m => m.GetParameters().Length == 0) ?? all.FirstOrDefault();
        }

        /// <summary>Calls a method by name taking no argument or the one given; false when there is none.</summary>
        internal static bool Call(MonoBehaviour target, string name, object arg = null)
        {
            MethodInfo[] all = Methods(target.GetType(), name);
            if (all.Length == 0) return false;
            MethodInfo m = null;
            if (arg != null) m = all.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
            m ??= all.FirstOrDefault(x => x.GetParameters().Length == 0) ?? all[0];
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                object result = m.Invoke(target, args);
                // In this stub, any message method that returns an IEnumerator is started as a
                // coroutine, Update and Awake included. Unity does this only for messages that may
                // be coroutines, such as Start, and gives an error for Update.
                if (result is IEnumerator routine && !target.destroyed) StartCoroutine(target, routine, name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal static bool SendMessage(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Call(mb, name, arg)) received = true;
            return received;
        }

        static void Dispatch(string message)
        {
            foreach (MonoBehaviour mb in Behaviours(true))
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> pending = Behaviours(true).Where(mb => !mb.started).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        // ---- invokes ----

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due, rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == (object)owner && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry) || entry.due > Time.time + 1e-6f) continue;
                if (entry.owner.destroyed) { invokes.Remove(entry); continue; }
                if (!entry.owner.gameObject.activeInHierarchy) continue;
                if (entry.rate > 0f) entry.due += entry.rate;
                else invokes.Remove(entry);
                MethodInfo m = FindMethod(entry.owner.GetType(), entry.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + entry.method + " couldn't be called."); continue; }
                try { m.Invoke(entry.owner, m.GetParameters().Length == 0 ? null : new object[] { null }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { Finish(c); return; }
            object y = c.routine.Current;
            c.wait = y;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (y is IEnumerator nested && !(y is Coroutine)) c.wait = StartCoroutine(c.owner, nested, null) ?? (object)null;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine parent in coroutines.ToArray())
                if (parent.wait == (object)c && !parent.done) Advance(parent);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                object w = c.wait;
                bool ready;
                if (endOfFrame) ready = w is WaitForEndOfFrame;
                else if (w is WaitForEndOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = c.frame < frame && Time.time >= c.resumeAt - 1e-6f;
                else if (w is Coroutine child) ready = child.done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else if (w is WWW www) ready = www.isDone;
                else ready = c.frame < frame;
                if (ready) Advance(c);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex = -1;
        public bool isDone { get; internal set; }
        /// <summary>
        /// In this stub progress is only 0 before the load and 1 once it is done. Unity reports
        /// values in between while a scene loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
