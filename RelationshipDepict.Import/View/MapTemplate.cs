/*
 * Holds a header-mapping template and its column entries as bindable view models. Each notifying
 * setter stores the value, then raises a change event under the property's own name so bound views
 * refresh. MapTemplate keeps template-level settings plus two separate lists, Maps and MapsVm,
 * which this code never links or keeps in step. Auto-properties such as CreateTime, Creator,
 * IsShard, TemplateType and Key raise no change event.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    public class MapTemplate : ViewModelBase
    {
        private string id;
        private string name;
        private string remark;
        private object extend;
        private string contentRule;
        /// <summary>
        /// The setter stores any int as given, including zero or negative values, with no range
        /// check.
        /// </summary>
        private int minMatch;
        private List<TableHeaderMap> maps;
        private List<TableHeaderMapViewModel> mapsVm;
        private string origin;
        /// <summary>
        /// Unlike the other backing fields this one is public, so code that writes it directly
        /// changes Area without any change notification.
        /// </summary>
        public string area;
        /// <summary>
        /// 映射创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 映射创建人
        /// </summary>
        public string Creator { get; internal set; }
        /// <summary>
        /// 该映射是否共享
        /// </summary>
        public bool IsShard { get; set; }
       
        /// <summary>
        /// 模板计算形态
        /// </summary>
        public int TemplateType { get; set; }
        /// <summary>
        /// 映射模板Id
        /// </summary>
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
                // The string passed here must equal the property name exactly; if the property is
                // renamed without updating it, bindings stop refreshing.
                OnPropertyChanged("Id");
            }
        }
        /// <summary>
        /// 映射模板名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

      
        public object Extend
        {
            get { return extend; }
            set
            {
                extend = value;
                OnPropertyChanged("Extend");
            }
        }
        /// <summary>
        /// 表头映射集合
        /// </summary>
        public List<TableHeaderMap> Maps
        {
            get { return maps; }
            set
            {
                // Only assigning a new list notifies; adding or removing items in the existing
                // List raises nothing, so views see such edits only after a new list is assigned.
                maps = value;
                OnPropertyChanged("Maps");
            }
        }

        public List<TableHeaderMapViewModel> MapsVm
        {
            get { return mapsVm; }
            set
            {
                mapsVm = value;
                OnPropertyChanged("MapsVm");
            }
        }
        /// <summary>
        /// 说明
        /// </summary>
        public string Remark { get => remark; set { remark = value; OnPropertyChanged("Remark"); } }
        /// <summary>
        /// A static, writable field shared by every template instance; changing it affects all
        /// readers and raises no notification.
        /// </summary>
        public static string DefaultTemplateName = "初始化模板";

        public string Origin
        {
            get => origin;
            set
            {
                origin = value;
                OnPropertyChanged("Origin");
            }
        }

        public string Area
        {
            get => area;
            set
            {
                area = value;
                OnPropertyChanged("Area");
            }
        }
        /// <summary>
        /// 匹配规则
        /// </summary>
        public string ContentRule { get => contentRule; set { contentRule = value; OnPropertyChanged("ContentRule"); } }
        /// <summary>
        /// 最小匹配表头数
        /// </summary>
        public int MinMatch { get => minMatch; set { minMatch = value; OnPropertyChanged("MinMatch"); } }
    }

    /// <summary>
    /// Column entry whose DisplayName, IsMust, MapRule and IsDefaultMust notify on change while Key
    /// does not.
    /// </summary>
    public class TableHeaderMapViewModel : ViewModelBase
    {

        public string Key { get; set; }
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; OnPropertyChanged("DisplayName"); }
        }


        private bool isMust;

        public bool IsMust
        {
            get { return isMust; }
            set { isMust = value; OnPropertyChanged("IsMust"); }
        }

        private string mapRule;

        public string MapRule
        {
            get { return mapRule; }
            set
            {
                mapRule = value;
                OnPropertyChanged("MapRule");
            }
        }

        /// <summary>
        /// Stored independently of IsMust; setting either one leaves the other unchanged.
        /// </summary>
        private bool isDefaultMust;

        public bool IsDefaultMust
        {
            get { return isDefaultMust; }
            set { isDefaultMust = value; OnPropertyChanged("IsDefaultMust"); }
        }


    }
}
