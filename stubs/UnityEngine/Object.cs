// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }

        public int GetInstanceID() { return id; }

        /// <summary>
        /// Only the short type name is printed here, while Unity prints the namespace-qualified
        /// name, such as UnityEngine.GameObject.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // Destroyed at the end of the frame, or once t seconds (scaled time) have passed.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            // For a child, this marks its whole root as kept. Unity applies DontDestroyOnLoad only
            // to root objects and warns for others.
            go.transform.Root().gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation, parent);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, null, null, parent);
        }

        // Only components on active objects of the scene (and DontDestroyOnLoad), as Unity.
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T) found.Add((T)(object)c);
            }
            return found.ToArray();
        }

        /// <summary>
        /// The copy keeps the source's id, so its GetInstanceID and GetHashCode equal the
        /// original's; Unity gives every instantiated object its own instance ID.
        /// </summary>
        internal Object CloneRaw() { return (Object)MemberwiseClone(); }
    }

    // Instantiate: copies the GameObject tree and its components field by field, then points every reference that led
    // into the original tree at the matching copy.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component) srcRoot = ((Component)original).gameObject;
            // Here, any other object gets a shallow memberwise copy that keeps the original name.
            // Unity copies its serialized data and appends (Clone) to the name.
            if (srcRoot == null) return original.CloneRaw();

            Dictionary<object, object> map = new Dictionary<object, object>();
            List<GameObject> sources = new List<GameObject>();
            Collect(srcRoot.transform, sources);
            List<GameObject> copies = new List<GameObject>();
            foreach (GameObject src in sources)
            {
                GameObject copy = (GameObject)src.CloneRaw();
                copy.destroyed = false;
                copy.isAsset = false;
                copy.dontDestroy = false;
                copy.components = new List<Component>();
                map[src] = copy;
                copies.Add(copy);
                foreach (Component c in src.components)
                {
                    Component cc = (Component)c.CloneRaw();
                    cc.ResetForCopy();
                    map[c] = cc;
                    copy.components.Add(cc);
                }
            }
            for (int i = 0; i < copies.Count; i++)
            {
                foreach (Component cc in copies[i].components)
                {
                    cc.gameObject = copies[i];
                    if (cc is Transform) copies[i].transform = (Transform)cc;
                    Remap(cc, map);
                }
            }
            GameObject root = copies[0];
            root.name = srcRoot.name + "(Clone)";
            root.transform.parentT = null;
            foreach (GameObject copy in copies) GameObject.Register(copy);
            if (parent != null) root.transform.SetParent(parent, position.HasValue);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (GameObject copy in copies)
                foreach (Component cc in copy.components.ToArray())
                    if (cc is MonoBehaviour) EngineHost.RegisterBehaviour((MonoBehaviour)cc);
            foreach (GameObject copy in copies)
                foreach (Component cc in copy.components.ToArray())
                    cc.OnAdded();
            if (root.activeInHierarchy && !root.IsAsset) EngineHost.Activate(copies);
            return map[original] as Object;
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform c in t.children) Collect(c, into);
        }

        static void Remap(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType || f.IsInitOnly) continue;
                    object v = f.GetValue(target);
                    if (v == null) continue;
                    f.SetValue(target, CopyValue(v, map));
                }
            }
        }

        /// <summary>
        /// Every field is copied here, private and non-serialized ones too. Plain class instances
        /// stay shared between original and copy, and one-dimensional arrays and lists are copied
        /// one level deep with only references into the tree remapped. Dictionary and HashSet
        /// copies keep their entries unmapped. Unity copies serialized fields by value and leaves
        /// non-serialized fields at their defaults.
        /// </summary>
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object || v is string || v is Delegate) return v;
            Type type = v.GetType();
            if (type.IsArray)
            {
                Array a = (Array)((Array)v).Clone();
                if (a.Rank == 1)
                    for (int i = 0; i < a.Length; i++)
                    {
                        object e = a.GetValue(i);
                        if (e != null && map.TryGetValue(e, out mapped)) a.SetValue(mapped, i);
                    }
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object e in src) list.Add(e != null && map.TryGetValue(e, out mapped) ? mapped : e);
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return type.GetConstructor(new Type[] { typeof(IDictionary<,>).MakeGenericType(type.GetGenericArguments()) }).Invoke(new object[] { v });
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>))
                return type.GetConstructor(new Type[] { typeof(IEnumerable<>).MakeGenericType(type.GetGenericArguments()) }).Invoke(new object[] { v });
            return v;
        }
    }
}
