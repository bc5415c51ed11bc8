/*
 * Code-behind for the fund settings user control; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// FundSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class FundSettingsView : UserControl
    {
        public FundSettingsView()
        {
            InitializeComponent();
        }
    }
}
