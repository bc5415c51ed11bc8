/*
 * Code-behind for the window listing duplicate bank transactions; the constructor only loads the
 * XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 银行重复交易流水
    /// </summary>
    public partial class BankRepeatView : UserControl
    {
        public BankRepeatView()
        {
            InitializeComponent();
        }
    }
}
