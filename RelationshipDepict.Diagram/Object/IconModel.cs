/*
 * Describes one icon (its key, name, type, classification, group, sort order and image path)
 * serialized as XML attributes. It also carries UI-only move flags, arrow visibility and the
 * rendered Icon control, and every setter raises PropertyChanged on each assignment. Clone builds
 * a new IconModel through AutoMapperHelper, then gives it its own SvgContentPresenter driven by
 * its Key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Controls;
using Newtonsoft.Json;
using System.Xml.Serialization;


namespace RelationshipDepict.Diagram.Object
{/// <summary>
/// 元素图形信息
/// </summary>
    [Serializable]
    public class IconModel : ViewModelBase, ICloneable
    {

        private string _key;
        /// <summary>
        /// 图形id
        /// </summary>
        [XmlAttribute]
        public string Key
        {
            get { return _key; }
            set { this._key = value;OnPropertyChanged("Key"); }
        }


        private string _name;
        /// <summary>
        /// 图形名称
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { this._name = value;OnPropertyChanged("Name"); }
        }


        private string _type;
        /// <summary>
        /// 图形对于的类型
        /// </summary>
        [XmlAttribute("type")]
        public string Type
        {
            get { return _type; }
            set { this._type = value;OnPropertyChanged("Type"); }
        }


       private string _classify;
        /// <summary>
        /// 图形分类
        /// </summary>
        [XmlAttribute]
        public string Classify
        {
            get { return _classify; }
            set { this._classify = value;OnPropertyChanged("Classify"); }
        }


       private string _group;
        /// <summary>
        /// 分组
        /// </summary>
        [XmlAttribute]
        public string Group
        {
            get { return _group; }
            set { this._group = value; OnPropertyChanged("Group"); }
        }

        private int _sort;
        /// <summary>
        /// 排序
        /// </summary>
        [XmlAttribute]
        public int Sort
        {
            get { return _sort; }
            set { _sort = value;OnPropertyChanged("Sort"); }
        }

        private string _source;
        /// <summary>
        /// 图片路径
        /// </summary>
        [XmlAttribute]
        public string Source
        {
            get { return _source; }
            set { _source = value;OnPropertyChanged("Source"); }
        }

        /// <summary>
        /// Both move flags start true and are skipped by JSON and XML, so a newly built or
        /// deserialized instance always has them true.
        /// </summary>
        private bool _canMoveUp = true;
        /// <summary>
        /// 可以向上移动
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool CanMoveUp 
        {
            get { return _canMoveUp; }
            set { _canMoveUp = value;OnPropertyChanged("CanMoveUp"); }
        }

        private bool _canMoveDown = true;
        /// <summary>
        /// 可以向下移动
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public bool CanMoveDown
        {
            get { return _canMoveDown; }
            set { _canMoveDown = value;OnPropertyChanged("CanMoveDown"); }
        }

        /// <summary>
        /// Starts Collapsed; unlike the move flags it carries no ignore attribute, so serializers
        /// treat it as data.
        /// </summary>
        private Visibility visibility = Visibility.Collapsed;
        /// <summary>
        /// 是否显示上下箭头
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value;OnPropertyChanged("Visibility"); }
        }
        /// <summary>
        /// Plain property without change notification; Clone replaces it rather than keeping the
        /// source's control.
        /// </summary>
        public ContentControl Icon { get; set; }

        /// <summary>
        /// 重写tostring
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Leaves out Name and Source. Example: Key "k", Type "t", Classify "c", Sort 3, Group
            // "g" gives "k,t,c,3,g".
            return string.Format("{0},{1},{2},{3},{4}", Key, Type, Classify, Sort, Group);
        }

        /// <summary>
        /// Asks AutoMapperHelper for an IconModel, so IsSelected, declared only on IconEditModel,
        /// has no place in the result. The clone then gets a new presenter whose TargetSource is
        /// the clone's own Key rather than sharing the source's control.
        /// </summary>
        public object Clone()
        {
            var temp = AutoMapperHelper.MapTo<IconModel>(this);
            temp.Icon = new SvgContentPresenter() { TargetSource = temp.Key };
            return temp;
        }
    }
}
