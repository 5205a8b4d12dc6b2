// Stand-in for the Unity engine: a plain replacement, not Unity itself, that lets the game's
// scripts run outside the editor. This file holds the objects, the scene graph and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Takes effect at the end of the frame; from then on the object compares equal to null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.toDestroy.Add(obj);
        }

        /// <summary>
        /// A component argument throws InvalidCastException here, whereas Unity keeps the
        /// component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        /// <summary>
        /// Only GameObjects can be cloned here, and a component throws InvalidCastException. Unity
        /// copies the component's object and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Clone((GameObject)(Object)original);
        }

        static GameObject Clone(GameObject original)
        {
            // The copy keeps the original's name, whereas Unity adds (Clone) to it.
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = false };
            foreach (var component in original.components.Skip(1))
            {
                var added = copy.AddComponent(component.GetType());
                for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every field, serialized or not, is copied as it is, so references to
                        // objects inside the original still point there. Unity copies serialized
                        // fields and redirects such references to the copies.
                        field.SetValue(added, field.GetValue(component));
                    }
                }
            }
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var child in original.transform.children)
            {
                var childCopy = Clone(child.gameObject);
                childCopy.transform.SetParent(copy.transform);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>
        /// Components of the type on active objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Active(typeof(T)).Cast<T>().ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }

        /// <summary>
        /// The first active object of that name.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Awake runs at once when the object is active, else when it is first activated.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                (component as Behaviour)?.Wake();
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// Neither OnEnable nor OnDisable runs here, and the frame loop calls no LateUpdate or
        /// OnDestroy; Unity sends all of these.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            foreach (var behaviour in GetComponentsInChildren<Behaviour>())
            {
                behaviour.Wake();
            }
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Searches direct children only, by whole name, whereas Unity's also follows a path.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        /// <summary>
        /// Keeps the world position and rotation.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    /// <summary>
    /// Awake, Start and Update are found by name, as Unity does.
    /// </summary>
    public class Behaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public bool enabled = true;
        internal bool awake, started;

        internal void Wake()
        {
            if (!awake)
            {
                awake = true;
                Call("Awake");
            }
        }

        internal void Call(string method)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out var info))
            {
                methods[key] = info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                info?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + " in " + GetType().Name + "." + method + ": " + e.Message);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs to the first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.Step();
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;

        internal void Step()
        {
            // A routine whose object is inactive is dropped without a message, whereas Unity
            // refuses to start one and logs an error.
            if (owner == null || !owner.gameObject.activeInHierarchy || !routine.MoveNext())
            {
                return;
            }
            frame = Engine.frameCount;
            // A yielded Coroutine waits only one frame here, whereas Unity waits until it has
            // finished.
            resumeAt = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
            Engine.coroutines.Add(this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Not part of Unity: the calls with which the host and the tests run the player loop.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;

        internal static IEnumerable<Object> Active(Type type) =>
            GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType);

        /// <summary>
        /// One frame of the given length: Start, Update, coroutines, the end of the frame, pending
        /// destroys and a pending scene load, whose objects start at once.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            StartAll();
            foreach (var behaviour in GameObject.all.ToArray().SelectMany(o => o.components.OfType<Behaviour>().ToArray()))
            {
                if (behaviour != null && behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Call("Update");
                }
            }
            Resume(c => !(c.routine.Current is WaitForEndOfFrame) && c.frame < frameCount && Time.time >= c.resumeAt);
            Resume(c => c.routine.Current is WaitForEndOfFrame);
            DestroyPending();
            if (SceneManager.pending != null)
            {
                foreach (var root in GameObject.all.Where(o => o.transform.parent == null && !o.kept).ToArray())
                {
                    Object.Destroy(root);
                }
                DestroyPending();
                SceneManager.active = SceneManager.pending;
                SceneManager.pending = null;
                SceneManager.builders[SceneManager.active]();
                DestroyPending();
                StartAll();
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Not part of Unity: destroys every object, kept ones too, and clears the input, so that
        /// each test starts afresh.
        /// </summary>
        public static void Reset()
        {
            toDestroy.AddRange(GameObject.all);
            DestroyPending();
            coroutines.Clear();
            Input.Reset();
            Time.timeScale = 1;
        }

        static void StartAll()
        {
            for (int i = 0; i < GameObject.all.Count; i++)
            {
                foreach (var behaviour in GameObject.all[i].components.OfType<Behaviour>().ToArray())
                {
                    if (behaviour != null && !behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    {
                        behaviour.started = true;
                        behaviour.Call("Start");
                    }
                }
            }
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var coroutine in coroutines.Where(due).ToArray())
            {
                coroutines.Remove(coroutine);
                coroutine.Step();
            }
        }

        static void DestroyPending()
        {
            foreach (var obj in toDestroy.ToArray())
            {
                if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
                else if (obj is GameObject gameObject && !gameObject.destroyed)
                {
                    gameObject.transform.SetParent(null);
                    foreach (var o in gameObject.Tree().ToArray())
                    {
                        o.destroyed = true;
                        o.components.ForEach(c => c.destroyed = true);
                        GameObject.all.Remove(o);
                    }
                }
            }
            toDestroy.Clear();
        }
    }
}
