/*
 * Code-behind for the diagram view: pressing Enter in a text box runs the command held in that
 * box's Tag, and two handlers swap the stacking order of two grids so the panel opened last sits
 * on top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// RelationDiagramView.xaml 的交互逻辑
    /// </summary>
    public partial class RelationDiagramView : UserControl
    {
        public RelationDiagramView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 按下Enter键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox txt = sender as TextBox;
                // The command comes from Tag, so a box whose Tag holds no ICommand ignores Enter.
                ICommand command = txt.Tag as ICommand;
                if (command != null)
                {
                    // Runs with a null parameter and does not consult CanExecute first.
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
            // The higher index draws in front, so the target-object grid covers the tool grid
            // where they overlap.
            Canvas.SetZIndex(grid_targetObj, 2);
            Canvas.SetZIndex(grid_tool, 1);
        }

        private void diagramThumbnail_ExpanedChanged(object sender, RoutedEventArgs arg2)
        {
            // This reverses the order set when the target object is checked.
            Canvas.SetZIndex(grid_targetObj, 1);
            Canvas.SetZIndex(grid_tool, 2);
        }
    }
}
