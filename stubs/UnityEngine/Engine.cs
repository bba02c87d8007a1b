// Stands in for the Unity engine: the player loop that the host drives (scenes, frames, lifecycle messages,
// coroutines, pending destroys) and the registries the host fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>By scene name; Application.LoadLevel(Async) runs them.</summary>
        public static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        /// <summary>By Resources path; Resources.Load(path, typeof(GameObject)) runs them once.</summary>
        public static Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Debug.Log sink.</summary>
        public static Action<string> log = Console.WriteLine;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;

        internal static int assetMode;      // > 0 while a prefab builder runs: new objects are templates
        static bool loading;                // while a scene builder runs: no messages yet

        static readonly List<GameObject> objects = new List<GameObject>();       // scene objects, creation order
        static readonly List<Component> components = new List<Component>();     // their components, creation order
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<ValueTuple<Type, string, int>, MethodInfo> methodCache = new Dictionary<ValueTuple<Type, string, int>, MethodInfo>();

        // ---------------------------------------------------------------- host API

        /// <summary>What Application.LoadLevel does: destroys every root not kept by DontDestroyOnLoad
        /// (at once), then runs the scene's builder; its objects wake once all are made, in creation order.</summary>
        public static void LoadScene(string name)
        {
            Action builder;
            if (name == null || sceneBuilders == null || !sceneBuilders.TryGetValue(name, out builder))
                throw new ArgumentException("Application.LoadLevel: no scene named '" + name + "' is registered");
            foreach (GameObject root in Roots())
            {
                if (root.dontDestroyOnLoad) continue;
                foreach (GameObject kept in KeptDescendants(root)) kept.transform.parent = null;
                DestroyNow(root);
            }
            Application.loadedLevelName = name;
            loading = true;
            try { builder(); }
            finally { loading = false; }
            foreach (Component c in components.ToArray()) SyncComponent(c);
        }

        /// <summary>One frame of 1/60 s: Start where due, Update, resumed coroutines, audio and
        /// animation time, LateUpdate, then pending destroys.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.timeD += Time.deltaTime;
            Input.BeginFrame();

            Component[] all = components.ToArray();
            foreach (Component c in all)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.live && !mb.started) { mb.started = true; CallMessage(mb, "Start", null, false); }
            }
            foreach (Component c in all)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.live && mb.started) CallMessage(mb, "Update", null, false);
            }
            RunCoroutines();
            foreach (Component c in all)
            {
                if (c.destroyed || !c.go.activeInHierarchy) continue;
                AudioSource au = c as AudioSource;
                if (au != null && au.enabled) au.Advance(Time.frameLength);
                Animation an = c as Animation;
                if (an != null && an.enabled) an.Advance(Time.deltaTime);
            }
            foreach (Component c in all)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.live && mb.started) CallMessage(mb, "LateUpdate", null, false);
            }
            ProcessDestroys();
        }

        /// <summary>Frames for that much game time (at 60 frames a second).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.frameLength - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Live root objects of the scene, in creation order.</summary>
        public static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in objects)
                if (!go.destroyed && go.transform.parent == null) roots.Add(go);
            return roots;
        }

        /// <summary>Calls the method on every script of every active object that has it, with arg
        /// when it takes one parameter (e.g. OnApplicationPause(bool) or OnApplicationPause()).</summary>
        public static void Broadcast(string method, object arg)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && c is MonoBehaviour) CallMessage(c, method, arg, true);
            }
        }

        /// <summary>Destroys everything at once (no messages), time and frame back to 0, input cleared,
        /// coroutines gone, asset caches dropped, PlayerPrefs reloaded from disk, Random reseeded (0).
        /// The registries (sceneBuilders, prefabBuilders, resourcesPath, log) are kept.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Time.frameCount = 0;
            Time.timeD = 0;
            Input.Clear();
            PlayerPrefs.Reload();
            Resources.ClearCaches();
            Random.seed = 0;
            Application.loadedLevelName = null;
            quitRequested = false;
            assetMode = 0;
        }

        /// <summary>Runs a builder whose objects are prefab templates: they get no messages, are not in the
        /// scene (Find, Roots, scene loads do not see them) and serve only to be Instantiated.</summary>
        public static GameObject BuildPrefab(Func<GameObject> builder)
        {
            assetMode++;
            try { return builder(); }
            finally { assetMode--; }
        }

        // ---------------------------------------------------------------- objects and lifecycle

        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }

        internal static List<GameObject> SceneObjects() { return objects; }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.isAsset) return;
            components.Add(c);
            SyncComponent(c);
        }

        /// <summary>Brings a script's messages in line with its state: Awake once its object is active,
        /// OnEnable / OnDisable as (active and enabled) changes; an inactive object's coroutines stop.</summary>
        internal static void SyncComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (loading || mb == null || mb.destroyed || mb.go == null || mb.go.isAsset || mb.go.destroyed) return;
            GameObject go = mb.go;
            if (go.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                CallMessage(mb, "Awake", null, false);
            }
            bool shouldLive = !mb.destroyed && !go.destroyed && go.activeInHierarchy && mb.enabled;
            if (shouldLive && !mb.live) { mb.live = true; CallMessage(mb, "OnEnable", null, false); }
            else if (!shouldLive && mb.live) { mb.live = false; CallMessage(mb, "OnDisable", null, false); }
            if (!go.activeInHierarchy) KillCoroutines(mb);
        }

        internal static void SyncHierarchy(GameObject go)
        {
            if (go.isAsset) return;
            foreach (Component c in go.components.ToArray()) SyncComponent(c);
            foreach (Transform child in go.transform.ChildList()) SyncHierarchy(child.gameObject);
        }

        static IEnumerable<GameObject> KeptDescendants(GameObject root)
        {
            List<GameObject> kept = new List<GameObject>();
            foreach (Transform child in root.transform.ChildList())
            {
                if (child.gameObject.dontDestroyOnLoad) kept.Add(child.gameObject);
                else kept.AddRange(KeptDescendants(child.gameObject));
            }
            return kept;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? Time.timeD + delay : double.MinValue));
        }

        static void ProcessDestroys()
        {
            if (pendingDestroys.Count == 0) return;
            List<KeyValuePair<Object, double>> due = pendingDestroys.FindAll(p => p.Value <= Time.timeD + 1e-6);
            pendingDestroys.RemoveAll(p => p.Value <= Time.timeD + 1e-6);
            foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            if (obj is Transform) { Debug.LogError("Destroying the Transform of " + obj.name + " is not allowed; destroy its GameObject"); return; }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.live) { mb.live = false; CallMessage(mb, "OnDisable", null, false); }
                    KillCoroutines(mb);
                    if (mb.awoken) CallMessage(mb, "OnDestroy", null, false);
                }
                c.destroyed = true;
                if (c.go != null) c.go.components.Remove(c);
                components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.live && !mb.destroyed) { mb.live = false; CallMessage(mb, "OnDisable", null, false); }
                }
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    KillCoroutines(mb);
                    if (mb.awoken) CallMessage(mb, "OnDestroy", null, false);
                }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            go.transform.DetachFromParent();
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.ChildList()) CollectTree(child.gameObject, into);
        }

        // ---------------------------------------------------------------- messages by name

        /// <summary>The method named so, declared on the most derived type that declares one (private
        /// and inherited included), preferring the given parameter count (0 or 1).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int preferredParams)
        {
            ValueTuple<Type, string, int> key = ValueTuple.Create(type, name, preferredParams);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo other = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == preferredParams) { found = m; break; }
                    if (n <= 1 && other == null) other = m;
                }
                if (found == null) found = other;
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls target's method of that name if it has one (passing arg to a one-parameter
        /// method); a returned IEnumerator runs as a coroutine. Exceptions are logged, as Unity does.</summary>
        internal static bool CallMessage(object target, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, withArg ? 1 : 0);
            if (m == null) return false;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                object a = arg;
                if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
                else if (a != null && !pt.IsInstanceOfType(a))
                {
                    try { a = Convert.ChangeType(a, pt); }
                    catch (Exception) { Debug.LogError(name + " on " + target.GetType().Name + " cannot take a " + a.GetType().Name); return true; }
                }
                args = new object[] { a };
            }
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                IEnumerator routine = r as IEnumerator;
                if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, null);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // ---------------------------------------------------------------- coroutines

        static bool Alive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.go != null && !mb.go.destroyed && !mb.go.isAsset && mb.go.activeInHierarchy;
        }

        /// <summary>Its first step runs at once.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (routine == null) { co.done = true; return co; }
            if (!Alive(owner))
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waitOn = null;
            co.resumeTime = 0;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.done) return;                          // stopped during its own step
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            co.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds) co.resumeTime = Time.timeD + ((WaitForSeconds)y).seconds;
            else if (y is AsyncOperation || y is WWW) co.waitOn = y;
            else if (y is IEnumerator) WaitFor(co, StartCoroutine(co.owner, (IEnumerator)y, null));
            else if (y is Coroutine) WaitFor(co, (Coroutine)y);
        }

        static void WaitFor(Coroutine co, Coroutine inner)
        {
            if (inner.done) return;                       // resumes next frame
            co.waitOn = inner;
            if (inner.waiters == null) inner.waiters = new List<Coroutine>();
            inner.waiters.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            if (co.waiters == null) return;
            foreach (Coroutine w in co.waiters)
            {
                if (w.done || w.waitOn != co) continue;
                if (Alive(w.owner)) Step(w);
                else Kill(w);
            }
        }

        static void Kill(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Alive(co.owner)) { Kill(co); continue; }
                if (co.waitOn is Coroutine) continue;     // resumed when that one finishes
                if (Time.frameCount < co.resumeFrame || Time.timeD + 1e-6 < co.resumeTime) continue;
                AsyncOperation op = co.waitOn as AsyncOperation;
                if (op != null && !op.isDone) continue;
                WWW www = co.waitOn as WWW;
                if (www != null && !www.isDone) continue;
                Step(co);
            }
        }

        static void KillCoroutines(MonoBehaviour mb) { StopCoroutines(mb, null); }

        /// <summary>Stops the owner's coroutines (only those started by that method name, when given).</summary>
        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == owner && (methodName == null || co.methodName == methodName)) Kill(co);
        }
    }
}
