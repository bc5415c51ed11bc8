using System;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 分类
    /// </summary>
    [Serializable]
    public class Classify
    {
        /// <summary>
        /// 名称
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("sort")]
        public int Sort { get; set; }

        /// <summary>
        /// 节点序列
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Sequence { get; set; }

        /// <summary>
        /// 重写ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example: Name "A", Sort 2 and Sequence "x" give "A,2,[x]". A null member leaves an
            // empty slot.
            return string.Format("{0},{1},[{2}]", this.Name, this.Sort, this.Sequence);
        }
    }
}
