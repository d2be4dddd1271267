/*
 * Stand-in for the Unity engine: the player loop. Sends the scripts' messages by name, clones
 * objects for Instantiate, destroys at the end of the frame, and gives the host (the example and
 * the tests) Step to run one frame and Reset to clear the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static float _fixedTimeLeft;

        /// <summary>
        /// One frame: pending Start calls, the fixed steps that fit in it (FixedUpdate, then
        /// physics), Update, then the frame's destroys.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Each("Start");
            // The loop runs every fixed step that the accumulated time allows, with no limit per
            // frame. Unity stops catching up at Time.maximumDeltaTime, so one long Step here can
            // run far more FixedUpdate and physics steps than Unity would.
            for (_fixedTimeLeft += deltaTime; _fixedTimeLeft > Time.fixedDeltaTime - 1e-5f; _fixedTimeLeft -= Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            // No LateUpdate is ever sent, unlike Unity, which calls LateUpdate on every enabled
            // behaviour after Update each frame.
            Each("Update");
            while (_destroyQueue.Count > 0)
            {
                var obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                Remove(obj);
            }
        }

        /// <summary>
        /// Destroys every object, so that nothing of one scene reaches the next.
        /// </summary>
        public static void Reset()
        {
            foreach (var root in Objects.Where(o => o.transform.parent is null).ToArray()) Remove(root);
            _destroyQueue.Clear();
            _fixedTimeLeft = 0;
            Physics._contacts.Clear();
            InputDevices._sticks.Clear();
        }

        private static void Each(string message)
        {
            foreach (var behaviour in Objects.SelectMany(o => o._components).OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.enabled || !behaviour._awoken || !behaviour.gameObject.activeInHierarchy) continue;
                if (message == "Start")
                {
                    if (behaviour._started) continue;
                    behaviour._started = true;
                }
                else if (!behaviour._started) continue;
                Call(behaviour, message);
            }
        }

        internal static void Call(Component component, string message, params object[] args)
        {
            var key = (component.GetType(), message);
            if (!_methods.TryGetValue(key, out var method)) _methods[key] = method = key.Item1.GetMethod(message, AllInstance);
            if (method == null) return;
            try
            {
                method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Component Attach(GameObject gameObject, Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = gameObject;
            gameObject._components.Add(component);
            return component;
        }

        internal static void Wake(Component component)
        {
            if (!component._awoken)
            {
                component._awoken = true;
                Call(component, "Awake");
            }
            if (IsEnabled(component) && component.gameObject.activeInHierarchy) Call(component, "OnEnable");
        }

        private static bool IsEnabled(Component component) => (component as Behaviour)?.enabled != false;

        internal static void Activate(GameObject gameObject, bool active)
        {
            foreach (var component in gameObject._components.ToArray())
            {
                if (active) Wake(component);
                else if (component._awoken && IsEnabled(component)) Call(component, "OnDisable");
            }
            foreach (var child in gameObject.transform._children.ToArray())
            {
                if (child.gameObject._activeSelf) Activate(child.gameObject, active);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null) && !_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        private static void Remove(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject gameObject)
            {
                if (gameObject.activeInHierarchy) Activate(gameObject, false);
                gameObject.transform._parent?._children.Remove(gameObject.transform);
                Discard(gameObject);
            }
            else if (obj is Component component)
            {
                if (component._awoken && IsEnabled(component) && component.gameObject.activeInHierarchy) Call(component, "OnDisable");
                if (component._awoken) Call(component, "OnDestroy");
                component._destroyed = true;
                component.gameObject._components.Remove(component);
            }
        }

        private static void Discard(GameObject gameObject)
        {
            gameObject._destroyed = true;
            Objects.Remove(gameObject);
            foreach (var component in gameObject._components)
            {
                if (component._awoken) Call(component, "OnDestroy");
                component._destroyed = true;
            }
            foreach (var child in gameObject.transform._children) Discard(child.gameObject);
        }

        /// <summary>
        /// Clones the original's object with its children and components, copies the serialized
        /// fields with references inside the clone pointed at their copies, and wakes the clone
        /// when it is active in the hierarchy.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Copy(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent is null)
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            else
            {
                copy.transform._parent = parent;
                parent._children.Add(copy.transform);
            }
            copy._activeSelf = false;
            copy.SetActive(source._activeSelf);
            return (T)map[original];
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { _activeSelf = source._activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source._components.Skip(1)) map[component] = Attach(copy, component.GetType());
            foreach (var child in source.transform._children)
            {
                var childCopy = Copy(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(AllInstance | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                    object value = field.GetValue(from);
                    // Only a field holding an Object or an array of Objects is pointed at the
                    // clone's copies. A List of objects, or an instance of a plain serializable
                    // class, is handed over as the same reference, while Unity's Instantiate
                    // copies it and remaps the references inside.
                    if (value is Object[] array)
                    {
                        var items = (Object[])array.Clone();
                        for (int i = 0; i < items.Length; i++) items[i] = Remap(items[i], map);
                        value = items;
                    }
                    else if (value is Object reference) value = Remap(reference, map);
                    field.SetValue(to, value);
                }
            }
        }

        private static Object Remap(Object reference, Dictionary<Object, Object> map)
        {
            return !(reference is null) && map.TryGetValue(reference, out var copy) ? copy : reference;
        }
    }
}
