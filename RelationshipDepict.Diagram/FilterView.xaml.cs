/*
 * Code-behind that tells FilterViewModel which grid's items are currently in use. On load this is
 * the person grid, and after that it is whichever grid a clicked menu button's tab selects. Both
 * handlers swallow every exception, so a missing or wrong-typed DataContext or Tag leaves
 * CurrentItems as it was.
 */
using Miverio.IA.Client.Controls;
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    public partial class FilterView : UserControl
    {
        public FilterView()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no view model attached yet, the handler stops here, and CurrentItems stays
                // unset until a menu button is clicked.
                if (this.DataContext == null)
                {
                    return;
                }

                (this.DataContext as FilterViewModel).CurrentItems = pGrid.Items;
            }
            catch (Exception)
            {
            }
        }
        private void BtnMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FilterViewModel vmRoot = this.DataContext as FilterViewModel;
                // The menu type is read from the TabMenuModel held in the clicked button's Tag;
                // for example, a MenuType of "Company" points CurrentItems at companyGrid's items.
                string sMenuType = ((sender as System.Windows.Controls.Button).Tag as TabMenuModel).MenuType;
                // A menu type not listed here matches no case and leaves CurrentItems unchanged.
                switch (sMenuType)
                {
                    case "Person":
                        vmRoot.CurrentItems = pGrid.Items;
                        break;
                    case "Company":
                        vmRoot.CurrentItems = companyGrid.Items;
                        break;
                    case "Mobile":
                        vmRoot.CurrentItems = mobileGrid.Items;
                        break;
                    case "Account":
                        vmRoot.CurrentItems = accountGrid.Items;
                        break;
                    case "Place":
                        vmRoot.CurrentItems = placeGrid.Items;
                        break;
                }                           
            }
            catch (Exception)
            {
            }
        }
       

     
    }
}
