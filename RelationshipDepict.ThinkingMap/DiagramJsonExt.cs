/*
 * Replaces the identifiers in a diagram JSON string with fresh GUIDs so copied or template content
 * gets ids of its own. Each method finds 36-character runs of word characters or hyphens right
 * after an Id key. For each distinct value it replaces every occurrence across the whole string,
 * so other fields that hold that id switch to the same new GUID. The three methods differ only in
 * the key text they expect before the value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace RelationshipDepict.ThinkingMap
{
    public static class DiagramJsonExt
    {
        /// <summary>
        /// 基于演示模板文件生成
        /// </summary>
        /// <param name="sourceStr"></param>
        /// <returns></returns>
        public static string GetTemplateDateStr(this string sourceStr)
        {
            string newStr = sourceStr;
            // Matches the compact form "Id":" with no space after the colon.
            var ms = Regex.Matches(sourceStr, @"(?<=\""Id\"":\"")(?<id>(\w|-){36})(?<!\"")");
            Dictionary<string, string> dicNewId = new Dictionary<string, string>();
            foreach (Match m in ms)
            {
                // A value repeated in the match list was already replaced everywhere, so it is
                // skipped rather than given a second GUID.
                if (!dicNewId.ContainsKey(m.Value))
                {
                    var backValue = Guid.NewGuid().ToString();
                    newStr = Regex.Replace(newStr, m.Value, backValue);
                    dicNewId.Add(m.Value, backValue);

                }
            }
            return newStr;
        }
        /// <summary>
        /// 基于演示模板生成
        /// </summary>
        /// <param name="sourceStr"></param>
        /// <returns></returns>
        public static string GetDiagramJsonStr(this string sourceStr)
        {
            string newStr = sourceStr;
            // Expects a space after the colon, as in indented JSON.
            var ms = Regex.Matches(sourceStr, @"(?<=\""Id\"": \"")(?<id>(\w|-){36})(?<!\"")");
            Dictionary<string, string> dicNewId = new Dictionary<string, string>();
            foreach (Match m in ms)
            {
                if (!dicNewId.ContainsKey(m.Value))
                {
                    var backValue = Guid.NewGuid().ToString();
                    newStr = Regex.Replace(newStr, m.Value, backValue);
                    dicNewId.Add(m.Value, backValue);

                }
            }
            return newStr;
        }

        /// <summary>
        /// 基于复制粘贴生成过程数据
        /// </summary>
        /// <param name="sourceStr"></param>
        /// <returns></returns>
        public static string GetPasteCopyDateStr(this string sourceStr)
        {
            string newStr = sourceStr;
            // Expects escaped quotes, \"Id\":\", as in JSON held inside a string value.
            var ms = Regex.Matches(sourceStr, @"(?<=\\\""Id\\\"":\\\"")(?<id>(\w|-){36})(?<!\\\"")");
            Dictionary<string, string> dicNewId = new Dictionary<string, string>();
            foreach (Match m in ms)
            {
                if (!dicNewId.ContainsKey(m.Value))
                {
                    var backValue = Guid.NewGuid().ToString();
                    newStr = Regex.Replace(newStr, m.Value, backValue);
                    dicNewId.Add(m.Value, backValue);

                }
            }
            return newStr;
        }
    }
}
