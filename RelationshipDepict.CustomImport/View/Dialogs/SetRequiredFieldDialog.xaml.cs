/*
 * Supplies the required-field dialog view, which only loads its XAML in the constructor and
 * registers no view model.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SetRequiredFieldDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SetRequiredFieldDialog : UserControl
    {
        public SetRequiredFieldDialog()
        {
            InitializeComponent();
        }
    }
}
