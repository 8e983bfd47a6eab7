// Unity engine stand-in: Object, GameObject, Component and MonoBehaviour with the lifecycle the game's code
// relies on (Awake when added, Update each frame, coroutines by method name, destroyed objects equal null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None, HideInHierarchy }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool Destroyed;
        internal bool Persistent;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => _id;

        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component component) component.gameObject.RemoveComponent(component);
            // Destruction takes effect at once and calls no OnDestroy; Unity defers destruction to
            // the end of the frame and calls OnDestroy.
            obj.Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.Persistent = true;
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => _id;
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        private readonly List<Component> _components = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            All.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            // The name is copied once; in Unity, a component's name is always its GameObject's
            // name.
            component.name = name;
            _components.Add(component);
            // Only Awake runs, even on an inactive object; Unity waits for activation and also
            // calls OnEnable and Start.
            if (component is MonoBehaviour behaviour) behaviour.Invoke("Awake");
            return component;
        }

        internal void RemoveComponent(Component component) => _components.Remove(component);

        public T GetComponent<T>() where T : class => _components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string value) => tag == value;

        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Only activeSelf is tested, so a child under an inactive parent is found; Unity's Find
        /// would skip it.
        /// </summary>
        public static GameObject Find(string name) => All.FirstOrDefault(go => go.activeSelf && go.name == name);

        /// <summary>Calls the method of that name on every component that has one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToList())
                behaviour.Invoke(methodName, value);
        }

        internal IEnumerable<MonoBehaviour> Behaviours => _components.OfType<MonoBehaviour>();

        internal void DestroyTree()
        {
            foreach (var child in transform.Children.ToList()) Destroy(child.gameObject);
            foreach (var component in _components) component.Destroyed = true;
            transform.SetParent(null);
            All.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal void Invoke(string methodName, object value = null)
        {
            for (var type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethods(Flags | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                if (method == null) continue;
                method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
                return;
            }
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, Flags);
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) Player.Coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private float _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        /// <summary>Runs the routine to its next yield; false once it has ended or its owner is gone.</summary>
        internal bool Step()
        {
            if (!_owner) return false;
            if (_resumeAt > Time.realtimeSinceStartup) return true;
            if (!_routine.MoveNext()) return false;
            // Any other yield, a yielded Coroutine included, resumes on the next frame; Unity
            // waits for a yielded Coroutine to end.
            _resumeAt = _routine.Current is WaitForSeconds wait ? Time.realtimeSinceStartup + wait.Seconds : 0f;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// No Awake or OnEnable is called, unlike Unity's CreateInstance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }
}
