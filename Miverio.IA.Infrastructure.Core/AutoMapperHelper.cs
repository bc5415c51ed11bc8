/*
 * Maps objects by reflection: Map decides for each value whether to return it, convert it, map it
 * as a collection, or build a new destination object and fill each matched property recursively.
 * GetPropertyMap works out the property pairs once for each source and destination type pair and
 * caches them for all threads. MapTo and MapToList start with copy on, so a class object at the
 * top is rebuilt even when its type already fits. Nested values and MapToValue run with copy off.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 对象映射：按属性名（不区分大小写）把源对象的可读属性复制到目标类型的新对象。
    /// 类型不同时转换：可空与非空、枚举与数值/字符串、数值之间、任意值到字符串；
    /// 集合逐项映射，其他类对象递归映射。源为 null 时结果为 default（列表为空列表）；源属性为 null 时新对象保留自己的值。
    /// </summary>
    public static class AutoMapperHelper
    {
        /// <summary>
        /// Keyed by (source type, destination type); entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, Tuple<PropertyInfo, PropertyInfo>[]> PropertyMaps
            = new ConcurrentDictionary<Tuple<Type, Type>, Tuple<PropertyInfo, PropertyInfo>[]>();

        public static T MapTo<T>(this object source)
        {
            return (T)Map(source, typeof(T), true);
        }

        public static TDestination MapTo<TSource, TDestination>(this TSource source)
        {
            return (TDestination)Map(source, typeof(TDestination), true);
        }

        public static List<T> MapToList<T>(this IEnumerable source)
        {
            var list = new List<T>();
            if (source != null)
            {
                foreach (var item in source)
                {
                    list.Add((T)Map(item, typeof(T), true));
                }
            }
            return list;
        }

        /// <summary>
        /// 把 source 的属性值按名称复制到已有对象 target 上（类对象属性直接引用）。
        /// </summary>
        public static void MapToValue(this object source, object target)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (var pair in GetPropertyMap(source.GetType(), target.GetType()))
            {
                // Unlike Map, a null source value is written too: the target property becomes
                // null, or the default such as 0 for an int.
                pair.Item2.SetValue(target, Map(pair.Item1.GetValue(source, null), pair.Item2.PropertyType), null);
            }
        }

        /// <param name="copy">类对象总是映射为新对象；否则可赋值的类对象直接引用原对象</param>
        private static object Map(object source, Type destType, bool copy = false)
        {
            if (source == null)
            {
                // Value types get their default (0 for int, false for bool); a Nullable
                // destination gets null, since Activator.CreateInstance on a Nullable type returns
                // null.
                return destType.IsValueType ? Activator.CreateInstance(destType) : null;
            }
            var sourceType = source.GetType();
            var underlying = Nullable.GetUnderlyingType(destType) ?? destType;
            // Values that already fit and are not class-like (primitives, strings, enums,
            // DateTime, Guid, byte[]) are returned as the same instance.
            if (destType.IsAssignableFrom(sourceType) && !IsComplex(destType))
            {
                return source;
            }
            // Any other value becomes its ToString text; for example, an enum member gives its
            // name.
            if (underlying == typeof(string))
            {
                return source.ToString();
            }
            if (underlying.IsEnum)
            {
                // Text is parsed ignoring case, so "red" and "RED" both give Red; numbers are
                // first converted to the enum's underlying type, so a long 2 becomes value 2 of an
                // int-based enum.
                if (source is string text)
                {
                    return Enum.Parse(underlying, text, true);
                }
                return Enum.ToObject(underlying, Convert.ChangeType(source, Enum.GetUnderlyingType(underlying)));
            }
            if (source is Enum && IsSimple(underlying))
            {
                // Enum to number goes through the enum's own underlying type: an int-based member
                // with value 3 mapped to long gives 3L.
                return Convert.ChangeType(Convert.ChangeType(source, Enum.GetUnderlyingType(sourceType)), underlying);
            }
            // Conversion targets the underlying type, so "12" mapped to int? yields a boxed 12
            // that a Nullable property accepts; Guid is parsed from text, since Convert.ChangeType
            // cannot produce one.
            if (IsSimple(underlying) && source is IConvertible)
            {
                if (underlying == typeof(Guid))
                {
                    return Guid.Parse(source.ToString());
                }
                return Convert.ChangeType(source, underlying);
            }
            if (source is IEnumerable items && destType != typeof(string) && IsCollection(destType))
            {
                return MapCollection(items, destType);
            }
            // With copy off, a class object whose type already fits is shared rather than cloned.
            if (!copy && destType.IsAssignableFrom(sourceType))
            {
                return source;
            }
            // The destination type needs a public parameterless constructor, or
            // Activator.CreateInstance throws.
            var dest = Activator.CreateInstance(destType);
            foreach (var pair in GetPropertyMap(sourceType, destType))
            {
                var value = pair.Item1.GetValue(source, null);
                if (value == null)
                {
                    // The new object keeps its own value (e.g. BaseInfo's fresh Id for a DTO sent without one).
                    continue;
                }
                // Nested values go through Map with copy off, so only values whose types differ
                // are rebuilt recursively.
                pair.Item2.SetValue(dest, Map(value, pair.Item2.PropertyType), null);
            }
            return dest;
        }

        private static object MapCollection(IEnumerable items, Type destType)
        {
            Type elementType;
            if (destType.IsArray)
            {
                elementType = destType.GetElementType();
                // Elements are mapped into an object array first, then Array.Copy moves them into
                // an array of the real element type, unboxing value types: three boxed ints fill
                // an int[3].
                var mapped = items.Cast<object>().Select(t => Map(t, elementType)).ToArray();
                var array = Array.CreateInstance(elementType, mapped.Length);
                Array.Copy(mapped, array, mapped.Length);
                return array;
            }
            // A non-generic destination collects plain objects. An interface destination such as
            // IEnumerable<Dto> gets a List<Dto>, while a concrete type is created as itself and
            // must be an IList with a parameterless constructor.
            elementType = destType.IsGenericType ? destType.GetGenericArguments()[0] : typeof(object);
            var listType = destType.IsInterface ? typeof(List<>).MakeGenericType(elementType) : destType;
            var list = (IList)Activator.CreateInstance(listType);
            foreach (var item in items)
            {
                list.Add(Map(item, elementType));
            }
            return list;
        }

        private static Tuple<PropertyInfo, PropertyInfo>[] GetPropertyMap(Type sourceType, Type destType)
        {
            // Each destination property with a public setter is paired with the source property of
            // the same name, and an exact match wins over a case-insensitive one. Source "id"
            // fills destination "Id" only when the source has no "Id". Unmatched properties and
            // indexers are dropped.
            return PropertyMaps.GetOrAdd(Tuple.Create(sourceType, destType), key =>
            {
                var sourceProps = key.Item1.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
                return key.Item2.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                    .Select(d => Tuple.Create(
                        sourceProps.FirstOrDefault(s => s.Name == d.Name)
                            ?? sourceProps.FirstOrDefault(s => string.Equals(s.Name, d.Name, StringComparison.OrdinalIgnoreCase)), d))
                    .Where(t => t.Item1 != null)
                    .ToArray();
            });
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static bool IsComplex(Type type)
        {
            // byte[] counts as non-complex, so an assignable one is returned as the same array
            // instead of being mapped element by element.
            return !IsSimple(Nullable.GetUnderlyingType(type) ?? type) && type != typeof(byte[]);
        }

        private static bool IsCollection(Type type)
        {
            // Arrays, interfaces deriving from IEnumerable, and IList classes count as
            // collections; a Dictionary or HashSet is not an IList and is mapped as an ordinary
            // object.
            return type.IsArray || (typeof(IEnumerable).IsAssignableFrom(type) && (type.IsInterface || typeof(IList).IsAssignableFrom(type)));
        }
    }

    public static class ObjectHelper
    {
        /// <summary>不为 null</summary>
        public static bool IsNotNull(this object obj)
        {
            return obj != null;
        }
    }
}
