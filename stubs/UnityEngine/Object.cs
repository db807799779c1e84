// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour): plain C# objects held by Engine, with the lifecycle calls made through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Destruction takes effect at once here, so the object compares equal to null straight
        /// after the call, while Unity delays destruction until after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return Prefabs.Instantiate(original, null, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Prefabs.Instantiate(original, parent, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Prefabs.Instantiate(original, null, position, rotation);
        }

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform _transform;
        bool _active = true;
        internal Prefab prefab;
        internal bool isTemplate;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects that are not UI elements.
            _transform = new RectTransform();
            _transform.gameObjectRef = this;
            components.Add(_transform);
            if (!template) Engine.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get { return !isTemplate && !destroyed && _active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy) Engine.HierarchyActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return _transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go._transform) Collect(child.gameObject, found, includeInactive);
        }

        /// <summary>A live, active object by name.</summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        internal void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            Engine.ComponentDestroyed(c);
            components.Remove(c);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in _transform.Cast<Transform>().ToList()) child.gameObject.DestroyNow();
            foreach (var c in components.ToList()) Engine.ComponentDestroyed(c);
            destroyed = true;
            _transform.SetParent(null, false);
            Engine.Unregister(this);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef == null ? null : gameObjectRef.transform; } }

        public override string name
        {
            get { return gameObjectRef == null ? base.name : gameObjectRef.name; }
            set { if (gameObjectRef == null) base.name = value; else gameObjectRef.name = value; }
        }

        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, started, enabledCalled;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
