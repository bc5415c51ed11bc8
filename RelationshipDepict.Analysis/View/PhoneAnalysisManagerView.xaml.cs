/*
 * Code-behind that constructs a XAML-defined user control and contains no logic of its own.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// PhoneAnalysisManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneAnalysisManagerView : UserControl
    {
        public PhoneAnalysisManagerView()
        {
            InitializeComponent();
        }
    }
}
