/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 财付通注册重复数据
    /// </summary>
    public partial class WXRegRepeatView : UserControl
    {
        public WXRegRepeatView()
        {
            InitializeComponent();
        }
    }
}
