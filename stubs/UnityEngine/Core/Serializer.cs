// Stand-in for Unity (UnityEngine): what the serializer does: loaded defaults of serialized fields, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly stubs = typeof(Object).Assembly;
        private static readonly Type[] coreBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

        internal static bool IsStub(Type t)
        {
            return t.Assembly == stubs;
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && IsStub(t)) || (!t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                    && !t.Assembly.FullName.StartsWith("System") && t.Assembly != typeof(object).Assembly);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);
        }

        private static IEnumerable<FieldInfo> Fields(Type type, bool withStubs = true)
        {
            for (Type t = type; t != null && t != typeof(object) && !coreBases.Contains(t); t = t.BaseType)
            {
                bool stub = IsStub(t);
                if (stub && !withStubs)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (stub ? !f.IsStatic && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static Type Concrete(Type t)
        {
            if (t == null || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
            {
                return null;
            }
            if (!t.IsAbstract)
            {
                return t;
            }
            return !IsStub(t) ? null : t.Assembly.GetTypes().Where(s => !s.IsAbstract && t.IsAssignableFrom(s)).OrderBy(s => s.Name).FirstOrDefault();
        }

        internal static void ApplyDefaults(Component c)
        {
            if (!IsStub(c.GetType()))
            {
                Fill(c, c.gameObject, 0);
            }
        }

        private static void Fill(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                object v = f.GetValue(target);
                if (v == null)
                {
                    v = DefaultFor(f.FieldType, f.Name, owner, depth);
                    if (v != null)
                    {
                        f.SetValue(target, v);
                    }
                }
                else if (f.FieldType.IsValueType && !IsStub(f.FieldType) && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && depth < 7)
                {
                    // Nesting stops at depth 7 here, where Unity's serializer goes down ten
                    // levels.
                    Fill(v, owner, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        private static object DefaultFor(Type t, string fieldName, GameObject owner, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (!IsStub(t))
                {
                    return null;
                }
                Type concrete = Concrete(t);
                if (concrete == null)
                {
                    return null;
                }
                // A GameObject or component field left unassigned gets a new child object named
                // after the field, with the component added. Unity leaves such a field null until
                // it is assigned in the Inspector or by code.
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    GameObject child = new GameObject(fieldName);
                    child.transform.SetParent(owner.transform, false);
                    if (t == typeof(GameObject))
                    {
                        return child;
                    }
                    return concrete == typeof(Transform) ? child.transform : child.AddComponent(concrete);
                }
                // Other stub asset types get a fresh instance named after the field, again where
                // Unity leaves null. An abstract type gets its concrete stub subtype whose name
                // sorts first.
                Object asset = (Object)Activator.CreateInstance(concrete, true);
                asset.name = fieldName;
                return asset;
            }
            if (!t.IsAbstract && !t.IsValueType && depth < 7 && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(t);
                if (!IsStub(t))
                {
                    Fill(o, owner, depth + 1);
                }
                return o;
            }
            return null;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject copy = CopyNode(src, null, map, sources);
            copy.name = src.name + "(Clone)";
            foreach (Component s in sources)
            {
                Component d = (Component)map[s];
                foreach (FieldInfo f in Fields(s.GetType()))
                {
                    f.SetValue(d, CopyValue(f.GetValue(s), map));
                }
            }
            Transform t = copy.transform;
            if (parent != null && !worldSpace)
            {
                t.localPosition = src.transform.localPosition;
                t.localRotation = src.transform.localRotation;
                t.localScale = src.transform.localScale;
                t.SetParent(parent, false);
            }
            else
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
                t.localScale = src.transform.lossyScale;
                if (parent != null)
                {
                    t.SetParent(parent, true);
                }
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            copy.active = src.activeSelf;
            EngineLoop.HierarchyActivationChanged(copy, false);
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CopyNode(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject dst = new GameObject(src.name);
            dst.active = parent != null && src.activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null)
            {
                dst.transform.SetParent(parent, false);
                dst.transform.localPosition = src.transform.localPosition;
                dst.transform.localRotation = src.transform.localRotation;
                dst.transform.localScale = src.transform.localScale;
            }
            foreach (Component c in src.Live().ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                Component d = dst.CreateComponent(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)d).enabled = b.enabled;
                }
                map[c] = d;
                sources.Add(c);
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                if (!child.isDestroyed)
                {
                    CopyNode(child.gameObject, dst.transform, map, sources);
                }
            }
            return dst;
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate)
            {
                return v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && IsStub(t)))
            {
                return v;
            }
            if (map.TryGetValue(v, out object mapped))
            {
                return mapped;
            }
            if (v is Object)
            {
                return v;
            }
            if (v is Array a)
            {
                Array na = (Array)a.Clone();
                map[v] = na;
                for (int i = 0; i < na.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return na;
            }
            if (t.IsGenericType && v is IList list && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in list)
                {
                    nl.Add(CopyValue(e, map));
                }
                return nl;
            }
            if (t.IsGenericType && v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict)
                {
                    nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                }
                return nd;
            }
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))
            {
                object n = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : (t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
                // The map gives two fields that share one plain serializable object one shared
                // copy. Unity serializes such objects inline, so after Instantiate each field
                // holds its own copy.
                map[v] = n;
                foreach (FieldInfo f in Fields(t))
                {
                    f.SetValue(n, CopyValue(f.GetValue(v), map));
                }
                return n;
            }
            return v;
        }
    }
}
