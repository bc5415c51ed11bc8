/*
 * WPF user control code-behind whose layout and behavior come entirely from its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// ShowWXBillDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowWXBillDetailView : UserControl
    {
        public ShowWXBillDetailView()
        {
            // Loads the XAML tree; named elements stay null before this.
            InitializeComponent();
        }
        
    }
}
