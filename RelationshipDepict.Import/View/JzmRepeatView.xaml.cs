/*
 * Code-behind for the window listing duplicate base-station code rows; the constructor only loads
 * the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 基站码重复数据
    /// </summary>
    public partial class JzmRepeatView : UserControl
    {
        public JzmRepeatView()
        {
            InitializeComponent();
        }
    }
}
