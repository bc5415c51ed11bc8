/*
 * Code-behind for a user control whose only work is building its XAML-declared content in the
 * constructor.
 */
using RelationshipDepict.Dto;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Controls;
using Miverio.IA.Infrastructure.Core;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using System.Windows;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.View
{
    public partial class ManageCallAttributionView : UserControl
    {
        public ManageCallAttributionView()
        {
            InitializeComponent();
        }
    }

}
