/*
 * Hosts the XAML layout for the import record window. Its constructor does nothing beyond
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// ImportFileInfoDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class ImportFileInfoDetailView : UserControl
    {
        public ImportFileInfoDetailView()
        {
            InitializeComponent();
        }
    }
}
