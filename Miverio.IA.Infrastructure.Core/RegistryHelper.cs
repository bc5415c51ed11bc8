/*
 * Reads and writes string values under a given registry root, opening the subkey for a single call
 * and disposing it afterwards. Reads open the key read-only and return null when the key or value
 * is missing. Writes create the key path when needed.
 */
using Microsoft.Win32;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 注册表读写（Mono 下由 Mono 保存在文件中）。
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>导图工具的卸载信息键</summary>
        public const string BrainMap_Uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\ThinkTool";

        /// <summary>读取值；键或值不存在时为 null</summary>
        public static string GetRegistryData(RegistryKey root, string subKey, string name)
        {
            using (var key = root.OpenSubKey(subKey))
            {
                // Non-string values come back through ToString.
                return key?.GetValue(name)?.ToString();
            }
        }

        /// <summary>写入值，键不存在时创建</summary>
        public static void SetRegistryData(RegistryKey root, string subKey, string name, string value)
        {
            using (var key = root.CreateSubKey(subKey))
            {
                // A string argument is stored as a string value, replacing any existing value of
                // that name.
                key.SetValue(name, value);
            }
        }
    }
}
