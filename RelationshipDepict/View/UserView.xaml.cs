/*
 * Code-behind for the user panel view; it only loads the control's XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 用户面板（UserViewModel）：登录、用户信息、产品/版本/购买信息、反馈；主页承载
    /// </summary>
    public partial class UserView : UserControl
    {
        public UserView()
        {
            InitializeComponent();
        }
    }
}
