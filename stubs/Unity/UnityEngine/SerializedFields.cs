// Stand-in for Unity's serializer rules (Unity engine): which fields are serialized, the defaults it gives them, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const int DepthLimit = 10;
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields, not [NonSerialized], readonly or const, of a serializable type,
        // the type's own and its base classes'.
        internal static FieldInfo[] Of(Type type)
        {
            lock (cache)
            {
                FieldInfo[] fields;
                if (cache.TryGetValue(type, out fields))
                {
                    return fields;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    List<FieldInfo> own = new List<FieldInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        {
                            own.Add(f);
                        }
                    }
                    list.InsertRange(0, own);
                }
                fields = list.ToArray();
                cache[type] = fields;
                return fields;
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }
            return IsElement(t);
        }

        private static bool IsElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainData(t);
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        // A [Serializable] class or struct of the scripts or the stand-in (not a UnityEngine.Object, a delegate or a System type).
        internal static bool IsPlainData(Type t)
        {
            return (t.IsClass || t.IsValueType && !t.IsPrimitive && !t.IsEnum) && !t.IsAbstract && !t.IsGenericTypeDefinition
                && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        // The serializer's defaults: a null string becomes "", a null list or array an empty one, a null [Serializable]
        // class a new instance (whose own fields get the same, down to a depth limit).
        internal static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        private static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = NewEmpty(t, depth);
                    if (value == null)
                    {
                        continue;
                    }
                    f.SetValue(target, value);
                }
                if (IsPlainData(value.GetType()) && depth < DepthLimit)
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        private static object NewEmpty(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (IsList(t))
            {
                return Activator.CreateInstance(t);
            }
            if (depth < DepthLimit && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return null;
        }

        // Copies the serialized fields of one object onto another of the same type; references to Objects found in the map
        // (the cloned tree) are redirected, other Objects are kept, plain data, lists and arrays are copied deep.
        internal static void Copy(object from, object to, Dictionary<Object, Object> map)
        {
            Copy(from, to, map, 0);
        }

        private static void Copy(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Of(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            if (depth >= DepthLimit)
            {
                return null;
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object instance = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            Copy(value, instance, map, depth + 1);
            return instance;
        }
    }

    // Instantiate: a new tree of objects and components, serialized fields copied, then Awake when active.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceObject = sourceComponent.gameObject;
            }
            if (sourceObject == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject clone = CloneTree(sourceObject, map, sources);
            clone.name = sourceObject.name + "(Clone)";
            if (!ReferenceEquals(parent, null) && !parent.destroyed)
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
            }
            else
            {
                Engine.roots.Add(clone.transform);
            }
            foreach (Component source in sources)
            {
                Component copy = (Component)map[source];
                SerializedFields.Copy(source, copy, map);
                if (copy is MonoBehaviour behaviour)
                {
                    Engine.behaviours.Add(behaviour);
                }
            }
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return sourceComponent != null ? map[sourceComponent] : clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            Transform transform = source.transform is RectTransform ? new RectTransform() : new Transform();
            transform.CopyLocalValues(source.transform);
            GameObject clone = new GameObject(source.name, transform);
            clone.tag = source.tag;
            clone.SetActiveRaw(source.activeSelf);
            map[source] = clone;
            map[source.transform] = transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneTree(child.gameObject, map, sources);
                childClone.transform.parentTransform = transform;
                transform.children.Add(childClone.transform);
            }
            return clone;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            SerializedFields.Copy(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
