/*
 * Holds the view-models and serializable classes behind a custom import template. GroupModel,
 * IconModel and MapModel are bindable list items, and IconModel can also be read from XML
 * attributes. CustomImportTemplate is the JSON shape of a saved template: a source snapshot, its
 * header row and index, the model type and a dictionary of rule lists, all written under the
 * JsonProperty key names rather than the C# property names. Each rule subclass sets its own
 * default MapType and uses JsonProperty orders plus Newtonsoft's ShouldSerialize methods so only
 * the fields relevant to its current mode are written.
 */
using Telerik.Windows.Controls;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.DiagramObject;
using System.Collections.Generic;

namespace RelationshipDepict.CustomImport
{
    /// <summary>
    /// 导入的分组模型
    /// </summary>
    [Serializable]
    public class GroupModel
        : Telerik.Windows.Controls.ViewModelBase
    {
        private string _name;
        private int _count;

        public string Name
        {
            get { return _name; }
            set { _name = value;OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// 节点类型(person,company...)
        /// </summary>
        public string Type { get; set; }

        public int Count
        {
            get { return _count; }
            set {
                _count = value;
                OnPropertyChanged("Count");
            }
        }

        public override string ToString()
        {
            // Yields Name and Count followed by a trailing comma, e.g. Alpha,3, for a group of
            // three.
            return string.Format("{0},{1},", Name, Count);
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

    }

    /// <summary>
    /// 添加节点图标
    /// </summary>
    [Serializable()]
    public class IconModel
        : Telerik.Windows.Controls.ViewModelBase
    {
        private string _key;
        /// <summary>
        /// Key, Name, Classify, Group, Sort and Source map to XML attributes of the same name,
        /// while Type is read from the lowercase attribute type.
        /// </summary>
        [XmlAttribute()]
        public string Key
        {
            get { return _key; }
            set { _key = value; OnPropertyChanged("Key"); }
        }

        private string _name;
        [XmlAttribute()]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private string _type;
        [XmlAttribute("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }

        private string _classify;
        [XmlAttribute()]
        public string Classify
        {
            get { return _classify; }
            set { _classify = value; OnPropertyChanged("Classify"); }
        }

        private string _group;
        [XmlAttribute()]
        public string Group
        {
            get { return _group; }
            set { _group = value; OnPropertyChanged("Group"); }
        }

        private int _sort;
        [XmlAttribute()]
        public int Sort
        {
            get { return _sort; }
            set { _sort = value; OnPropertyChanged("Sort"); }
        }

        private string _source;
        [XmlAttribute()]
        public string Source
        {
            get { return _source; }
            set { _source = value; OnPropertyChanged("Source"); }
        }

        private bool _isSelected;

        /// <summary>
        /// UI selection state, left out of both XML and JSON output.
        /// </summary>
        [XmlIgnore()]
        [JsonIgnore()]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }


        private object _iconControl;

        /// <summary>
        /// Holds the rendered icon for the UI and is kept out of XML and JSON.
        /// </summary>
        [XmlIgnore()]
        [JsonIgnore()]
        public object IconControl
        {
            get { return _iconControl; }
            set { _iconControl = value; OnPropertyChanged("IconControl"); }
        }


        public override string ToString()
        {
            // Comma-joined Key, Type, Classify, Sort and Group; Name and Source are not included.
            return string.Format("{0},{1},{2},{3},{4}", Key, Type, Classify, Sort, Group);
        }
    }

    public class MapModel : Telerik.Windows.Controls.ViewModelBase
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value;OnPropertyChanged("Name"); }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value;OnPropertyChanged("Description"); }
        }

        private CustomModelType _modelType;

        public CustomModelType ModelType
        {
            get { return _modelType; }
            set { _modelType = value;OnPropertyChanged("ModelType"); }
        }

    }


     /// <summary>
     /// 自定义导入模版
     /// </summary>
    [Serializable]
    public class CustomImportTemplate
     {
            /// <summary>
            /// 源文件快照
            /// </summary>
            [JsonProperty("源文件快照")]
            public string SourceFile { get; set; }

            /// <summary>
            /// 标题行列表
            /// </summary>
            [JsonProperty("标题行内容")]
            public List<string> HeaderTitleList { get; set; }

            /// <summary>
            /// 标题及序号
            /// </summary>
            [JsonProperty("标题行序号")]
            public int TitleIndex { get; set; }

            /// <summary>
            /// 模版类型
            /// </summary>
            [JsonProperty("映射类型")]
            public CustomModelType ModelType { get; set; }

            /// <summary>
            /// 映射规则
            /// </summary>
            [JsonProperty("映射规则")]
            public Dictionary<string, List<CustomImportRuleBase>> RuleDict { get; set; }
    }


    [Serializable]
    public class CustomImportRuleBase
    {
        /// <summary>
        /// Orders 1 and 2 put PropertyName and MapType first in every rule's JSON; the subclasses
        /// continue numbering from 3.
        /// </summary>
        [JsonProperty(Order = 1)]
        public string PropertyName { get; set; }


        /// <summary>
        /// Virtual so each subclass can override it with its own initializer, which sets that
        /// subclass's default when the rule is constructed.
        /// </summary>
        [JsonProperty(Order = 2)]
        public virtual PropertyMapType MapType { get; set; }
    }


    [Serializable]
    public class DynamicMapRule : CustomImportRuleBase
    {
        /// <summary>
        /// Switches the rule between a constant value and a source column; the ShouldSerialize
        /// methods below key off it.
        /// </summary>
        [JsonProperty(Order = 3)]
        public bool IsFixedValue { get; set; }

