// Stand-in for the Unity engine (not rebuilt): objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pending.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject.kept = true;
        }

        public static Object FindObjectOfType(Type type) => Engine.Live().SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>Copies the object with its components' fields and its children, then wakes the copy.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = null;
            Engine.Build(() => copy = Copy(original, null));
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + (parent ? "" : "(Clone)")) { tag = original.tag, self = original.self };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Skip(1))
            {
                // MemberwiseClone copies fields as they are. A field that points at another
                // component or child of the original still points at the original in the copy,
                // while Unity's Instantiate redirects such references to the matching objects of
                // the copy.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, kept, asset = Engine.loadingAsset;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object carries a RectTransform, so a UI component needs no swap.
            components.Add(new RectTransform { gameObject = this });
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            self = value;
            if (asset || Engine.building || was == activeInHierarchy) return;
            foreach (var g in Engine.Tree(this).ToList())
                foreach (var c in g.components.ToList())
                    if (value) Engine.Enable(c);
                    else if (c.awoken && c is Behaviour b && b.enabled) Engine.Send(c, "OnDisable");
        }

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Fill(c);
            if (!asset && !Engine.building && activeInHierarchy) Engine.Enable(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToList()) Engine.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>World position is the parent's plus the local one; rotation and scale are stored, not applied.</summary>
    public class Transform : Component
    {
        Transform p;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => p ? p.position + localPosition : localPosition;
            set => localPosition = p ? value - p.position : value;
        }

        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p ? p.root : this;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            var world = position;
            p?.children.Remove(this);
            p = parent;
            p?.children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double until;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class Tooltip : Attribute { public Tooltip(string tooltip) { } }
}
