/*
 * Code-behind for the organisation chart view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 组织架构图界面
    /// </summary>
    public partial class OrganizeDiagramView : UserControl
    {
        public OrganizeDiagramView()
        {
            InitializeComponent();
        }
    }
}
