/*
 * Stores, reads, checks and removes single objects in the shared default cache region by passing a
 * null region name to SystemCache.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Cache
{
    public class DataCache
    {
        /// <summary>
        /// Stores under the key in the default region; a null value is ignored, so it leaves any
        /// earlier entry in place.
        /// </summary>
        public static void Set<T>(string key, T value) where T : class
        {
            SystemCache.Set(key, value, null);
        }

       
        /// <summary>
        /// Returns null when the key is absent or the stored object is not a T.
        /// </summary>
        public static T Get<T>(string key) where T: class
        {
            return SystemCache.GetValue(key, null) as T;
        }
        public  static bool ContainsKey( string key)
        {
            return SystemCache.ContainsKey(key, null);
        }
        public static object Remove(string key)
        {
           return  SystemCache.Remove(key, null);
        }

    }
}
