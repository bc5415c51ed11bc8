/*
 * Bindable summary of one target for display: a key, a name and a text form of its display items,
 * with the item list and a description held as plain properties.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Diagram
{
    public class TargetDisplayItemModel : Telerik.Windows.Controls.ViewModelBase
    {
        /// <summary>
        /// 目标唯一标识
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 目标名称
        /// </summary>
        private string _targetName;
        public string TargetName
        {
            get { return _targetName; }
            set
            {
                this._targetName = value;
                OnPropertyChanged("TargetName");
            }
        }

        private string _displayItemsInString;
        /// <summary>
        /// 显示内容列表
        /// </summary>
        public string DisplayItemsInString
        {
            get { return _displayItemsInString; }
            set
            {
                this._displayItemsInString = value;
                OnPropertyChanged("DisplayItemsInString");
            }
        }
        public string Description { get; set; }

        /// <summary>
        /// Starts as an empty list so items can be added without a null check. Only TargetName and
        /// DisplayItemsInString notify bindings when set.
        /// </summary>
        public List<Object.DisplayItem> DisplayItemList { get; set; } = new List<Object.DisplayItem>();


    }
}
