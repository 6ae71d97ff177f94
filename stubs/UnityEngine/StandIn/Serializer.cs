// Stand-in of the Unity engine: the serializer's rules, used when Instantiate copies components
// and when a built scene is loaded. Serialized fields are the public or [SerializeField] ones that
// are not static, readonly or [NonSerialized], of a type Unity serializes. Object references inside
// the copied hierarchy are pointed at the copies; [Serializable] classes, structs and arrays are
// copied by value; like Unity, the serializer leaves no such class, array or string null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    static class Serializer
    {
        /// <summary>
        /// Unity's serializer limits nesting to 10 levels, while this stub stops at 7: below that
        /// depth Clone hands back the same reference instead of a copy, and Normalize leaves a null
        /// as null.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        static bool SerializableClass(Type t) =>
            !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !t.IsArray
            && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false);

        static bool Serializable(Type t)
        {
            if (Plain(t) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return SerializableClass(t);
        }

        /// <summary>Copies the serialized fields of from into to, pointing references through map.</summary>
        public static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Clone(f.GetValue(from), f.FieldType, map, 0));
        }

        static object Clone(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return depth < MaxDepth ? Default(declared) : null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (Plain(type)) return value;
            if (depth >= MaxDepth) return value;
            if (type.IsArray)
            {
                var source = (Array)value;
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(Clone(source.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Clone(item, element, map, depth + 1));
                return copy;
            }
            object result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (FieldInfo f in Fields(type)) f.SetValue(result, Clone(f.GetValue(value), f.FieldType, map, depth + 1));
            return result;
        }

        static object Default(Type declared)
        {
            if (declared == typeof(string)) return "";
            if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(declared);
            if (SerializableClass(declared) && !declared.IsValueType) return Fill(Activator.CreateInstance(declared, true), 1);
            return null;
        }

        /// <summary>Gives every null serialized class, array and string of a component its empty value.</summary>
        public static void FillNulls(Component c)
        {
            if (c.destroyed) return;
            foreach (FieldInfo f in Fields(c.GetType())) f.SetValue(c, Normalize(f.GetValue(c), f.FieldType, 0));
        }

        static object Normalize(object value, Type declared, int depth)
        {
            if (depth >= MaxDepth) return value;
            if (value == null) return Default(declared);
            if (value is Object) return value;
            Type type = value.GetType();
            if (Plain(type)) return value;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                for (int i = 0; i < array.Length; i++) array.SetValue(Normalize(array.GetValue(i), element, depth + 1), i);
                return array;
            }
            if (value is IList list && type.IsGenericType)
            {
                Type element = type.GetGenericArguments()[0];
                for (int i = 0; i < list.Count; i++) list[i] = Normalize(list[i], element, depth + 1);
                return list;
            }
            return Fill(value, depth);
        }

        static object Fill(object value, int depth)
        {
            foreach (FieldInfo f in Fields(value.GetType())) f.SetValue(value, Normalize(f.GetValue(value), f.FieldType, depth + 1));
            return value;
        }
    }
}
