// Stand-in for the Unity player's frame loop: 30 frames a second of game time, run on demand.
// Each frame: Start, Update, timers and next-frame work, coroutines, then the destroys that are due.
// Like Unity, an exception thrown by a message, coroutine, listener or callback is logged, and the
// loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public sealed class SceneData
        {
            public string name;
            internal readonly List<GameObject> roots = new List<GameObject>();
        }

        internal sealed class Timer
        {
            public double due, period;
            public bool everyFrame, cancelled;
            public Action action;
        }

        internal const float DeltaTime = 1f / 30f;
        internal static int frameCount;
        internal static double time;
        internal static int building;
        internal static SceneData buildScene, activeScene;
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly SceneData dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad" };
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(double due, Object target)> destroys = new List<(double, Object)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs the frames that fit in the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / DeltaTime); i++) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            time = frameCount * (double)DeltaTime;
            Input.down = Input.pending;
            Input.pending = false;
            var behaviours = LiveObjects().SelectMany(o => o.components).OfType<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started && Runs(b)).ToList())
            {
                b.started = true;
                if (Call(b, "Start", null, out var result) && result is IEnumerator routine) StartCoroutine(routine, (MonoBehaviour)b);
            }
            foreach (var b in behaviours.Where(b => b.started && Runs(b)).ToList()) Send(b, "Update", null);
            foreach (var timer in timers.ToList())
            {
                if (timer.cancelled || time + 1e-6 < timer.due) continue;
                if (timer.period > 0) timer.due += timer.period; else timers.Remove(timer);
                Guard(timer.action);
            }
            timers.RemoveAll(t => t.cancelled);
            foreach (var coroutine in coroutines.Where(c => c.stepped != frameCount).ToList()) Step(coroutine);
            FlushDestroys();
            Input.down = false;
        }

        static bool Runs(Behaviour b) => b.isActiveAndEnabled && !b.gameObject.pendingDestroy && !b.destroyed;

        /// <summary>Destroys every object and forgets all scheduled work: a new run of the player.</summary>
        public static void Reset()
        {
            foreach (var scene in scenes.ToList()) Unload(scene);
            foreach (var root in dontDestroyOnLoad.roots.ToList()) DestroyNow(root);
            timers.Clear();
            coroutines.Clear();
            destroys.Clear();
            activeScene = null;
            SceneManagement.SceneManager.Reset();
            Utage.AdvCommandParser.OnCreateCustomCommandFromID = null;
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>The active objects of the loaded scenes, depth first.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            IEnumerable<GameObject> Walk(GameObject o) =>
                !o.self ? Enumerable.Empty<GameObject>() : new[] { o }.Concat(o.transform.children.ToList().SelectMany(c => Walk(c.gameObject)));
            return new[] { dontDestroyOnLoad }.Concat(scenes).ToList().SelectMany(s => s.roots.ToList()).SelectMany(Walk).Where(o => !o.destroyed);
        }

        internal static Timer Schedule(double delay, double period, Action action)
        {
            var timer = new Timer { due = time + delay, period = period, action = action };
            timers.Add(timer);
            return timer;
        }

        internal static Timer NextFrame(Action action, bool everyFrame = false) =>
            Schedule(DeltaTime, everyFrame ? DeltaTime : 0, action);

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- messages ----

        internal static bool Send(Component target, string name, object arg) => Call(target, name, arg, out _);

        static bool Call(Component target, string name, object arg, out object result)
        {
            result = null;
            var method = Method(target.GetType(), name);
            if (method == null) return false;
            try
            {
                result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            return methods[(type, name)] = found;
        }

        /// <summary>Awake and OnEnable for what has become active, OnDisable for what has not.</summary>
        internal static void Refresh(GameObject root)
        {
            if (building > 0 || root.scene == null || root.destroyed) return;
            foreach (var o in Tree(root).ToList())
            {
                foreach (var b in o.components.OfType<Behaviour>().ToList())
                {
                    if (o.destroyed) break;
                    if (o.activeInHierarchy)
                    {
                        if (!b.awoken) { b.awoken = true; Send(b, "Awake", null); }
                        if (b.enabled && !b.enableSent && o.activeInHierarchy) { b.enableSent = true; Send(b, "OnEnable", null); }
                    }
                    if (b.enableSent && !(b.enabled && o.activeInHierarchy)) { b.enableSent = false; Send(b, "OnDisable", null); }
                }
            }
        }

        /// <summary>The object and all below it, depth first.</summary>
        internal static IEnumerable<GameObject> Tree(GameObject o) =>
            new[] { o }.Concat(o.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static void SetScene(GameObject o, SceneData scene)
        {
            o.scene = scene;
            foreach (var c in o.transform.children) SetScene(c.gameObject, scene);
        }

        /// <summary>Builds objects with Awake held back until everything is set, as Unity deserializes.</summary>
        public static void Build(SceneData scene, Action build)
        {
            var (oldScene, oldBuilding) = (buildScene, building);
            buildScene = scene;
            building++;
            try { build(); }
            finally { building = oldBuilding; buildScene = oldScene; }
            if (scene != null) foreach (var root in scene.roots.ToList()) Refresh(root);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(null, () =>
            {
                copy = CloneObjects(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform))) CopyFields(pair.Key, pair.Value, map);
            });
            copy.transform.localScale = source.transform.localScale;
            if (parent != null) copy.transform.parent = parent;
            else { activeScene?.roots.Add(copy); SetScene(copy, activeScene); }
            Refresh(copy);
            return map[original];
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { self = source.self };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var component = (Component)Activator.CreateInstance(c.GetType());
                component.go = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (var child in source.transform.children) CloneObjects(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serialized(f.FieldType))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        /// <summary>
        /// Fields of any other type, such as a [Serializable] class or struct that Unity would copy
        /// on Instantiate, are not copied and keep whatever the new component's constructor gives
        /// them.
        /// </summary>
        static bool Serialized(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Color) || t == typeof(Vector3) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]));

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList list when !(value is string):
                    var copyList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copyList.Add(Remap(item, map));
                    return copyList;
                default: return value;
            }
        }

        // ---- Destroy ----

        internal static void Destroy(Object target, float delay)
        {
            if (target is GameObject o && delay <= 0) o.pendingDestroy = true;
            destroys.Add((time + delay, target));
        }

        static void FlushDestroys()
        {
            foreach (var entry in destroys.Where(d => d.due <= time + 1e-6).ToList())
            {
                destroys.Remove(entry);
                // A destroyed component takes its whole GameObject with it here, unlike Unity,
                // which removes only that component.
                DestroyNow(entry.target as GameObject ?? (entry.target as Component)?.gameObject);
            }
        }

        internal static void DestroyNow(GameObject root)
        {
            if (root == null) return;
            var all = Tree(root).ToList();
            foreach (var b in all.SelectMany(o => o.components).OfType<Behaviour>().ToList())
            {
                if (b.enableSent) { b.enableSent = false; Send(b, "OnDisable", null); }
                if (b.awoken) Send(b, "OnDestroy", null);
            }
            if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
            root.scene?.roots.Remove(root);
            foreach (var o in all)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                foreach (var d in o.disposeOnDestroy.ToList()) Guard(d.Dispose);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var o = target as GameObject ?? ((Component)target).gameObject;
            o.scene?.roots.Remove(o);
            dontDestroyOnLoad.roots.Add(o);
            SetScene(o, dontDestroyOnLoad);
        }

        internal static void Unload(SceneData scene)
        {
            scenes.Remove(scene);
            foreach (var root in scene.roots.ToList()) DestroyNow(root);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(IEnumerator routine, MonoBehaviour owner)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine co)
        {
            co.stepped = frameCount;
            // Unity stops coroutines as soon as their object is deactivated; here this is checked
            // only when the coroutine is next stepped, so an object turned off and on again before
            // then keeps them.
            if (co.owner is object && (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy))
            {
                coroutines.Remove(co);
                return;
            }
            while (Ready(co))
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); coroutines.Remove(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    co.wait = null;
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    coroutines.Remove(co);
                    return;
                }
                co.wait = top.Current;
                co.until = time + ((top.Current as WaitForSeconds)?.seconds ?? 0);
                if (top.Current is IEnumerator nested && !(top.Current is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    co.wait = null;
                    continue;
                }
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case null: return true;
                case WaitForSeconds _: return time + 1e-6 >= co.until;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                default: return true;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal bool done;
        internal int stepped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
}
