/*
 * Code-behind of the account filter view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 账户筛选界面
    /// </summary>
    public partial class AccountFilterView : UserControl
    {
        public AccountFilterView()
        {
            InitializeComponent();
        }
    }
}
