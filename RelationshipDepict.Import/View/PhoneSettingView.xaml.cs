/*
 * Code-behind for the call-record recognition and auto-filing settings; the constructor only loads
 * the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 话单导入设置：识别规则和是否自动建档
    /// </summary>
    public partial class PhoneSettingView : UserControl
    {
        public PhoneSettingView()
        {
            InitializeComponent();
        }
    }
}
