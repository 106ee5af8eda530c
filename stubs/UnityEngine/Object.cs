// Stand-in for the UnityEngine object model (Object, GameObject, Component, Transform, MonoBehaviour).
// Plain objects in memory: no rendering, no physics. The lifecycle is driven by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality here is plain reference equality, so a destroyed object does not compare equal to
    /// null, unlike Unity, whose == treats destroyed objects as null.
    /// </summary>
    public class Object
    {
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal Object shallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// The rotation is ignored and the copy keeps the source's name, while Unity applies the
        /// rotation and appends (Clone) to the name.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.clone(rootOf(original), null);
            copy.transform.position = position;
            return componentOrObject(original, copy);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)componentOrObject(original, Engine.clone(rootOf(original), parent));
        }

        public static void Destroy(Object obj)
        {
            Engine.destroy(obj);
        }

        /// <summary>
        /// Does nothing here, where Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        static GameObject rootOf(Object original)
        {
            Component component = original as Component;
            return component != null ? component.gameObject : (GameObject)original;
        }

        static Object componentOrObject(Object original, GameObject copy)
        {
            Component component = original as Component;
            return component != null ? copy.GetComponent(component.GetType()) : copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool destroyed;
        internal bool active = true;

        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            attach(transform);
            Engine.objects.Add(this);
        }

        internal void attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform)
            {
                transform = (Transform)component;
            }
            if (component is MonoBehaviour)
            {
                Engine.behaviours.Add((MonoBehaviour)component);
            }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null ? !isPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Turning an object on only runs Awake where it has not run yet; OnEnable and OnDisable
        /// are never called in these stubs, while Unity calls them on each change of active state.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Engine.fillLists(component);
            attach(component);
            if (activeInHierarchy)
            {
                Engine.awake(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public void SendMessage(string methodName)
        {
            send(methodName, false, null);
        }

        public void SendMessage(string methodName, object value)
        {
            send(methodName, true, value);
        }

        // Calls the named method, public or private, on every behaviour of this object. Missing
        // arguments take their default values; a given value is converted to the parameter's type.
        void send(string methodName, bool hasValue, object value)
        {
            bool received = false;
            foreach (Component component in components.ToList())
            {
                MethodInfo method = Engine.findMethod(component.GetType(), methodName);
                if (method == null)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    args[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
                }
                if (hasValue && parameters.Length > 0)
                {
                    Type type = parameters[0].ParameterType;
                    args[0] = value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                }
                received = true;
                Engine.invoke(component, method, args);
            }
            // A missing receiver is only logged, where Unity's default RequireReceiver option
            // reports an error.
            if (!received)
            {
                Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.startCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.stopCoroutines(this);
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        /// <summary>
        /// Positions are only added together, whereas Unity also applies the parent's rotation and
        /// scale.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        // Setting the parent keeps the world position, as the engine does.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                setParent(value);
                position = world;
            }
        }

        internal void setParent(Transform value)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = value;
            if (value != null)
            {
                value.children.Add(this);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }
}
