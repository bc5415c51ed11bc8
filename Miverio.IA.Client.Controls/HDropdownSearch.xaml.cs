/*
 * A user control for picking a leaf of a SimpleTreeNode tree, either by browsing a tree view or by
 * typing into a search box. Typing non-blank text opens the popup and fills the ListData list with
 * every leaf whose name contains the text. SetDataFrameVisibility then shows the list if it has
 * items and the tree if it does not. Picking an item in either view sets SelectedTreeNode, writes
 * its name into the search box and closes the popup. The handlers find SearchBox, PopupFrame,
 * ListData, TreeData and DropDownButton by name from the sender, so the markup must keep those
 * names.
 */
using Miverio.IA.LogService.LogLocal;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 树展开的下拉列表框
    /// </summary>
    public partial class HDropdownSearch : UserControl
    {
        /// <summary>
        /// Root that GetSearchResultFromTree starts from on every keystroke, so it must be set
        /// before the user types into the search box.
        /// </summary>
        public SimpleTreeNode Tree
        {
            get { return (SimpleTreeNode)GetValue(TreeProperty); }
            set { SetValue(TreeProperty, value); }
        }

        public static readonly DependencyProperty TreeProperty =
            DependencyProperty.Register("Tree", typeof(SimpleTreeNode), typeof(HDropdownSearch));

        /// <summary>
        /// Set only by the two selection handlers; the tree handler can also set it to null when
        /// the tree's selection is cleared.
        /// </summary>
        public SimpleTreeNode SelectedTreeNode
        {
            get { return (SimpleTreeNode)GetValue(SelectedTreeNodeProperty); }
            set { SetValue(SelectedTreeNodeProperty, value); }
        }

        public static readonly DependencyProperty SelectedTreeNodeProperty =
            DependencyProperty.Register("SelectedTreeNode", typeof(SimpleTreeNode), typeof(HDropdownSearch));

        public HDropdownSearch()
        {
            // These two settings are application-wide, so they change every Telerik control in the
            // application, not only this one. They come before InitializeComponent so the theme is
            // already in place when the markup's Telerik controls are built.
            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.Windows8Theme();
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.AccentColor =
    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#56a4e5");
            this.InitializeComponent();
        }

        private void ListData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox listbox = sender as ListBox;
                // Reacts only to exactly one selected item. When GetSearchData clears the list,
                // the selection drops to zero and nothing happens here.
                if (listbox.SelectedItems.Count == 1)
                {
                    // Writing the name into SearchBox raises SearchBox_TextChanged, which reopens
                    // the popup and searches again for that name. Closing the popup after that
                    // step is what leaves it shut.
                    this.SelectedTreeNode = listbox.SelectedItems[0] as SimpleTreeNode;
                    (listbox.FindName("SearchBox") as TextBox).Text = this.SelectedTreeNode.Name;
                    (listbox.FindName("PopupFrame") as Popup).IsOpen = false;
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so a failed selection leaves the control as it
                // was.
                LogLocalFactory.LogError(ex.Message, ex);
            }

        }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton dropDownButton = sender as ToggleButton;
            Popup popup = dropDownButton.FindName("PopupFrame") as Popup;
            popup.IsOpen = !popup.IsOpen;
            // Passing the button makes the next step read ListData and TreeData through it: the
            // list shows if earlier results remain, otherwise the tree shows.
            this.SetDataFrameVisibility(null, dropDownButton);
        }

        private void TreeData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Telerik.Windows.Controls.RadTreeView treeView = sender as Telerik.Windows.Controls.RadTreeView;
                if (treeView != null)
                {
                    SimpleTreeNode selectedTreeNode = treeView.SelectedItem as SimpleTreeNode;
                    // Nodes that have children are ignored: the popup stays open and
                    // SelectedTreeNode is unchanged, so only leaves can be chosen.
                    if (selectedTreeNode != null && selectedTreeNode.Children.Count > 0)
                    {
                        return;
                    }
                    this.SelectedTreeNode = selectedTreeNode;
                    if (this.SelectedTreeNode != null)
                    {
                        (treeView.FindName("SearchBox") as TextBox).Text = this.SelectedTreeNode.Name;
                    }
                    else
                    {
                        // The text is cleared only while the tree is visible. While the search
                        // list is showing, the typed text is kept.
                        if (treeView.Visibility == Visibility.Visible)
                        {
                            (treeView.FindName("SearchBox") as TextBox).Text = string.Empty;
                        }
                    }
                    (treeView.FindName("PopupFrame") as Popup).IsOpen = false;
                }
            }
            catch (System.Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox txtbox = sender as TextBox;
                if (txtbox == null)
                {
                    return;
                }
                Popup popup = txtbox.FindName("PopupFrame") as Popup;
                // Blank or whitespace-only text empties the results and brings the tree back. The
                // popup's open state is not changed here.
                if (string.IsNullOrWhiteSpace(txtbox.Text))
                {
                    ListBox listbox = txtbox.FindName("ListData") as ListBox;
                    if (listbox != null && listbox.Items.Count > 0)
                    {
                        listbox.Items.Clear();
                    }
                    ToggleButton dropDownButton = txtbox.FindName("DropDownButton") as ToggleButton;
                    SetDataFrameVisibility(null, dropDownButton);
                }
                else
                {
                    // Non-blank text opens the popup and rebuilds the results. The list replaces
                    // the tree only if at least one leaf matched.
                    popup.IsOpen = true;
                    this.GetSearchData(txtbox);
                    this.SetDataFrameVisibility(txtbox, null);
                }
            }
            catch (System.Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
            }
        }

        private void GetSearchData(TextBox textbox)
        {
            ListBox listbox = textbox.FindName("ListData") as ListBox;
            // The list is rebuilt from scratch on each call, so results never build up across
            // keystrokes.
            listbox.Items.Clear();
            List<SimpleTreeNode> searchResult = new List<SimpleTreeNode>();
            this.GetSearchResultFromTree(textbox.Text, this.Tree, ref searchResult);
            if (searchResult.Count > 0)
            {
                foreach (SimpleTreeNode node in searchResult)
                {
                    listbox.Items.Add(node);
                }
            }
        }

        private void GetSearchResultFromTree(string keyword, SimpleTreeNode currentNode, ref List<SimpleTreeNode> searchResult)
        {
            // Matching uses string.Contains, which is case-sensitive and ordinal. Only leaves are
            // added, in depth-first order. Example: for "Pump", a leaf "Pump A" under a parent
            // "Pumps" is added but the parent is not; a leaf named "pump" is not added.
            if (currentNode.Name.Contains(keyword) && currentNode.Children.Count == 0)
            {
                searchResult.Add(currentNode);
            }
            if (currentNode.Children.Count > 0)
            {
                foreach (SimpleTreeNode node in currentNode.Children)
                {
                    this.GetSearchResultFromTree(keyword, node, ref searchResult);
                }
            }
        }

        private void SetDataFrameVisibility(TextBox textBox, ToggleButton toggleButton)
        {
            ListBox listbox = null;
            Telerik.Windows.Controls.RadTreeView treeView = null;
            // The text box takes priority when both arguments are given.
            if (textBox != null)
            {
                listbox = textBox.FindName("ListData") as ListBox;
                treeView = textBox.FindName("TreeData") as Telerik.Windows.Controls.RadTreeView;
            }
            else if (toggleButton != null)
            {
                listbox = toggleButton.FindName("ListData") as ListBox;
                treeView = toggleButton.FindName("TreeData") as Telerik.Windows.Controls.RadTreeView;
            }

            // Hidden rather than Collapsed, so the unseen view keeps its layout space.
            if (listbox.Items.Count > 0)
            {
                listbox.Visibility = Visibility.Visible;
                if (treeView != null)
                {
                    treeView.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (treeView != null)
                {
                    treeView.Visibility = Visibility.Visible;
                }
                listbox.Visibility = Visibility.Hidden;
            }

        }
    }
}
