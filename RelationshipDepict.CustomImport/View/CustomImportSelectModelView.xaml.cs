/*
 * Code-behind of the model-selection step; the constructor only loads its XAML, and state lives in
 * CustomImportSelectModelViewModel.
 */
using System.Windows.Controls;

namespace RelationshipDepict.CustomImport.View
{
    /// <summary>
    /// CustomImportSelectModelView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomImportSelectModelView : UserControl
    {
        public CustomImportSelectModelView()
        {
            InitializeComponent();
        }
    }
}
