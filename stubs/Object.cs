// A plain stand-in for the Unity engine, not the engine: objects, components and behaviours, with
// only the members that src/, the host in play/ and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Clones the object with its components and their field values into the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Only the object's own components are copied, shallowly by MemberwiseClone. Its
            // children are not cloned, and a field that points at the original's components still
            // points there. Unity clones the whole hierarchy and points such references at the
            // copies.
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.SetActive(original.activeSelf);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    component.CloneTo(clone);
                }
            }
            return clone;
        }

        public static void DestroyImmediate(Object obj)
        {
            // A Component passed here is left in place, and no OnDisable or OnDestroy is sent.
            // Unity removes a destroyed component and calls OnDestroy.
            if (obj is GameObject gameObject)
            {
                gameObject.Destroy();
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject gameObject in Engine.objects)
            {
                T found = gameObject.activeInHierarchy ? gameObject.GetComponent<T>() : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes; no OnEnable or OnDisable reaches the scripts, as Unity would
            // send.
            active = value;
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake and OnEnable are not called here, whereas Unity calls them at once on an
            // active object.
            T component = new T();
            component.Attach(this);
            return component;
        }

        public T GetComponent<T>()
        {
            T[] found = GetComponents<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Any string is accepted, and a tag that no active object has gives null, unlike
            // Unity, which throws for a tag not defined in the project.
            foreach (GameObject gameObject in Engine.objects)
            {
                if (gameObject.activeInHierarchy && gameObject.tag == tag)
                {
                    return gameObject;
                }
            }
            return null;
        }

        internal void Destroy()
        {
            while (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.Destroy();
            }
            transform.parent = null;
            destroyed = true;
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            name = owner.name;
            owner.components.Add(this);
        }

        internal void CloneTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            if (copy is Behaviour behaviour)
            {
                behaviour.started = false;
            }
            copy.Attach(owner);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        /// <summary>
        /// Calls a message such as Start or OnTriggerEnter2D by name, private or public, if the
        /// script has it. An exception is logged and the game goes on, as in the engine.
        /// </summary>
        internal void Call(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || method.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    /// <summary>
    /// A parent moves its children with it; it does not scale or turn them.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
