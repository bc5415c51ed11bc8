/*
 * Keeps in-memory caches split by region name: a null region maps to MemoryCache.Default, and each
 * other name gets its own MemoryCache, created on first use. The public methods all resolve the
 * region first, then act on that cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace Miverio.IA.Client.Cache
{
    internal class SystemCache
    {
        /// <summary>
        /// Maps each region name to its own MemoryCache instance, shared by all callers for the
        /// life of the process.
        /// </summary>
        static ConcurrentDictionary<string, ObjectCache> ObjectCacheList = new ConcurrentDictionary<string, ObjectCache>();
        private static ObjectCache defaultObjectCache = MemoryCache.Default;

        private static ObjectCache GetRegionCache(string regionName)
        {
            ObjectCache _regionObjectCache = null;
            if (regionName==null)
            {
                _regionObjectCache = defaultObjectCache;
            }
            else
            {
                if (!ObjectCacheList.TryGetValue(regionName, out _regionObjectCache))
                {
                    // The new cache is named after the region; after a successful add it is read
                    // back from the dictionary.
                    if (ObjectCacheList.TryAdd(regionName, new MemoryCache(regionName)))
                        ObjectCacheList.TryGetValue(regionName, out _regionObjectCache);
                }
            }
            return _regionObjectCache;
        }

        public static void Set(string key, object value, string regionName)
        {
            // Null values are skipped because MemoryCache does not accept them, so an existing
            // entry stays unchanged.
            if (value == null)
            {
                return;
            }
            var _objectCache =GetRegionCache(regionName);
           
            // Add is used for new keys and Set for existing ones; both use
            // DateTimeOffset.MaxValue, so entries get no time-based expiry.
            if (!_objectCache.Contains(key))
                _objectCache.Add(key, value, DateTimeOffset.MaxValue);
            else
                _objectCache.Set(key, value, DateTimeOffset.MaxValue);
        }

        public static object GetValue(string key, string regionName)
        {
            var _objectCache = GetRegionCache(regionName);
            var _obj = _objectCache.Get(key);
            return _obj;
        }

        public static IDictionary<string,object> GetValues(string regionName, params string[] keys)
        {
            var _objectCache = GetRegionCache(regionName);
            // Takes the requested keys from the one region's cache and returns them as a
            // key-to-value dictionary.
            var _obj = _objectCache.GetValues(keys);
            return _obj;
        }

        public static bool ContainsKey(string key, string regionName)
        {
            var _objectCache = GetRegionCache(regionName);
            return _objectCache.Contains(key, regionName);
        }

        public static object Remove(string key,string regionName)
        {
            var _objectCache = GetRegionCache(regionName);
            return _objectCache.Remove(key, regionName);
        }


    }
}
