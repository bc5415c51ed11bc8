/*
 * User control whose constructor only calls InitializeComponent to build the layout declared in
 * its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// PhoneportaitReportFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneportaitReportFilterView : UserControl
    {
        public PhoneportaitReportFilterView()
        {
            InitializeComponent();
        }
    }
}
