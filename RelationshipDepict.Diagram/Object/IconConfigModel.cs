/*
 * XML-serializable container pairing the list of classifications with the list of icons; both
 * lists are null until set or deserialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 元素图形及分类配置
    /// </summary>
    [Serializable]
    public class IconConfigModel
    {
        /// <summary>
        /// 配置分类
        /// </summary>
        [XmlArray]
        public List<ClassifyModel> Classifys { get; set; }

        /// <summary>
        /// 图形
        /// </summary>
        [XmlArray]
        public List<IconModel> Icons { get; set; }

        /// <summary>
        /// 重写tostring
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null list prints as empty. Example: Classifys with 3 entries and Icons null gives
            // "Classifys=3,Icons=".
            return $"{nameof(Classifys)}={Classifys?.Count},{nameof(Icons)}={Icons?.Count}";
        }
    }
}
