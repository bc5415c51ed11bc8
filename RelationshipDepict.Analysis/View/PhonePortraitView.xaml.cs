/*
 * Code-behind for the phone portrait user control, the view registered for PhonePortraitViewModel;
 * its constructor only loads the XAML-defined content.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Interaction logic for PhonePortraitView.xaml
    /// </summary>
    public partial class PhonePortraitView : UserControl
    {
        public PhonePortraitView()
        {
            InitializeComponent();
        }
    }
}
