/*
 * Code-behind for the template management view; when lstType finishes loading its first item is
 * selected, so a template type is active from the start.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// TemplateManageView.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateManageView : UserControl
    {
        public TemplateManageView()
        {
            InitializeComponent();

        }


        private void LstType_Loaded(object sender, RoutedEventArgs e)
        {
            lstType.SelectedIndex = 0;
        }
    }
}
