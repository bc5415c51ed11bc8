/*
 * An XML-serializable model of the icon configuration. IconConfig holds a list of categories and a
 * list of icons, and each Icon names its category through its Classify string. Some attributes are
 * given lowercase XML names ("name", "sort", "type"), while the rest are written under their
 * property names. The ToString overrides give short comma-separated summaries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 分类
    /// </summary>
    [Serializable]
    public class Classify
    {
        /// <summary>
        /// 类别名称
        /// </summary>
        [XmlAttribute("name")]
        public String Name { get; set; }
        /// <summary>
        /// 类别排序
        /// </summary>
        [XmlAttribute("sort")]
        public int Sort { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        [XmlAttribute]
        public String Sequence { get; set; }

        /// <summary>
        /// For example, Name "A", Sort 2 and Sequence "x" produce "A,2,[x]".
        /// </summary>
        public override string ToString()
        {
            return $"{Name},{Sort},[{Sequence}]";
        }
    }
    /// <summary>
    /// 图标配置
    /// </summary>
    [Serializable]
    public class IconConfig
    {
        /// <summary>
        /// With no name given, XmlSerializer writes the wrapper element as Classifys and names each
        /// child element after its item type.
        /// </summary>
        [XmlArray]
        public List<Classify> Classifys { get; set; }
        [XmlArray]
        public List<Icon> Icons { get; set; }

        public override string ToString()
        {
            // A null list prints as an empty count, for example "Classifys=,Icons=3".
            return $"{nameof(Classifys)}={Classifys?.Count},{nameof(Icons)}={Icons?.Count}";
        }
    }
    /// <summary>
    /// 图标
    /// </summary>
    [Serializable]
    public class Icon
    {
        /// <summary>
        /// 唯一键(卡口，显示样式，人像，涉案对象，信息标签，稽查布控，数据来源)，配置时需要唯一定位
        /// </summary>
        [XmlAttribute]
        public String Key { get; set; }
        /// <summary>
        /// 图例名称
        /// </summary>
        [XmlAttribute]
        public String Name { get; set; }
        /// <summary>
        /// 资源所属的类型，显示样式，人像，涉案对象，信息标签，稽查布控，数据来源
        /// </summary>
        [XmlAttribute("type")]
        public String Type { get; set; }
        /// <summary>
        /// 图标所属的分类
        /// </summary>
        [XmlAttribute]
        public String Classify { get; set; }
        /// <summary>
        /// 分组名称
        /// </summary>
        [XmlAttribute]
        public String Group { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        [XmlAttribute]
        public int Sort { get; set; }
        /// <summary>
        /// 源文件
        /// </summary>
        [XmlAttribute]
        public String Source { get; set; }
        /// <summary>
        /// Name and Source are left out of this summary.
        /// </summary>
        public override String ToString()
        {
            return $"{Key},{Type},{Classify},{Group},{Sort}";
        }
    }
}
