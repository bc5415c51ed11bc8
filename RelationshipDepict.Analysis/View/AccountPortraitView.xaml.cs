/*
 * Code-behind for the account portrait user control; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using Miverio.IA.Client.Controls;
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Interaction logic for AccountPortraitView.xaml
    /// </summary>
    public partial class AccountPortraitView : UserControl
    {
        public AccountPortraitView()
        {
            InitializeComponent();
        }
    }
}
