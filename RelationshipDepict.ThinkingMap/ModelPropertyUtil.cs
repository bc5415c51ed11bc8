/*
 * Caches the public properties of a type, found by reflection, in a static dictionary keyed by the
 * type's simple name, so repeated lookups skip GetProperties. Entries are added under a lock and
 * checked again inside it, so concurrent first calls add each key only once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.ThinkingMap
{
    public class ModelPropertyUtil
    {
        private static Dictionary<string, List<PropertyInfo>> dic = new Dictionary<string, List<PropertyInfo>>();

        private static object obj = new object();
        public static List<PropertyInfo> GetModelPropertyInfo(Type type)
        {
            var key = type.Name;
            if (!dic.ContainsKey(key))
            {
                lock (obj)
                {
                    if (!dic.ContainsKey(key))
                    {
                        var list = type.GetProperties().ToList();
                        dic.Add(key, list);
                    }

                }

            }
            return dic[key];
        }
    }
}
