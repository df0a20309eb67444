// Instantiate for the engine stand-in: copies an object tree with its components' serialized
// fields, pointing references inside the tree at the copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcRoot == null)
            {
                var copy = (Object)memberwiseClone.Invoke(original, null);
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject dstRoot = CloneTree(srcRoot, null, map);
            dstRoot.name = srcRoot.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
            }
            dstRoot.transform.localPosition = position ?? srcRoot.transform.localPosition;
            dstRoot.transform.localRotation = rotation ?? srcRoot.transform.localRotation;
            if (dstRoot.activeInHierarchy)
                Engine.Activate(dstRoot);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.activeSelfFlag = src.activeSelfFlag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            if (parent != null)
                dst.transform.SetParentRaw(parent);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectRef = dst;
                if (c is Behaviour)
                    ((Behaviour)nc).SetEnabledRaw(((Behaviour)c).enabled);
                dst.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
                CloneTree(child.gameObject, dst.transform, map);
            return dst;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                return false;
            return f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            object mapped;
            if (value is Object)
                return map.TryGetValue(value, out mapped) ? mapped : value;
            // Past this depth the value is shared with the original rather than copied; Unity
            // gives the clone its own copy of serialized plain objects.
            if (depth > 7)
                return value;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            Type type = value.GetType();
            // Only List<T> is copied item by item; any other generic collection falls through to
            // the shared reference below.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsValueType || type.GetCustomAttributes(typeof(SerializableAttribute), false).Length > 0)
            {
                object copy = memberwiseClone.Invoke(value, null);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            // A reference of any other type, such as a Dictionary or a class without
            // [Serializable], ends up shared by the original and the clone; Unity does not
            // serialize it, so the clone keeps the value its own field initializer gave.
            return value;
        }
    }
}
