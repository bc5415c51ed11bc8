/*
 * Code-behind for the call-record import setting that fills in the year; the constructor only
 * loads the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 话单导入设置：补全年份
    /// </summary>
    public partial class PhoneImportSettingView : UserControl
    {
        public PhoneImportSettingView()
        {
            InitializeComponent();
        }
    }
}
