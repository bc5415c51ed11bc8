using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.CustomImport.View
{
    /// <summary>
    /// CustomImportMapFieldView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomImportMapFieldView : UserControl
    {
        public CustomImportMapFieldView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The node or link clicked on the diagram becomes the item whose properties are mapped.
        /// </summary>
        private void Diagram_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is CustomImportMapFieldViewModel vm)
            {
                vm.SelectedDiagramItem = diagram.SelectedItem as ItemViewModelBase;
            }
        }
    }
}
