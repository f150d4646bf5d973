// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();

        internal List<Component> components = new List<Component>();
        internal bool isAsset;        // a prefab made by the host (EngineHost.Prefab): no life cycle, not found
        internal bool dontDestroy;    // DontDestroyOnLoad (on the root)
        internal string sceneName;
        bool selfActive = true;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
            Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and reports
        /// an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes Untagged; Unity rejects a tag
        /// that is not defined in the project.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !selfActive) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        internal bool IsAsset { get { return transform.Root().gameObject.isAsset; } }

        public bool CompareTag(string tag) { return tagName == tag; }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            List<GameObject> tree = Tree();
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
            selfActive = value;
            EngineHost.ActiveChanged(tree, before);
        }

        // This object and everything under it, parents before children.
        internal List<GameObject> Tree()
        {
            List<GameObject> list = new List<GameObject>();
            AddTree(transform, list);
            return list;
        }

        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children) AddTree(c, list);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                return transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) EngineHost.RegisterBehaviour(mb);
            c.OnAdded();
            if (mb != null && activeInHierarchy && !IsAsset) EngineHost.AwakeAndEnable(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        // Like Unity: itself and its children, active objects only.
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Tree())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }

        void SendMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
        {
            bool received = activeInHierarchy && EngineHost.Message(this, methodName, value, hasValue, false);
            if (!received && options != SendMessageOptions.DontRequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // For the other parts of the stand-in (physics, host): call a method on every enabled script, no error without receiver.
        internal void Dispatch(string method, object arg)
        {
            if (activeInHierarchy) EngineHost.Message(this, method, arg, true, true);
        }

        // Every live object of the scenes (active or not); prefabs made by the host are left out.
        internal static IEnumerable<GameObject> All
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject go in all) if (!go.destroyed && !go.IsAsset) list.Add(go);
                return list;
            }
        }

        internal static void Register(GameObject go)
        {
            go.sceneName = SceneManagement.SceneManager.activeName;
            all.Add(go);
        }

        internal static void Unregister(GameObject go) { all.Remove(go); }

        // Host reset: every object, prefabs too, counts as destroyed and is forgotten.
        internal static void ClearAll()
        {
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            all.Clear();
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in All)
            {
                if (!go.activeInHierarchy || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A tag no object uses gives an empty array here, while Unity throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in All) if (go.activeInHierarchy && go.tagName == tag) list.Add(go);
            return list.ToArray();
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }
}
