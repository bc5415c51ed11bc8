/*
 * Caches a dictionary of objects as a named list, so callers can fetch one item by id or the whole
 * list. Each list key names its own region, and the list's ids are kept in a separate "HashKeys"
 * region under that key.
 */
using Miverio.IA.Client.Cache;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Cache
{
    public class ListCache
    {
        /// <summary>
        /// Example: SetList("system/unit", {a:u1, b:u2}) puts u1 and u2 under "a" and "b" in region
        /// "system/unit", then ["a","b"] under "system/unit" in region "HashKeys". Ids dropped in a
        /// later call remain in the region but no longer come back from GetValueList.
        /// </summary>
        public static void SetList<T>(string key, Dictionary<string, T> value) where T:class
        {

            if (value != null)
            {
                foreach (var k in value.Keys)
                {
                    SystemCache.Set(k, value[k], key);
                }
                SystemCache.Set(key, value.Keys.ToList(), "HashKeys");
            }
        }
        public static T Get<T>(string key,string id) where T : class
        {
            return SystemCache.GetValue(id, key) as T;
        }
        public static object Get(string key, string id) 
        {
            return SystemCache.GetValue(id, key);
        }
        public static List<T> GetValueList<T>(string key) where T : class
        {
            // Returns null when no id list was ever stored for this key.
            if (SystemCache.GetValue(key, "HashKeys") is List<string> _list)
            {
                var _array = SystemCache.GetValues(key, _list.ToArray());
                if (_array != null)
                {
                    // Values that are not a T become null entries.
                    return _array.Select(v => v.Value as T).ToList();
                }
            }

            return null;
        }

    }
}
