/*
 * Code-behind for a WPF user control whose whole content is declared in the paired XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// AccountFastInOutFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountFastInOutFilterView : UserControl
    {
        public AccountFastInOutFilterView()
        {
            // Builds the elements declared in XAML; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
