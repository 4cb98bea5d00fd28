// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// MonoBehaviour and the attributes the scripts put on their fields. No renderer, no editor: the
// scene is what the start builds in code, and Engine runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only the reference is tested, because Object does not overload ==. Unity's Object does
        /// overload it, so in Unity a destroyed object also tests as false.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object
        {
            return Engine.Clone(original, position, rotation, parent);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";

        public int layer;

        [NonSerialized] internal bool isPrefab;

        [NonSerialized] internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var type in components.Where(type => type != typeof(RectTransform)))
                AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            transform = rectTransform ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        /// <summary>
        /// A prefab: kept out of the scene, so it gets no messages, no physics and no queries.
        /// Its clones join the scene.
        /// </summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name, components.Contains(typeof(RectTransform))) { isPrefab = true };
            foreach (var type in components.Where(type => type != typeof(RectTransform)))
                prefab.AddComponent(type);
            return prefab;
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return activeSelf && (parent == null ? !isPrefab : parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;

            var parent = transform.parent;
            var parentActive = parent == null ? !isPrefab : parent.gameObject.activeInHierarchy;

            activeSelf = value;

            if (parentActive)
                Engine.Propagate(this, value);
        }

        /// <summary>
        /// Any string is compared as it stands; Unity reports an error when the tag is not one the
        /// project defines.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = AddComponentUnannounced(type);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                Engine.Enable(behaviour);
            return component;
        }

        internal Component AddComponentUnannounced(Type type)
        {
            var component = (Component) Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.Register(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T found)
                    return found;
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            // Inactive children are searched too; Unity's overload without includeInactive passes
            // over them.
            for (var i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject owner;

        public GameObject gameObject
        {
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        [NonSerialized] private Transform parentTransform;

        [NonSerialized] private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        public Quaternion localRotation = Quaternion.identity;

        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldRotation = rotation;

            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null
                ? localPosition
                : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }

                var local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                var scale = parent.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        [NonSerialized] internal bool awoken;

        [NonSerialized] internal bool started;

        /// <summary>
        /// Send skips a name with no matching method, so that timer does nothing when it fires;
        /// Unity logs an error saying the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Engine.AddTimer(this, methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddTimer(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.timers.RemoveAll(timer => timer.owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.timers.RemoveAll(timer => timer.owner == this && timer.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.coroutines.Remove(routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;

        internal IEnumerator routine;

        internal double resumeAt;

        internal AsyncOperation waitingFor;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        public virtual bool isDone => true;
    }

    #region Attributes

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    #endregion
}
