/*
 * Code-behind for the custom archive view, which only loads its XAML layout through
 * InitializeComponent and defines no view model or logic of its own.
 */
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Interface;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram.Object;
using Miverio.IA.Client.Controls.Attachment;
using Newtonsoft.Json;
using Miverio.IA.Infrastructure.Core;
using System.Windows;

namespace RelationshipDepict.Diagram.Archives
{
    public partial class AddCustomArchivesView : UserControl
    {
        public AddCustomArchivesView()
        {
            InitializeComponent();
        }
    }
}
