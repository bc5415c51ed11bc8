/*
 * View model for a submenu of checkable display items. SetItemSource swaps the visible list,
 * unhooking the old items' IsCheckedChanged callbacks and hooking the new ones. A check change on
 * any current item then raises UpdateItemsChanged with AllDisplayItemSource, the item's key and
 * the new state.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 版本菜单
    /// </summary>
    public class SubContextMenu : Telerik.Windows.Controls.ViewModelBase
    {
        private List<Object.DisplayItem> _DisplayItemSource;

        public List<Object.DisplayItem> DisplayItemSource
        {
            get { return _DisplayItemSource; }
            // Only SetItemSource assigns this, which keeps the callback wiring in step with the
            // list shown.
            private set
            {
                _DisplayItemSource = value;
                OnPropertyChanged(() => DisplayItemSource);
            }
        }
        /// <summary>
        /// 设置所有对象
        /// </summary>
        public List<List<Object.DisplayItem>> AllDisplayItemSource { get; set; }

        /// <summary>
        /// 设置子项目集合
        /// </summary>
        /// <param name="items"></param>
        public void SetItemSource(List<Object.DisplayItem> items)
        {
            // Detaching first stops items from the previous list from raising this menu's event
            // after they are replaced.
            if (DisplayItemSource != null)
            {
                foreach (var item in DisplayItemSource)
                {
                    item.IsCheckedChanged = null;
                }
            }

            DisplayItemSource = items;
            if (items != null)
            {
                foreach (var item in items)
                {
                    item.IsCheckedChanged = (x, i) => IsCheckedChanged(x, i);
                }
            }
        }

        /// <summary>
        /// ITem 更新事件
        /// </summary>
        public Action<List<List<Object.DisplayItem>>, string, bool> UpdateItemsChanged;

        private void IsCheckedChanged(Object.DisplayItem item, bool check)
        {
            // AllDisplayItemSource is passed as it is and is null if it was never set.
            UpdateItemsChanged?.Invoke(AllDisplayItemSource, item.Key, check);
        }

        #region ====构造函数====
        public SubContextMenu()
        {

        }

        public SubContextMenu(List<Object.DisplayItem> items)
            : base()
        {
            SetItemSource(items);
        }
        #endregion
    }

}
