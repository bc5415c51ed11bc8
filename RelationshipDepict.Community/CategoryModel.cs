/*
 * Holds one node of a category tree for data binding: a name, its own id, its parent's id, a
 * checked flag and a list of child nodes of the same type. Setting the name, parent id or checked
 * flag raises a change notification through the base view model, but setting Id or Childs does
 * not.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Community
{
    public class CategoryModel : ViewModelBase
    {



        private string _name;
        /// <summary>
        /// 标题
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // The notification is raised on every set, even when the new value equals the old
                // one.
                OnPropertyChanged("Name");
            }
        }

        private string _parentId;

        /// <summary>
        /// 父级 Id
        /// </summary>
        public string ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                _parentId = value;
                OnPropertyChanged("ParentId");
            }
        }

        /// <summary>
        /// 标题标识
        /// </summary>
        public string Id { get; set; }

        private bool _isCheckedShow;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsCheckedShow
        {
            get
            {
                return _isCheckedShow;
            }
            set
            {
                _isCheckedShow = value;
                OnPropertyChanged("IsCheckedShow");
            }
        }

        /// <summary>
        /// 二级菜单
        /// </summary>
        public List<CategoryModel> Childs { get; set; }

    }
}
