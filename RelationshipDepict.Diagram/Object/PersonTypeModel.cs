using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 人员类型选项
    /// </summary>
    public class PersonTypeModel : ViewModelBase
    {
        /// <summary>
        /// 类型 Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string TypeName { get; set; }

        private bool _IsChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }
    }
}
