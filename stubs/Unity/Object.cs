// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): a plain hierarchy in memory that the frame loop (PlayerLoop.cs) drives as Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)PlayerLoop.Clone(original, parent);
        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => PlayerLoop.DontDestroyOnLoad(target);
        public static Object FindObjectOfType(Type type) => PlayerLoop.LiveObjects().SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        internal static IEnumerable<T> FindObjectsOfType<T>() => PlayerLoop.LiveObjects().SelectMany(o => o.components).OfType<T>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal PlayerLoop.SceneData scene;
        internal bool self = true, pendingDestroy;
        internal readonly List<IDisposable> disposeOnDestroy = new List<IDisposable>();

        public GameObject(string name)
        {
            this.name = name;
            scene = PlayerLoop.building > 0 ? PlayerLoop.buildScene : PlayerLoop.activeScene;
            scene?.roots.Add(this);
            transform = new Transform { go = this };
            components.Add(transform);
        }

        public Transform transform { get; }
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            PlayerLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.go = this;
            components.Add(component);
            PlayerLoop.Refresh(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => !activeInHierarchy ? default : components.OfType<T>().Concat(transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).Where(c => c != null)).FirstOrDefault();

        /// <summary>
        /// Matches whole names only; unlike Unity, a name containing slashes is not read as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.LiveObjects().FirstOrDefault(o => o.name == name);

        public void SendMessage(string methodName, object value)
        {
            var received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                received |= PlayerLoop.Send(behaviour, methodName, value);
            }
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public new string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, enableSent, started;

        public bool enabled
        {
            get => m_Enabled;
            set { m_Enabled = value; PlayerLoop.Refresh(go); }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy && go.scene != null;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unlike Unity, which logs an error and starts nothing when the object is inactive, this
        /// still returns a Coroutine, which the first step drops without running.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(routine, this);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                if (_parent != null) _parent.children.Remove(this); else go.scene?.roots.Remove(go);
                _parent = value;
                if (value != null) value.children.Add(this); else go.scene?.roots.Add(go);
                PlayerLoop.SetScene(go, value != null ? value.go.scene : go.scene);
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
