// Stand-in for the Unity player loop: lifecycle messages, coroutines, the frame order, Destroy, scene loading,
// Instantiate's serialization and the host-facing API (Host) through which a host program plays Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // What a host program calls: assets, scenes, frames, input, the PlayerPrefs file, the objects on screen.
    public static class Host
    {
        public static bool QuitRequested { get; internal set; }

        public static void RegisterAsset(string path, Object asset)
        {
            if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
            Engine.assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        // assets (prefabs) are built while Application.isPlaying is false
        public static void BuildAssets(Action build)
        {
            Application.isPlaying = false;
            try { build(); }
            finally { Application.isPlaying = true; }
        }

        public static void Play(string scene)
        {
            Application.isPlaying = true;
            Engine.LoadScene(scene);
        }

        public static void Frame(float seconds) { Engine.Frame(seconds); }

        public static void Key(KeyCode key, bool down) { Input.Set(key, down); }
        public static void Mouse(float dx, float dy) { Input.axisX = dx; Input.axisY = dy; }
        public static void Scroll(float delta) { Input.scroll = delta; }

        public static string PrefsFile { get { return PlayerPrefs.file; } set { PlayerPrefs.Load(value); } }

        // every live object of the running scenes, in creation order
        public static IEnumerable<GameObject> Objects { get { return Engine.objects.Where(o => !o.destroyed).ToList(); } }

        public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        // ends the game: destroys every object, forgets assets, scenes, time and input, and restarts Random and the
        // instance ids, so that each game runs the same way
        public static void Reset()
        {
            foreach (var go in Engine.objects.ToList()) if (go.transform.parent == null) Engine.DestroyNow(go);
            Engine.objects.Clear();
            Engine.assets.Clear();
            Engine.scenes.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.pendingStarts.Clear();
            Engine.pendingLoad = null;
            Engine.fixedAccumulator = 0f;
            Physics.Reset();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            Object.lastId = 0;
            Application.loadedLevelName = string.Empty;
            Application.isPlaying = false;
            QuitRequested = false;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static AsyncOperation pendingLoad;
        static int hold;
        internal static float fixedAccumulator;

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        // ---- lifecycle ----
        static bool Live(Behaviour mb)
        {
            var go = mb.gameObject;
            return Application.isPlaying && hold == 0 && !go.isAsset && !mb.destroyed && !go.destroyed && go.activeInHierarchy;
        }

        internal static void Refresh(Component c)
        {
            var source = c as AudioSource;
            if (source != null && !source.awoken && Live(source) && source.enabled)
            {
                source.awoken = true;
                if (source.playOnAwake && source.clip != null) source.Play();
            }
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (Live(mb) && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (Live(mb) && mb.enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                if (!mb.started) pendingStarts.Add(mb);
                Send(mb, "OnEnable");
            }
            else if ((!Live(mb) || !mb.enabled) && mb.onEnabled)
            {
                mb.onEnabled = false;
                Send(mb, "OnDisable");
            }
            if (mb.awoken && !mb.gameObject.activeInHierarchy) StopCoroutines(mb, null);
        }

        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || hold > 0) return;
            foreach (var c in go.components.ToArray()) Refresh(c);
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        static MethodInfo Method(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!byName.TryGetValue(name, out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                byName[name] = m;
            }
            return m;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Method(mb.GetType(), name) != null; }

        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                var routine = result as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // sends a message to every live script of a game object
        internal static void SendTo(GameObject go, string name, object arg)
        {
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.destroyed) Send(mb, name, arg);
            }
        }

        static void Broadcast(string name)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.onEnabled && mb.started && !mb.destroyed) Send(mb, name);
                }
            }
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var list = pendingStarts;
                pendingStarts = new List<MonoBehaviour>();
                foreach (var mb in list)
                {
                    if (mb.started || !mb.onEnabled || mb.destroyed) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        // ---- frame ----
        internal static void Frame(float seconds)
        {
            float delta = Math.Min(seconds * Time.timeScale, Time.maximumDeltaTime);
            Time.time += delta;
            Time.frameCount++;
            RunStarts();
            fixedAccumulator += delta;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Resume(Phase.Fixed);
                Time.inFixedStep = false;
            }
            Time.frameDeltaTime = delta;
            RunStarts();
            Broadcast("Update");
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b != null && b.enabled && !(b is MonoBehaviour)) b.Tick(delta);
                }
            }
            Resume(Phase.Update);
            Broadcast("LateUpdate");
            Resume(Phase.EndOfFrame);
            ProcessDestroys();
            if (pendingLoad != null && pendingLoad.progress >= 0.9f && pendingLoad.allowSceneActivation)
            {
                var load = pendingLoad;
                pendingLoad = null;
                LoadScene(load.scene);
                load.Finish();
            }
            else if (pendingLoad != null)
            {
                // Here progress rises by 0.3 each frame up to 0.9, so a load starting from 0 with
                // activation allowed goes 0.3, 0.6, 0.9 and loads on the fourth frame; in Unity,
                // progress follows the actual loading work.
                pendingLoad.progress = Math.Min(0.9f, pendingLoad.progress + 0.3f);
            }
            Input.EndFrame();
        }

        // ---- destroy ----
        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                // Destroying a Transform is silently ignored here, whereas Unity also refuses it
                // but logs an error.
                if (c is Transform) return;
                c.destroyPending = true;
                Unload(c);
                c.gameObject.components.Remove(c);
                return;
            }
            var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var g in tree) g.destroyPending = true;
            foreach (var g in tree)
            {
                foreach (var c in g.components.ToArray()) Unload(c);
                g.destroyed = true;
                objects.Remove(g);
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        static void Unload(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken) Send(mb, "OnDestroy");
                StopCoroutines(mb, null);
            }
            c.destroyed = true;
        }

        // ---- scenes ----
        internal static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            Application.loadedLevelName = name;
            int first = objects.Count;
            hold++;
            try { build(); }
            finally { hold--; }
            foreach (var go in objects.Skip(first).ToArray())
            {
                foreach (var c in go.components.ToArray()) Refresh(c);
            }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceGo == null) return original.CloneAsset();
            var map = new Dictionary<object, object>(new Identity());
            var pairs = new List<KeyValuePair<Component, Component>>();
            hold++;
            GameObject clone;
            try
            {
                clone = CloneTree(sourceGo, null, map, pairs);
                Func<object, object> remap = o => o != null && map.ContainsKey(o) ? map[o] : o;
                foreach (var p in pairs) p.Value.CopyFrom(p.Key, remap);
                clone.name = sourceGo.name + "(Clone)";
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally { hold--; }
            Refresh(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        // the value a serialized field of this type takes in a copy; false where Unity does not serialize the type
        internal static bool Serialized(object value, Type type, Func<object, object> remap, out object result)
        {
            result = value;
            if (!Serializable(type)) return false;
            if (value == null && (type.IsArray || type.IsGenericType)) value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
            if (value == null) return true;
            if (typeof(Object).IsAssignableFrom(type)) result = remap(value);
            else if (type.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(Element(source.GetValue(i), remap), i);
                result = array;
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Element(item, remap));
                result = list;
            }
            return true;
        }

        // Unity's serializer never leaves a serialized list or array null: an asset's component gets empty ones
        internal static void FillCollections(Component c)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (serialized && !f.IsNotSerialized && f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType) && Serialized(null, f.FieldType, o => o, out value)) f.SetValue(c, value);
                }
            }
        }

        static object Element(object item, Func<object, object> remap) { return item is Object ? remap(item) : item; }

        static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsValueType) return type.Namespace == "UnityEngine";
            if (type.IsArray) return Simple(type.GetElementType());
            // Classes other than Object types, arrays and Lists count as unserialized here even
            // when marked Serializable, while Unity serializes the fields of such classes and
            // copies them in Instantiate.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Simple(type.GetGenericArguments()[0]);
        }

        static bool Simple(Type type) { return !type.IsArray && !type.IsGenericType && Serializable(type); }

        class Identity : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        // ---- coroutines ----
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
            {
                if (co.owner == (object)owner && (routine == null || co.routine == routine)) co.stopped = true;
            }
        }

        static void Step(Coroutine co)
        {
            if (co.stopped) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.stopped = true;
                return;
            }
            co.wait = co.routine.Current;
            co.frame = Time.frameCount;
            var seconds = co.wait as WaitForSeconds;
            if (seconds != null) co.resumeAt = Time.time + seconds.seconds;
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            var w = co.wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).stopped;
            return co.frame < Time.frameCount;
        }

        static void Resume(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner.destroyed) co.stopped = true;
                if (!co.stopped && Ready(co, phase)) Step(co);
            }
            coroutines.RemoveAll(co => co.stopped);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal bool stopped;
        internal int frame;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
