// Stand-in for UnityEngine.GameObject (Unity engine): holds components and a Transform; activation
// runs Awake and OnEnable in Unity's order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        internal bool isPrefab;
        internal bool activeSelfFlag = true;
        internal bool destroying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isPrefab = Engine.BuildingPrefab;
            var t = new Transform();
            t.gameObjectRef = this;
            components.Add(t);
            if (!isPrefab)
                Engine.AddSceneObject(this);
            foreach (var type in types)
                AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// The tag starts as null here, while Unity's starts as Untagged, so checks against
        /// Untagged give different results.
        /// </summary>
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return Physics.CreatePrimitive(type);
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfFlag)
                        return false;
                }
                return !isPrefab && !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            if (value)
            {
                activeSelfFlag = true;
                if (activeInHierarchy)
                    Engine.Activate(this);
            }
            else
            {
                bool was = activeInHierarchy;
                if (was)
                    Engine.Deactivate(this);
                activeSelfFlag = false;
            }
        }

        /// <summary>
        /// A plain string comparison here; Unity's CompareTag logs an error when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string other)
        {
            return tag == other;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectRef = this;
            components.Add(c);
            if (activeInHierarchy)
                Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentsInChildren(type, false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy && !isPrefab)
                return;
            if (!includeInactive && !activeSelfFlag)
                return;
            found.AddRange(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (Transform child in transform)
                child.gameObject.CollectInChildren(type, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null)
                    return (T)(object)c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            // Every MonoBehaviour is called here even when the object is inactive, while Unity
            // sends no messages to inactive objects.
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour)
                    received |= Engine.CallMessage((MonoBehaviour)c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1)
                        return root;
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// As in Unity, the whole tree's OnDisable and OnDestroy run first, while every object of
        /// the tree is still there; then the tree is gone.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed || destroying)
                return;
            var tree = new List<GameObject>();
            CollectTree(tree);
            foreach (var go in tree)
                go.destroying = true;
            foreach (var go in tree)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is Transform) && !c.destroyed)
                        Engine.DestroyComponent(c);
                }
            }
            for (int i = tree.Count - 1; i >= 0; i--)
                tree[i].Remove();
        }

        void CollectTree(List<GameObject> tree)
        {
            if (destroyed || destroying)
                return;
            tree.Add(this);
            foreach (Transform child in transform.Cast<Transform>().ToArray())
                child.gameObject.CollectTree(tree);
        }

        void Remove()
        {
            foreach (var c in components.ToArray())
            {
                if (!(c is Transform))
                {
                    c.destroyed = true;
                    components.Remove(c);
                }
            }
            if (transform.parent != null)
                transform.parent.children.Remove(transform);
            transform.destroyed = true;
            destroyed = true;
            Engine.RemoveSceneObject(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
