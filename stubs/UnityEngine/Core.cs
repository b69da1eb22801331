// Stand-in for the Unity engine, which can't run here: a plain replacement of the parts of
// UnityEngine that the scripts and the example call, with a small player loop (Engine) that the
// host drives. It is not Unity's code and renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, == is not overloaded, so a destroyed object does not compare equal to null.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        /// <summary>Clones the object with its children and components, at no parent.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Clone(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add(obj);
        }

        /// <summary>No scene is ever unloaded here, so every object survives.</summary>
        public static void DontDestroyOnLoad(Object obj)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new RectTransform());
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Components that become active for the first time get Awake at once.</summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.AwakeActive();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>An active object by name, or by a path such as "Canvas/ShootArea".</summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && (o.Path == name || o.Path.EndsWith("/" + name)));
        }

        /// <summary>Calls the public method of that name on each component that has one; a string
        /// argument is converted to the method's parameter type.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
                if (method == null) continue;
                ParameterInfo[] parameters = method.GetParameters();
                object[] arguments = parameters.Length == 0 ? null
                    : new[] { Convert.ChangeType(value, parameters[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
                method.Invoke(component, arguments);
            }
        }

        string Path
        {
            get { return transform.parent == null ? name : transform.parent.gameObject.Path + "/" + name; }
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
        }

        internal GameObject Clone(string cloneName)
        {
            GameObject copy = new GameObject(cloneName);
            copy.active = active;
            foreach (Component component in components.Skip(1))
            {
                copy.Attach(component.Copy());
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(child.gameObject.name).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            Component copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine up to its first yield at once.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Advance(routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 position;
        public Quaternion rotation;

        /// <summary>
        /// worldPositionStays is ignored; Unity would adjust the local position to keep the world
        /// position.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }

        public int childCount { get { return children.Count; } }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    public class WaitForEndOfFrame
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The stand-in's player loop, the host's handle: Step runs one frame as a loaded scene does
    /// (Awake and Start of new components on active objects, FixedUpdate, Update, coroutines, end
    /// of frame with WaitForEndOfFrame and Destroy).
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();

        public static bool quit;

        /// <summary>Whether a frame still has work: a coroutine, a component to start or an object
        /// to destroy.</summary>
        public static bool Waiting
        {
            get { return routines.Count > 0 || doomed.Count > 0 || behaviours.Any(b => !b.started && b.gameObject.activeInHierarchy); }
        }

        /// <summary>Drops every object, as a new scene does.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
            routines.Clear();
            quit = false;
        }

        /// <summary>
        /// Unlike Unity, FixedUpdate runs once a frame, and LateUpdate and OnDestroy never.
        /// </summary>
        public static void Step()
        {
            Input.NextFrame();
            AwakeActive();
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (behaviour.awoken && !behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator routine) Advance(routine);
                }
            }
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy).ToList())
                {
                    Call(behaviour, message);
                }
            }
            Resume(false);
            Resume(true);
            foreach (Object obj in doomed) Remove(obj);
            doomed.Clear();
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        internal static void AwakeActive()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }
        }

        internal static void Advance(IEnumerator routine)
        {
            Routine running = new Routine { body = routine };
            routines.Add(running);
            MoveNext(running);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToList())
            {
                object wait = routine.body.Current;
                bool ready = wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (wait is AsyncOperation operation ? operation.isDone
                        : wait is WaitForSeconds ? Time.time >= routine.until
                        : routine.frame < Time.frameCount);
                if (ready) MoveNext(routine);
            }
        }

        static void MoveNext(Routine routine)
        {
            bool more = false;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = Time.frameCount;
            if (routine.body.Current is WaitForSeconds wait) routine.until = Time.time + wait.seconds;
        }

        /// <summary>Calls a lifecycle message; like Unity, an exception is logged and the loop goes on.</summary>
        static object Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes);
            try
            {
                return method == null ? null : method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        static void Remove(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject == null)
            {
                Component component = (Component)obj;
                component.gameObject.components.Remove(component);
                behaviours.Remove(component as MonoBehaviour);
                return;
            }
            foreach (Transform child in gameObject.transform) Remove(child.gameObject);
            gameObject.transform.SetParent(null);
            objects.Remove(gameObject);
            behaviours.RemoveAll(b => b.gameObject == gameObject);
        }

        class Routine
        {
            public IEnumerator body;
            public int frame;
            public float until;
        }
    }
}
