/*
 * Holds one classification entry (name, sort order and sequence) that is written to XML and JSON
 * and bound in the UI. Each setter raises PropertyChanged on every assignment, even when the value
 * is unchanged.
 */
using System;
using Telerik.Windows.Controls;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls;


namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 元素分类信息
    /// </summary>
    [Serializable]
    public class ClassifyModel : ViewModelBase
    {
        private string _name;
        /// <summary>
        /// 父节点名称
        /// </summary>
        [XmlAttribute("name")]
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value;OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// 排序
        /// </summary>
        [XmlAttribute("sort")]
        [JsonProperty("sort")]
        public int Sort
        {
            get { return _sort; }
            set { _sort = value; OnPropertyChanged("Sort"); }
        }
        /// <summary>
        /// Defaults to 0, so an entry read without a sort attribute sorts as 0.
        /// </summary>
        private int _sort = 0;
        /// <summary>
        /// 序列：定义了分类优先级
        /// </summary>
        [XmlAttribute]
        public string Sequence { get; set; } = "";

        private bool _isSelected = false;
        /// <summary>
        /// Selection is UI state only: both the XML and the JSON serializer skip it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;OnPropertyChanged("IsSelected");
            }
        }


        /// <summary>
        /// Example: Name "A", Sort 2, Sequence "x" gives "A,2,[x]".
        /// </summary>
        public override string ToString()
        {
            return $"{Name},{Sort},[{Sequence}]";
        }
    }
}
