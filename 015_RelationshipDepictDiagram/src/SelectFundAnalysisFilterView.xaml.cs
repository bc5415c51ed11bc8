using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// SelectFundAnalysisFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFundAnalysisFilterView : UserControl
    {
        /// <summary>
        /// This view has no logic beyond loading its XAML.
        /// </summary>
        public SelectFundAnalysisFilterView()
        {
            this.InitializeComponent();
        }
    }
}
