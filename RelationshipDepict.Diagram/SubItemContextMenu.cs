/*
 * Bindable node of a context-menu tree. Each entry has a name, an optional icon object, a click
 * command and a list of child entries, and raises change notices when the name, icon or children
 * are replaced.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public class SubItemContextMenu : ViewModelBase
    {
        #region ====SubItemContextMenu====
        public SubItemContextMenu()
        {
        }

        private string _name;
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// 菜单点击命令
        /// </summary>
        public ICommand ClickCommand { get; set; }

        /// <summary>
        /// Replacing the list raises a notice, but adding to or removing from the existing List
        /// does not. The UI only sees a change when a new list is assigned.
        /// </summary>
        private List<SubItemContextMenu> _Childs;
        /// <summary>
        /// 子菜单集合
        /// </summary>
        public List<SubItemContextMenu> Childs
        {
            get { return _Childs; }
            set
            {
                _Childs = value;
                OnPropertyChanged(() => Childs);
            }
        }

        private object _icon;
        public object Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged(() => Icon);
            }
        }
        #endregion
    }
}
