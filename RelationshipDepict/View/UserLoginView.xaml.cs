/*
 * Code-behind for the login view; it only loads the control's XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 登录界面：显示登录服务推入的内容（内嵌的登录页）
    /// </summary>
    public partial class UserLoginView : UserControl
    {
        public UserLoginView()
        {
            InitializeComponent();
        }
    }
}
