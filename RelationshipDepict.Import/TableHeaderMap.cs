using System;

namespace RelationshipDepict.Import
{
    using System.Xml.Serialization;

    /// <summary>
    /// 表头匹配
    /// </summary>
    [Serializable]
    public class TableHeaderMap
    {
        /// <summary>
        /// 匹配到的列
        /// </summary>
        [XmlIgnore]
        public string MapCellName { get; set; }

         
        /// <summary>
        /// 表头数据
        /// </summary>
        public TableHeader Header { get; set; }


        /// <summary>
        /// 匹配规则
        /// </summary>
        public string MapRule { get; set; }


       
    }
}
