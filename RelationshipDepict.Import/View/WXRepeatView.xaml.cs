/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 微信重复交易流水
    /// </summary>
    public partial class WXRepeatView : UserControl
    {
        public WXRepeatView()
        {
            InitializeComponent();
        }
    }
}
