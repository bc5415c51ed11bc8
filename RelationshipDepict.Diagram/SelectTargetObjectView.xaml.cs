/*
 * Code-behind that only loads the XAML of the target selection view.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 选择分析目标界面
    /// </summary>
    public partial class SelectTargetObjectView : UserControl
    {
        public SelectTargetObjectView()
        {
            InitializeComponent();
        }
    }
}
