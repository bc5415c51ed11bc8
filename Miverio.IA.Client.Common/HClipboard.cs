/*
 * Replaces the system clipboard inside the process with a static string-keyed dictionary, which
 * every caller in the application shares.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 模拟剪切板
    /// </summary>
    public class HClipboard
    {
        private static Dictionary<string, object> dataList = new Dictionary<string, object>();
        /// <summary>
        /// Calls without a key store under "". Setting a key that already exists overwrites its
        /// value.
        /// </summary>
        public static void SetData(object data, string key = "")
        {
            if (dataList.ContainsKey(key))
            {
                dataList[key] = data;
                return;
            }
            dataList.Add(key, data);
        }

        /// <summary>
        /// A missing key returns null instead of throwing.
        /// </summary>
        public static object GetData(string key)
        {
            if (dataList.ContainsKey(key))
            {
                return dataList[key];
            }
            return null;
        }

        public static void Clear(string key = "")
        {
            // An empty key clears every entry, so data stored under the default "" key cannot be
            // removed on its own.
            if (string.IsNullOrEmpty(key))
            {
                dataList.Clear();
                return;
            }
            dataList.Remove(key);
        }
    }
}
