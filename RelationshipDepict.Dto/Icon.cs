using System;
using System.Xml.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Icon entry serialized as XML attributes. Only Type has an explicit lower-case attribute
    /// name. The other attributes use the property names as written.
    /// </summary>
    [Serializable]
    public class Icon
    {
        /// <summary>
        ///  key
        /// </summary>
        [XmlAttribute]
        public string Key { get; set; }
        /// <summary>
        ///  名称
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>
        ///  类型
        /// </summary>
        [XmlAttribute("type")]
        public string Type { get; set; }
        /// <summary>
        ///  分类
        /// </summary>
        [XmlAttribute]
        public string Classify { get; set; }
        /// <summary>
        ///  分组
        /// </summary>
        [XmlAttribute]
        public string Group { get; set; }

        /// <summary>
        ///  顺序号
        /// </summary>
        [XmlAttribute]
        public int Sort { get; set; }
        /// <summary>
        ///  数据来源
        /// </summary>
        [XmlAttribute]
        public string Source { get; set; }
        /// <summary>
        ///  重写ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name and Source are not included. Example: "k,t,c,g,3".
            return string.Format("{0},{1},{2},{3},{4}", this.Key, this.Type, this.Classify, this.Group, this.Sort);
        }
    }
}
