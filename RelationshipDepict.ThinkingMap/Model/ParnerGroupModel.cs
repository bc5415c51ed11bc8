/*
 * Holds one partner group for binding: its selection, check and edit flags, its id and name, its
 * partners, and a context menu. The menu entries call three Action delegates that the owner
 * assigns. Those delegates must be set before InitContextMenu or InitContextMenuWithNoGroupName
 * runs, because each entry wraps the delegate value present at that moment. Both init methods
 * rebuild the same menu collection: one adds the add, rename and delete entries, the other adds
 * only the add entry.
 */
using Miverio.IA.Client.Common;
using System;
using System.Collections.ObjectModel;
using EvroNix.Controls;
using Telerik.Windows.Controls;
using ContextMenuItem = Miverio.IA.Client.Controls.ContextMenuItem;

namespace RelationshipDepict.ThinkingMap.Model
{
    /// <summary>
    /// 伙伴分组
    /// </summary>
    public class ParnerGroupModel : ViewModelBase
    {
        private bool isChecked;
        private bool isSelected;
        private bool isEdit;

        private string id;
        private string groupName;


        /// <summary>
        /// Plain auto-property: unlike the flags below, it raises no change notification, so bound
        /// views do not see later updates.
        /// </summary>
        public DateTime Createtime { get; set; }
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                // The setter raises IsChecked on every assignment, even when the value is
                // unchanged. The other notifying properties here follow the same pattern, and each
                // string literal must match its property name.
                isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public bool IsEdit
        {
            get => isEdit;
            set
            {
                isEdit = value;
                this.OnPropertyChanged("IsEdit");
            }
        }

        /// <summary>
        /// A public field rather than a property, so setting it raises no change notification.
        /// </summary>
        public bool CanEditAndDelete;
        public string ID
        {
            get => id;
            set
            {
                id = value;
                this.OnPropertyChanged("ID");
            }
        }
        public string GroupName
        {
            get => groupName;
            set
            {
                groupName = value;
                this.OnPropertyChanged("GroupName");
            }

        }


        /// <summary>
        /// Starts as an empty collection, so Parners is non-null unless the setter is given null.
        /// </summary>
        private ObservableCollection<ParnerModel> parners = new ObservableCollection<ParnerModel>();


        public ObservableCollection<ParnerModel> Parners
        {
            get => parners;
            set
            {
                // Assigning a new collection notifies bindings of the new instance, but handlers
                // hooked to the old collection's CollectionChanged stay on the old one.
                parners = value;
                this.OnPropertyChanged("Parners");
            }
        }
        /// <summary>
        /// 上下文菜单列表
        /// </summary>
        private ObservableCollection<ContextMenuItem> _ContextMenuList = new ObservableCollection<ContextMenuItem>();



        /// <summary>
        /// 上下文菜单列表
        /// </summary>
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get => _ContextMenuList;
            set
            {
                _ContextMenuList = value;
                this.OnPropertyChanged("ContextMenuList");
            }
        }

        private void AddContextMenuItem(string header, object icon, Action<object> execute)
        {
            ContextMenuItem menu = new ContextMenuItem()
            {
                Header = header,
                Icon = icon,
            };
            // HCommand receives the delegate value at this moment, so reassigning the matching
            // property later does not change an entry already built.
            menu.ClickedCommand = new HCommand(execute);
            ContextMenuList.Add(menu);
        }

        /// <summary>
        /// Clears the existing collection in place rather than replacing it, so ContextMenuList
        /// raises no change and bindings keep the same instance.
        /// </summary>
        public void InitContextMenu()
        {
            // Menu order is add, rename, delete.
            ContextMenuList.Clear();
            // Every entry gets a null icon.
            Object icon = null;
            AddContextMenuItem("新增分组", icon, InsertGroupCommandExecute);
            AddContextMenuItem("重命名", icon, RenameGroupCommandExecute);
            AddContextMenuItem("删除分组", icon, DeleteGroupCommandExecute);
        }

        /// <summary>
        /// 初始化缺少分组名的菜单
        /// </summary>
        public void InitContextMenuWithNoGroupName()
        {
            // Clears the current instance in place, as InitContextMenu does, so repeated calls do
            // not stack entries.
            ContextMenuList.Clear();
            Object icon = null;
            // Only the add entry is wired, so RenameGroupCommandExecute and
            // DeleteGroupCommandExecute are never called from this menu.
            AddContextMenuItem("新增分组", icon, InsertGroupCommandExecute);
        }

        #region 菜单执行命令

        /// <summary>
        /// 新增分组
        /// </summary>
        public Action<object> InsertGroupCommandExecute { get; set; }

        /// <summary>
        /// 重命名分组
        /// </summary>
        public Action<object> RenameGroupCommandExecute { get; set; }

        /// <summary>
        /// 删除分组
        /// </summary>
        public Action<object> DeleteGroupCommandExecute { get; set; }

        #endregion
    }
}
