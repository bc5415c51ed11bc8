/*
 * Handles a WPF diagram view's events: Return runs a command, and two grids swap their z-index
 * order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RelationshipDepict.ThinkingMap
{
	public partial class RelationDiagramView : UserControl
	{
		public RelationDiagramView()
		{
			InitializeComponent();
		}

		private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// The command comes from the text box's Tag, so a box without one does nothing on
				// Return.
				var command = (sender as TextBox).Tag as ICommand;
				if (command != null)
				{
					command.Execute(null);
				}
			}
		}

		private void TargetObjectView_Close_Click(object sender, RoutedEventArgs e)
		{
			targetobj.IsChecked = false;
		}

		private void targetobj_Checked(object sender, RoutedEventArgs e)
		{
			// Putting the target-object grid above the tool grid brings it to the front; the
			// thumbnail handler reverses this.
			Panel.SetZIndex(grid_targetObj, 2);
			Panel.SetZIndex(grid_tool, 1);
			txt.Focus();
		}

		private void diagramThumbnail_ExpanedChanged(object sender, RoutedEventArgs arg2)
		{
			Panel.SetZIndex(grid_targetObj, 1);
			Panel.SetZIndex(grid_tool, 2);
		}

		private void targetobj_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				// Marking Space handled keeps later handlers of this KeyDown from acting on it.
				e.Handled = true;
				return;
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			txt.Focus();
		}
	}
}
