/*
 * Represents one phone-number tab in phone analysis management. The element Id and tab name are
 * plain properties. IsSelected raises PropertyChanged so that bound views follow the selection. A
 * command opens the rival analysis for the number.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 电话分析管理：一个电话号码的页签
    /// </summary>
    public class PhoneTabItem : ViewModelBase
    {
        /// <summary>
        /// 电话元素Id
        /// </summary>
        public string EId { get; set; }

        /// <summary>
        /// 页签名称（电话号码）
        /// </summary>
        public string CurrentTabName { get; set; }

        private bool _IsSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 打开该号码的对手分析
        /// </summary>
        public DelegateCommand NaviAccountportaitRivalCommand { get; set; }
    }
}
