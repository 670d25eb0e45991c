// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; GameObject with components, activation, tags, Find and primitives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Cube = 3 }
    /// <summary>
    /// Only RequireReceiver exists here, so every SendMessage logs an error when nothing receives
    /// it. Unity also offers DontRequireReceiver to suppress that error.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfField = true;
        internal bool prefabRoot;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag not defined in the
        /// tag manager is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here, whereas Unity logs an error for layers outside 0 to 31.
        /// </summary>
        public int layer;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField) if (!t.go.activeSelfField || t.go.destroyed) return false;
                return true;
            }
        }
        internal bool IsAsset => transform.root.go.prefabRoot;
        internal bool Live => activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Refresh();
        }

        // Brings every behaviour of this tree in line with its activation (Awake, OnEnable, OnDisable).
        internal void Refresh()
        {
            if (Engine.suspend > 0 || destroyed) return;
            foreach (var c in comps.ToArray()) if (!c.destroyed) c.Refresh();
            foreach (var ch in transform.children.ToArray()) ch.go.Refresh();
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
        }

        public Component AddComponent(Type type)
        {
            if (type.IsAbstract || type == typeof(Transform) || type == typeof(Component) || type == typeof(Behaviour)) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAdded();
            if (Engine.suspend == 0) c.Refresh();
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

        IEnumerable<Component> InTree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in comps) yield return c;
            foreach (var ch in transform.children)
                foreach (var c in ch.go.InTree(includeInactive)) yield return c;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => InTree(includeInactive).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InTree(includeInactive).OfType<T>().ToArray();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (var c in comps.ToArray())
                    if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) received |= Engine.Call(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static IEnumerable<GameObject> SceneActive()
        {
            var all = Engine.objects;
            for (int i = 0; i < all.Count; i++)
                if (!all[i].destroyed && all[i].activeInHierarchy && !all[i].IsAsset) yield return all[i];
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var g in SceneActive())
            {
                Transform t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.go.name == parts[i]) { t = t.parentField; i--; }
                if (i < 0 && (!fromRoot || t == null)) return g;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => SceneActive().FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => SceneActive().Where(g => g.tag == tag).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Only Cube and Sphere are built, and other values throw NotSupportedException here,
            // while Unity also creates capsules, cylinders, planes and quads.
            if (type != PrimitiveType.Cube && type != PrimitiveType.Sphere) throw new NotSupportedException(type.ToString());
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = type == PrimitiveType.Cube ? Mesh.UnitCube : Mesh.UnitSphere;
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.DefaultMaterial;
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<SphereCollider>();
            return go;
        }
    }
}
