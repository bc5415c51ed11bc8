/*
 * Builds the account-opening view from its XAML. It holds no other code.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 开户资料
    /// </summary>
    public partial class ShowOpenAccountView : UserControl
    {
        public ShowOpenAccountView()
        {
            InitializeComponent();
        }
    }
}
