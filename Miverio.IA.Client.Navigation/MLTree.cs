using System.Collections.Generic;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 多级树：节点值及子节点
    /// </summary>
    public class MLTree<T>
    {
        /// <summary>
        /// 节点值
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<MLTree<T>> Children { get; } = new List<MLTree<T>>();
    }
}
