// Stand-in for Unity (UnityEngine): GameObject, with components, active state, tags, search and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        [ThreadStatic] internal static GameObject constructing;
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isTemplate;
        internal bool active = true;
        private Transform trans;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            trans = (Transform)CreateComponent(typeof(Transform));
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return trans; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here, while Unity only accepts layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !isTemplate && !isDestroyed && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active || isDestroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            EngineLoop.HierarchyActivationChanged(this, was);
        }

        /// <summary>
        /// A plain string comparison here, so an undefined tag just gives false, while Unity
        /// reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal Component CreateComponent(Type type)
        {
            GameObject previous = constructing;
            constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                constructing = previous;
            }
            c.go = this;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            if (isDestroyed)
            {
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    Type concrete = req == null || req.IsAssignableFrom(componentType) ? null : Serializer.Concrete(req);
                    if (concrete != null && GetComponent(req) == null)
                    {
                        AddComponent(concrete);
                    }
                }
            }
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name);
                return null;
            }
            Component c = CreateComponent(componentType);
            Serializer.ApplyDefaults(c);
            if (activeInHierarchy)
            {
                EngineLoop.Wake(c);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal IEnumerable<Component> Live()
        {
            return components.Where(c => !c.isDestroyed);
        }

        public Component GetComponent(Type type)
        {
            return Live().FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return Live().Where(type.IsInstanceOfType).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Live().OfType<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in trans.children.ToArray())
            {
                foreach (GameObject g in child.gameObject.Descendants(includeInactive))
                {
                    yield return g;
                }
            }
        }

        internal IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform t = trans; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    yield return t.gameObject;
                }
            }
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component GetComponentInParent(Type type)
        {
            return Ancestors(false).SelectMany(g => g.GetComponents(type)).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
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
            Messages.Deliver(new[] { this }, methodName, value, options);
        }

        private static IEnumerable<GameObject> Active()
        {
            return all.Where(g => g.activeInHierarchy).ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject g in Active())
                {
                    if (PathMatches(g.transform, parts, rooted))
                    {
                        return g;
                    }
                }
                return null;
            }
            return Active().FirstOrDefault(g => g.name == name);
        }

        private static bool PathMatches(Transform t, string[] parts, bool rooted)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t.parent;
            }
            return !rooted || t == null;
        }

        /// <summary>
        /// The stub adds no MeshFilter or mesh, and gives Plane and Quad no collider, while Unity
        /// adds a MeshFilter with the primitive's mesh and gives Plane and Quad a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere)
            {
                g.AddComponent<SphereCollider>();
            }
            else if (type == PrimitiveType.Cube)
            {
                g.AddComponent<BoxCollider>();
            }
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder)
            {
                g.AddComponent<CapsuleCollider>();
            }
            return g;
        }
    }
}
