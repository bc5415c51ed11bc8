/*
 * Root object for an icon configuration written with XmlSerializer. It holds a list of Classify
 * categories and a list of Icon entries, and each list becomes an XML array element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RelationshipDepict.Dto
{

    /// <summary>
    /// 图标配置
    /// </summary>
    [Serializable]
    public class IconConfig
    {

        /// <summary>
        /// 分类
        /// </summary>
        [XmlArray] 
        public List<Classify> Classifys { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [XmlArray] 
        public List<Icon> Icons { get; set; }

        /// <summary>
        /// 重写ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null list gives an empty count, so no categories and three icons print as
            // "Classifys=,Icons=3".
            return string.Format("{0}={1},{2}={3}", nameof(this.Classifys), this.Classifys?.Count, nameof(this.Icons), this.Icons?.Count);
        }
    }
}
