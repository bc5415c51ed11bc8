/*
 * Bindable tab entry with a type, a display name, an item count and a checked flag. CountStr
 * formats the count for display.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public class TabMenuModel : ViewModelBase
    {
        /// <summary>
        /// 菜单类型
        /// </summary>
        private string _MenuType;
        public string MenuType
        {
            get { return _MenuType; }
            set
            {
                this._MenuType = value;
                this.OnPropertyChanged("MenuType");
            }
        }
        /// <summary>
        /// 菜单类型名称
        /// </summary>
        private string _MenuName;
        public string MenuName
        {
            get { return _MenuName; }
            set
            {
                this._MenuName = value;
                this.OnPropertyChanged("MenuName");
            }
        }

        /// <summary>
        /// 菜单统计
        /// </summary>
        private int _Count;
        public int Count
        {
            get { return _Count; }
            set
            {
                this._Count = value;
                this.OnPropertyChanged("Count");
            }
        }
        public string CountStr
        {
            get
            {
                // Puts the count in parentheses, so a Count of 5 gives "(5)". One fixed menu name
                // gets an empty string instead. The text is computed on each read and has no
                // change notice of its own.
                return this.MenuName == "人工研判" ? "" : string.Format("({0})", this.Count);
            }
        }
        /// <summary>
        /// 菜单是否选中
        /// </summary>
        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                this._IsChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }
    }
}
