/*
 * Code-behind for the window listing duplicate phone user-info rows; the constructor only loads
 * the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 手机用户资料重复数据
    /// </summary>
    public partial class PhoneUserInfoRepeatView : UserControl
    {
        public PhoneUserInfoRepeatView()
        {
            InitializeComponent();
        }
    }
}
