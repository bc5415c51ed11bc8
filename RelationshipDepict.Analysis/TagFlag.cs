using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 标签筛选项
    /// </summary>
    public class TagFlag : ViewModelBase
    {
        private bool _IsChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 标签类型
        /// </summary>
        public TagFlagType TypeName { get; set; }

        /// <summary>
        /// 筛选值
        /// </summary>
        public string Value { get; set; }
    }
}
