using System.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 目标愿景主页
    /// </summary>
    public partial class DiagramMainView : UserControl
    {
        public DiagramMainView()
        {
            InitializeComponent();
        }
    }
}
