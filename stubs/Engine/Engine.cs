// Stand-in for the Unity engine's player loop: sends the scripts their messages (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable), runs Invoke timers and coroutines, clones
// objects for Instantiate, and steps the plain physics of Physics.cs, all in fixed frames of
// simulated time. The start and the tests drive it through Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal float repeatRate;
        }

        #region Variables

        /// <summary>
        /// The length of one frame in seconds: Time.deltaTime.
        /// </summary>
        public static float frameLength = 0.02f;

        internal static double time;

        internal static readonly List<GameObject> objects = new List<GameObject>();

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static readonly List<Collider> colliders = new List<Collider>();

        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();

        internal static readonly List<Timer> timers = new List<Timer>();

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        private static readonly Dictionary<(Type, string), MethodInfo> methods =
            new Dictionary<(Type, string), MethodInfo>();

        #endregion

        #region Host Loop

        /// <summary>
        /// Empties the scene and sets the clock back to zero, for a new scene in the same process.
        /// </summary>
        public static void Reset()
        {
            time = 0;
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            timers.Clear();
            coroutines.Clear();
            Physics.contacts.Clear();
        }

        /// <summary>
        /// Runs the given seconds of game time in frames of frameLength.
        /// </summary>
        public static void Run(float seconds)
        {
            var frames = Mathf.RoundToInt(seconds / frameLength);
            for (var i = 0; i < frames; i++)
                Step();
        }

        public static void Step()
        {
            time += frameLength;

            var active = behaviours.Where(behaviour => behaviour.gameObject.activeInHierarchy).ToArray();

            foreach (var behaviour in active.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            // FixedUpdate and the physics step run exactly once per Step, always over frameLength
            // seconds; Unity runs them on their own fixed timestep, which can come zero, one or
            // several times in a frame.
            SendToActive(active, "FixedUpdate");
            Physics.Simulate(frameLength);

            foreach (var timer in timers.Where(timer => timer.due <= time + 1e-6).ToArray())
            {
                if (!timers.Contains(timer))
                    continue;
                if (timer.repeatRate > 0)
                    timer.due += timer.repeatRate;
                else
                    timers.Remove(timer);
                Send(timer.owner, timer.method);
            }

            SendToActive(active, "Update");

            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && coroutine.resumeAt <= time + 1e-6 &&
                    (coroutine.waitingFor == null || coroutine.waitingFor.isDone))
                    Advance(coroutine);
            }

            SendToActive(active, "LateUpdate");
        }

        /// <summary>
        /// The active object of the scene with this name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            return objects.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);
        }

        #endregion

        #region Messages

        private static void SendToActive(MonoBehaviour[] active, string message)
        {
            foreach (var behaviour in active)
                if (behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, message);
        }

        /// <summary>
        /// Calls the method of that name on the behaviour, whatever its access, as the engine's
        /// messages and Invoke do. An exception is printed and the game goes on.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            var type = behaviour.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly);
                methods[(type, message)] = method;
            }

            if (method == null)
                return;

            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
                behaviours.Add(behaviour);
            if (component is Collider collider)
                colliders.Add(collider);
            if (component is Rigidbody body)
                bodies.Add(body);
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }

            Send(behaviour, "OnEnable");
        }

        /// <summary>
        /// Sends OnEnable or OnDisable through the part of the hierarchy whose state changed.
        /// Deactivation ends the coroutines of the behaviours below.
        /// </summary>
        internal static void Propagate(GameObject obj, bool active)
        {
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().ToArray())
            {
                if (active)
                {
                    Enable(behaviour);
                }
                else
                {
                    coroutines.RemoveAll(coroutine => coroutine.owner == behaviour);
                    Send(behaviour, "OnDisable");
                }
            }

            for (var i = 0; i < obj.transform.childCount; i++)
            {
                var child = obj.transform.GetChild(i).gameObject;
                if (child.activeSelf)
                    Propagate(child, active);
            }
        }

        #endregion

        #region Invoke And Coroutines

        internal static void AddTimer(MonoBehaviour owner, string method, float delay, float repeatRate)
        {
            timers.Add(new Timer { owner = owner, method = method, due = time + delay, repeatRate = repeatRate });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because {owner.name} is inactive");
                return null;
            }

            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs the coroutine to its next yield and reads what it waits for: a frame, some seconds,
        /// or an operation such as a web request.
        /// </summary>
        private static void Advance(Coroutine coroutine)
        {
            bool running;
            try
            {
                running = coroutine.routine.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                running = false;
            }

            if (!running)
            {
                coroutines.Remove(coroutine);
                return;
            }

            var current = coroutine.routine.Current;
            coroutine.waitingFor = current as AsyncOperation;
            coroutine.resumeAt = current is WaitForSeconds wait ? time + wait.seconds : time + frameLength / 2;
        }

        #endregion

        #region Instantiate

        /// <summary>
        /// Clones the whole hierarchy of the original's object. References inside it point at the
        /// clone's own objects, and serializable plain-class fields are copied, not shared.
        /// </summary>
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent)
            where T : Object
        {
            var source = original is Component component ? component.gameObject : (GameObject) (Object) original;
            var map = new Dictionary<Object, Object>();

            var clone = CloneObject(source, map);
            clone.name += "(Clone)";

            foreach (var pair in map)
            {
                if (pair.Key is Transform from)
                {
                    var to = (Transform) pair.Value;
                    to.localPosition = from.localPosition;
                    to.localRotation = from.localRotation;
                    to.localScale = from.localScale;
                    if (from is RectTransform rect)
                    {
                        ((RectTransform) to).sizeDelta = rect.sizeDelta;
                        ((RectTransform) to).anchoredPosition = rect.anchoredPosition;
                    }
                }
                else if (pair.Key is Component fromComponent)
                {
                    CopyFields(fromComponent, pair.Value, fromComponent.GetType(), map);
                }
            }

            clone.transform.SetParent(parent, false);
            if (position.HasValue)
                clone.transform.position = position.Value;
            if (rotation.HasValue)
                clone.transform.rotation = rotation.Value;

            if (clone.activeInHierarchy)
                Propagate(clone, true);

            return (T) map[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform)
            {
                tag = source.tag, layer = source.layer
            };
            if (!source.activeSelf)
                clone.SetActive(false);

            map[source] = clone;
            map[source.transform] = clone.transform;

            foreach (var component in source.components.Where(component => !(component is Transform)))
                map[component] = clone.AddComponentUnannounced(component.GetType());

            for (var i = 0; i < source.transform.childCount; i++)
                CloneObject(source.transform.GetChild(i).gameObject, map).transform
                    .SetParent(clone.transform, false);

            return clone;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly))
                {
                    // Every field not marked NonSerialized or readonly is copied, private ones
                    // included; Unity's Instantiate copies only the fields it serializes (public
                    // or marked SerializeField), so its clones keep other private fields at their
                    // initial values.
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly)
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var arrayCopy = (Array) array.Clone();
                    for (var i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList) Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }

            var type = value.GetType();
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map);
                return copy;
            }

            return value;
        }

        #endregion
    }
}
