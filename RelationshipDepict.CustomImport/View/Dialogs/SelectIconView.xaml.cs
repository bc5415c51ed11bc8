/*
 * Keeps the icon picker's lists in view. Selecting an icon scrolls it into sight, and selecting a
 * group scrolls the icon list to the first icon in that group.
 */
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls;
using Path = System.IO.Path;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SelectIconView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectIconView : UserControl
    {
        public SelectIconView()
        {
            this.InitializeComponent();
        }
        private void lstIcon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The layout is refreshed first so the list is current before ScrollIntoView runs.
            lstIcon.UpdateLayout();
            if (lstIcon.SelectedItem != null)
            {
                this.lstIcon.ScrollIntoView(lstIcon.SelectedItem);
            }
        }
        private void lstGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var group = lstGroup.SelectedItem;
            if (group is GroupModel grpModel)
            {
                // Nothing happens unless the icon list is bound to a non-empty
                // ObservableCollection<IconModel>.
                if (lstIcon.ItemsSource is ObservableCollection<IconModel> items && items.Count > 0)
                {
                    // Picks the first icon in collection order whose Group equals the selected
                    // group's Name.
                    var icon = items.FirstOrDefault(t => t.Group == grpModel.Name);
                    if (icon != null)
                    {
                        this.lstIcon.ScrollIntoView(icon);
                    }
                }
            }
        }
    }
}
