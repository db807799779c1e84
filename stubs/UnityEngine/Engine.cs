// Stand-in only: the host's side of the engine. The host (the example program or a test) calls
// Engine.Frame to run a frame; Engine also holds the scene and lets the host set the data path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Behaviour> _pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _building;

        /// <summary>Every live object of the scene, children included.</summary>
        public static IEnumerable<GameObject> Objects { get { return _objects.ToArray(); } }

        public static string PersistentDataPath { set { Application.persistentDataPath = value; } }

        /// <summary>Runs one frame: pending Starts, then Update on active behaviours, then one coroutine step.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var b in _pendingStart.ToArray())
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                _pendingStart.Remove(b);
                b.started = true;
                Call(b, "Start");
            }
            foreach (var go in _objects.ToArray())
                foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                    if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var co in _coroutines.ToArray()) Step(co);
        }

        public static void Frames(int count, float deltaTime = 0.02f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>Empties the scene and sets time and input back to their start.</summary>
        public static void Reset()
        {
            foreach (var go in _objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            _objects.Clear();
            _pendingStart.Clear();
            _coroutines.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.multiTouchEnabled = true;
        }

        internal static void Register(GameObject go) { _objects.Add(go); }
        internal static void Unregister(GameObject go) { _objects.Remove(go); }

        internal static void BeginBuild() { _building++; }

        internal static void EndBuild(IEnumerable<Component> added)
        {
            _building--;
            foreach (var c in added) ComponentAdded(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (_building > 0 || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
                if (!b.started && !_pendingStart.Contains(b)) _pendingStart.Add(b);
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            // Disabling a behaviour here also stops its coroutines, unlike Unity, where setting
            // enabled to false leaves them running and only deactivating the GameObject stops
            // them.
            StopCoroutines(b);
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || !b.awoken) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
            {
                if (nowActive) Activate(b);
                else Deactivate(b);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
        }

        internal static void ComponentDestroyed(Component c)
        {
            if (c is Behaviour b)
            {
                Deactivate(b);
                if (b.awoken) Call(b, "OnDestroy");
                _pendingStart.Remove(b);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Behaviour owner)
        {
            foreach (var co in _coroutines.Where(c => c.owner == (object)owner).ToList())
            {
                co.done = true;
                _coroutines.Remove(co);
            }
        }

        /// <summary>Runs a coroutine to its next yield, unless it still waits on a request, a delay or another coroutine.</summary>
        static void Step(Coroutine co)
        {
            if (co.done) return;
            if (co.waitingFor is WWW www && !www.isDone) return;
            if (co.waitingFor is Coroutine other && !other.done) return;
            if (co.waitingFor is WaitForSeconds wait && Time.time < wait.until) return;
            co.waitingFor = null;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = top.Current;
                return;
            }
            co.done = true;
            _coroutines.Remove(co);
        }

        /// <summary>Calls a lifecycle method (any visibility, declared on the type or a base) if it has one.</summary>
        internal static void Call(object target, string method)
        {
            var type = target.GetType();
            if (!_methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[(type, method)] = info;
            }
            if (info == null) return;
            try
            {
                info.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception from Awake, Start, Update or any other lifecycle call is rethrown
                // and ends the frame, unlike Unity, which logs it and goes on with the other
                // behaviours.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