        /// <summary>
        /// Newtonsoft calls ShouldSerializeFixedValue before writing FixedValue, so FixedValue is
        /// omitted while IsFixedValue is false.
        /// </summary>
        public bool ShouldSerializeFixedValue()
        {
            return IsFixedValue;
        }

        [JsonProperty(Order = 4)]
        public string FixedValue { get; set; }


        [JsonProperty(Order = 5)]
        public string ColumnName { get; set; }

        /// <summary>
        /// 探针变更映射方式：如果为固定值，则忽略该属性值
        /// </summary>
        public bool ShouldSerializeColumnName()
        {
            return !IsFixedValue;
        }

        /// <summary>
        /// 探针变更映射方式：如果为固定值，则忽略该属性值
        /// </summary>
        public bool ShouldSerializeIgnoreEmpty()
        {
            return !IsFixedValue;
        }

        /// <summary>
        /// The fallback value is written only when empty cells are not ignored, the one case that
        /// uses it.
        /// </summary>
        public bool ShouldSerializeFixedValueOnEmpty()
        {
            return !IgnoreEmpty;
        }

        /// <summary>
        /// 是否忽略空字符串
        /// </summary>
        [JsonProperty(Order = 6)]
        public bool IgnoreEmpty { get; set; } = true;

        /// <summary>
        /// 空的时候使用的默认值
        /// </summary>
        [JsonProperty(Order = 7)]
        public string FixedValueOnEmpty { get; set; }

        /// <summary>
        /// Defaults to Dynamic. Example: with IsFixedValue false and IgnoreEmpty true, the JSON
        /// holds PropertyName, MapType, IsFixedValue, ColumnName and IgnoreEmpty, while FixedValue
        /// and FixedValueOnEmpty are left out; when such JSON is read back, an absent IgnoreEmpty
        /// keeps its default of true.
        /// </summary>
        public override PropertyMapType MapType { get; set; } = PropertyMapType.Dynamic;
    }


    [Serializable]
    public class FixedValueRule : CustomImportRuleBase
    {
        /// <summary>
        /// Single constant stored for the property; MapType defaults to Fixed.
        /// </summary>
        [JsonProperty(Order = 3)]
        public string FixedValue { get; set; }

        public override PropertyMapType MapType { get; set; } = PropertyMapType.Fixed;
    }

    [Serializable]
    public class LinkDirectionRule : CustomImportRuleBase
    {

        /// <summary>
        /// Defaults to a fixed direction; when true only FixedDirection is written, when false
        /// ColumnName and DirectionDict are written instead.
        /// </summary>
        [JsonProperty(Order = 3)]
        public bool IsFixedDirection { get; set; } = true;

        #region IsFixedDirection 为 true
        /// <summary>
        /// 方向
        /// </summary>
        [JsonProperty(Order = 4)]
        public CapDirection FixedDirection { get; set; }
        #endregion


        #region IsFixedDirection 为 false
        /// <summary>
        /// 源文件列名
        /// </summary>
        [JsonProperty(Order = 5)]
        public string ColumnName { get; set; }

        /// <summary>
        /// 方向和列名映射
        /// </summary>
        [JsonProperty(Order = 6)]
        public Dictionary<CapDirection, List<string>> DirectionDict { get; set; } = new Dictionary<CapDirection, List<string>>()
        {
            {CapDirection.None,new List<string>() },
            { CapDirection.TargetToSource,new List<string>() },
            { CapDirection.SourceToTarget,new List<string>() },
            { CapDirection.Both,new List<string>() },
        };

        #endregion


        /// <summary>
        /// Pairs with ShouldSerializeColumnName and ShouldSerializeDirectionDict so only one side
        /// of the fixed-or-column choice reaches the JSON. A new rule's DirectionDict starts with
        /// an empty list under each of the four directions.
        /// </summary>
        public bool ShouldSerializeFixedDirection()
        {
            return IsFixedDirection;
        }

        public bool ShouldSerializeColumnName()
        {
            return !IsFixedDirection;
        }

        public bool ShouldSerializeDirectionDict()
        {
            return !IsFixedDirection;
        }


   


    }

    [Serializable]
    public class LinkRemarkRule : CustomImportRuleBase
    {
        [JsonProperty(Order = 3)]
        public LinkRemarkType LinkRemarkType { get; set; }


        /// <summary>
        /// 隐藏属性
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Value has no JsonProperty attribute but is public, so this method alone decides whether
        /// it is written: yes for Text and MultiColumn remark types, no for every other type.
        /// </summary>
        public bool ShouldSerializeValue() => LinkRemarkType == LinkRemarkType.Text || LinkRemarkType == LinkRemarkType.MultiColumn;

        /// <summary>
        /// The default map type here is LinkRemark, which is a separate value from the MultiColumn
        /// used by MultiColumnFieldRule.
        /// </summary>
        public override PropertyMapType MapType { get; set; } = PropertyMapType.LinkRemark;
    }

    [Serializable]
    public class MultiColumnFieldRule : CustomImportRuleBase
    {
        /// <summary>
        /// Starts as an empty list, so a rule without columns serializes as an empty array rather
        /// than null.
        /// </summary>
        [JsonProperty(Order = 3)]
        public List<string> ColumnList { get; set; }=new List<string>();

        public override PropertyMapType MapType { get; set; } = PropertyMapType.MultiColumn;
    }

    [Serializable]
    public class SingleColumnFieldRule : CustomImportRuleBase
    {
        /// <summary>
        /// Name of the one source column feeding the property; MapType defaults to SingleColumn.
        /// </summary>
        [JsonProperty(Order = 3)]
        public string ColumnName { get; set; }

        public override PropertyMapType MapType { get; set; } = PropertyMapType.SingleColumn;
    }

}
