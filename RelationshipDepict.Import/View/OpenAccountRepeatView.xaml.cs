/*
 * Code-behind for the window listing duplicate account-opening rows; the constructor only loads
 * the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 银行开户重复数据
    /// </summary>
    public partial class OpenAccountRepeatView : UserControl
    {
        public OpenAccountRepeatView()
        {
            InitializeComponent();
        }
    }
}
