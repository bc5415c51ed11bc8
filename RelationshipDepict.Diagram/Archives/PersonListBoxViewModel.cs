/*
 * Backs the person list inside an organization archive: a bindable list of persons plus hooks for
 * other code to set. No member here invokes ValidateNameEvent, RemoveMemberEvent or
 * EditPersonArchiveCommand. Replacing PersonList raises a notification, but items added to it are
 * reported only by the collection itself.
 */
using RelationshipDepict.Diagram.Object;
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 单位档案中的人员列表
    /// </summary>
    public class PersonListBoxViewModel : ViewModelBase
    {
        private ObservableCollection<PersonInfoModel> _PersonList;
        /// <summary>
        /// 人员
        /// </summary>
        public ObservableCollection<PersonInfoModel> PersonList
        {
            get { return _PersonList; }
            set { _PersonList = value; OnPropertyChanged("PersonList"); }
        }

        public string TaskId { get; set; }

        /// <summary>
        /// 校验人员名称，返回是否可用
        /// </summary>
        public Func<string, bool> ValidateNameEvent;

        /// <summary>
        /// 移除成员
        /// </summary>
        public Action<PersonInfoModel> RemoveMemberEvent;

        /// <summary>
        /// 编辑人员档案
        /// </summary>
        public DelegateCommand EditPersonArchiveCommand { get; set; }
    }
}
