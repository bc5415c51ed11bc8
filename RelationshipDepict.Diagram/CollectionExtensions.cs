/*
 * Adds items one at a time through Add, so the collection's own rules apply to each, and items
 * before a failing one stay added.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 集合的批量添加
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// 依次添加各项（字典中已有的键会抛出异常）
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
