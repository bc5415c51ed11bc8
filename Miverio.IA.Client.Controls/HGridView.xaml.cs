/*
 * Grid that applies the shared MiverioGridViewStyle when the resource exists and, on a left
 * double-click, shows a cell's full value in an HTipTextBox popup placed to its right. The open
 * popup is kept in Popup. radGridView_PreviewMouseDown closes it, and the Unloaded handler calls
 * that same method so no popup stays open after the grid leaves the tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// HGridView.xaml 的交互逻辑
    /// 
    /// 统一GridView样式
    /// </summary>
    public partial class HGridView : Telerik.Windows.Controls.RadGridView
    {
        private bool _isLoaded = false;

        public HGridView()
        {
            this.InitializeComponent();
            // TryFindResource returns null for a missing key, so without that resource the grid
            // keeps its own default style.
            var gridViewStyle = Application.Current.TryFindResource("MiverioGridViewStyle") as Style;
            //设置统一样式
            if (gridViewStyle != null)
            {
                this.Style = gridViewStyle;
            }

            this.Unloaded += HGridView_Unloaded;
        }

        private void HGridView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Passing nulls is possible because the handler reads neither argument.
            radGridView_PreviewMouseDown(null, null);
        }

        public HTipTextBox Popup
        {
            get;
            set;
        }

        private void radGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click while the right button is held does nothing and leaves the event
            // unhandled.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }

            DependencyObject element = e.OriginalSource as DependencyObject;

            if (element != null)
            {
                Telerik.Windows.Controls.GridView.GridViewCell cell = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Telerik.Windows.Controls.GridView.GridViewCell>(element);

                // A click outside any cell, or on a cell whose value is null, opens no popup, but
                // the event is still marked handled below.
                if (cell != null && cell.Value != null)
                {
                    // Each qualifying double-click creates a new popup and stores it in Popup,
                    // replacing the previous reference.
                    Popup = new HTipTextBox
                    {
                        AllowsTransparency = true,
                        StaysOpen = true,
                        MaxHeight = 400,
                        Placement = PlacementMode.Right,
                        PlacementTarget = cell,
                        Text = cell.Value.ToString(),
                        IsOpen = true,
                        Topmost = true
                    };
                }
            }
            e.Handled = true;
        }

        private void radGridView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Popup != null && Popup.IsOpen)
            {
                Popup.IsOpen = false;
                Popup.Topmost = false;
            }
        }
    }
}
