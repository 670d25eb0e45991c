// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; Object with Unity's null semantics, Destroy, Instantiate (deep copy) and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => id;

        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, true, position, rotation);

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.SceneActive())
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            var arr = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < arr.Length; i++) arr[i] = found[i];
            return arr;
        }

        // Deep copy of a GameObject tree (or of the tree holding a component); meshes, materials and
        // other assets referenced from the copied fields stay shared.
        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Unity can also instantiate other objects such as a Mesh or Material, but here
            // anything other than a GameObject or Component throws NotSupportedException.
            if (!(original is GameObject) && !(original is Component))
                throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            Engine.suspend++;
            GameObject root;
            try
            {
                root = CopyTree(src, null, map, pairs);
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                foreach (var (_, to) in pairs) to.AfterClone();
            }
            finally { Engine.suspend--; }
            root.name = src.name + "(Clone)";
            Transform t = root.transform, st = src.transform;
            if (pos.HasValue) { t.lp = pos.Value; t.lr = rot.Value; }
            else if (worldStays || parent == null) { t.lp = st.position; t.lr = st.rotation; }
            if (parent != null)
            {
                t.SetParentNoRefresh(parent, pos.HasValue || worldStays);
                if (!pos.HasValue && !worldStays) { t.lp = st.localPosition; t.lr = st.localRotation; }
            }
            root.Refresh();
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var c = new GameObject(s.name) { activeSelfField = s.activeSelfField, tag = s.tag, layer = s.layer };
            map[s] = c; map[s.transform] = c.transform;
            c.transform.lp = s.transform.lp; c.transform.lr = s.transform.lr; c.transform.ls = s.transform.ls;
            if (parent != null) { c.transform.parentField = parent; parent.children.Add(c.transform); }
            foreach (var sc in s.comps)
            {
                if (sc is Transform) continue;
                var nc = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.Attach(nc);
                map[sc] = nc;
                pairs.Add((sc, nc));
            }
            foreach (var ch in s.transform.children) CopyTree(ch.gameObject, c.transform, map, pairs);
            return c;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] CopyableFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in CopyableFields(from.GetType()))
                if (!f.IsInitOnly) f.SetValue(to, Remap(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e) copy.SetValue(Remap(e, map), i);
                return copy;
            }
            if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) list.Add(e is Object eo ? Remap(eo, map) : e);
                return list;
            }
            return v;
        }
    }
}
