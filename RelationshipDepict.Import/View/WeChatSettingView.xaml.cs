/*
 * Code-behind for a settings user control whose constructor only loads the layout defined in its
 * XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 微信导入设置：关联第三方流水的金额和时间偏差
    /// </summary>
    public partial class WeChatSettingView : UserControl
    {
        public WeChatSettingView()
        {
            InitializeComponent();
        }
    }
}
