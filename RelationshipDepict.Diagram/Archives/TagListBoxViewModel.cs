/*
 * Backs a tag list shown in an archive: the tags, their task, the kind of object tagged, and
 * whether editing is allowed. TagList and CanEdit notify the view when replaced. TaskId and
 * TagType do not, so changes to them after binding are not shown.
 */
using RelationshipDepict.Diagram.Object;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 档案中的标签列表
    /// </summary>
    public class TagListBoxViewModel : ViewModelBase
    {
        private ObservableCollection<TagTitleAplyViewModel> _TagList;
        /// <summary>
        /// 标签
        /// </summary>
        public ObservableCollection<TagTitleAplyViewModel> TagList
        {
            get { return _TagList; }
            set { _TagList = value; OnPropertyChanged("TagList"); }
        }

        public string TaskId { get; set; }

        /// <summary>
        /// 标签所属对象类型
        /// </summary>
        public TagTypeEnum TagType { get; set; }

        private bool _CanEdit;
        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool CanEdit
        {
            get { return _CanEdit; }
            set { _CanEdit = value; OnPropertyChanged("CanEdit"); }
        }
    }
}
