/*
 * Code-behind for the bank account list view; it only loads the control's XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// ManageBankAccountInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class ManageBankAccountInfoView : UserControl
    {
        public ManageBankAccountInfoView()
        {
            InitializeComponent();
        }
    }
}
