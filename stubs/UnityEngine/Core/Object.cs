// Stand-in for Unity (UnityEngine): Object, the base of engine objects, with the live-object registry, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> registry = new List<Object>();
        private static int nextId = 1;
        private string objectName = "";
        private int instanceId;
        internal bool isDestroyed;

        public Object()
        {
            instanceId = nextId++;
            registry.Add(this);
        }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = nextId++;
            registry.Add(copy);
            return copy;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        private static bool IsAlive(Object o)
        {
            return (object)o != null && !o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null || a.isDestroyed || b.isDestroyed)
            {
                return !IsAlive(a) && !IsAlive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static Object Instantiate(Object original)
        {
            return Serializer.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Serializer.Instantiate(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Serializer.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Serializer.Instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Serializer.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serializer.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Serializer.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so assets are destroyed whatever the flag, while Unity
        /// refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj))
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        internal static IEnumerable<Object> Live()
        {
            return registry.Where(o => !o.isDestroyed).ToArray();
        }

        private static bool Findable(Object o)
        {
            Component c = o as Component;
            if (c != null)
            {
                return c.gameObject.activeInHierarchy;
            }
            GameObject g = o as GameObject;
            return g == null || g.activeInHierarchy;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Live().FirstOrDefault(o => type.IsInstanceOfType(o) && Findable(o));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Live().Where(o => type.IsInstanceOfType(o) && Findable(o)).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Live().OfType<T>().Where(Findable).ToArray();
        }
    }
}
