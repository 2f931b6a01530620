// Stand-in for Unity's UnityEngine.GameObject: a live object with components, kept in a registry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        Transform transformValue;
        string goName;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
            Attach(new Transform());
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool bare)
        {
            goName = name;
            all.Add(this);
        }

        internal override string GetName() { return goName; }

        internal override void SetName(string value) { goName = value; }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                return activeSelfValue && (transformValue?.parent == null || transformValue.parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Any string is compared here; Unity logs an error when the tag is not defined in the
        /// project.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (value != activeSelfValue)
            {
                ChangeActivation(() => activeSelfValue = value);
            }
        }

        // Runs a change that may alter activeInHierarchy below this object, then sends
        // Awake/OnEnable or OnDisable to the behaviours whose state changed.
        internal void ChangeActivation(Action change)
        {
            var tree = new List<GameObject>();
            transformValue.CollectTree(tree);
            var before = tree.ConvertAll(go => go.activeInHierarchy);
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now != before[i])
                {
                    foreach (var c in tree[i].components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            if (now)
                            {
                                mb.Activate();
                            }
                            else
                            {
                                mb.Deactivate(true);
                            }
                        }
                    }
                }
            }
        }

        internal void ActivateTree()
        {
            var tree = new List<GameObject>();
            transformValue.CollectTree(tree);
            foreach (var go in tree)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        MonoBehaviour.live.Add(mb);
                        if (go.activeInHierarchy)
                        {
                            mb.Activate();
                        }
                    }
                }
            }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            if (c is Transform t)
            {
                transformValue = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(c);
            }
        }

        internal void DestroyTree()
        {
            foreach (var c in components.ToArray())
            {
                c.DestroyComponent();
            }
            foreach (var child in transformValue.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            destroyed = true;
            all.Remove(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transformValue))
                {
                    var rt = (Transform)CreateFresh(type);
                    transformValue.MoveTo(rt);
                    components.Remove(transformValue);
                    transformValue.destroyed = true;
                    Attach(rt);
                }
                return transformValue;
            }
            // Only the first type named by each RequireComponent is added here; Unity adds every
            // type the attribute names, up to three.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = (Component)CreateFresh(type);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                EmptySerializedStrings(mb);
                MonoBehaviour.live.Add(mb);
                if (activeInHierarchy)
                {
                    mb.Activate();
                }
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return InChildren(typeof(T), includeInactive).Select(c => (T)(object)c).ToArray();
        }

        /// <summary>
        /// Inactive parents are searched too; Unity's GetComponentInParent skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transformValue; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            var tree = new List<GameObject>();
            transformValue.CollectTree(tree);
            return tree.Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType);
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in all)
            {
                if (go.name == parts[0] && go.activeInHierarchy && (name[0] != '/' || go.transform.parent == null))
                {
                    if (parts.Length == 1)
                    {
                        return go;
                    }
                    var t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined simply finds nothing here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return all.Find(go => go.tag == tag && go.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return all.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
