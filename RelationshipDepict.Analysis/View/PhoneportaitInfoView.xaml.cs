/*
 * Code-behind for the phone profile view. The constructor sets both pie charts to show
 * value-and-percent labels. Mouse handlers show or hide edit buttons on hover: a StackPanel's
 * "btnChange" appears only while its Tag is empty, and btnUpdate hides over comma-separated text.
 */
using Miverio.IA.Client.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.ChartView;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// PhoneportaitInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneportaitInfoView : UserControl
    {
        public PhoneportaitInfoView()
        {
            InitializeComponent();

            // Each chart gets its own strategy instance with the same display mode, so every slice
            // label shows its value and its share of the total.
            this.PieChart2.SmartLabelsStrategy = new PieChartSmartLabelsStrategy
            {
                DisplayMode = PieChartLabelsDisplayMode.ValueAndPercent
            };

            this.PieChart.SmartLabelsStrategy = new PieChartSmartLabelsStrategy
            {
                DisplayMode = PieChartLabelsDisplayMode.ValueAndPercent
            };
        }


        /// <summary>
        /// Returns without setting e.Handled, so the click keeps routing as if no handler were
        /// attached.
        /// </summary>
        private void SelectableTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            return;
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var panel = sender as StackPanel;
            if(panel != null)
            {
                // FindName searches the panel's name scope; if the element is missing or is not a
                // Button, visibility is left as it was.
                var btn = panel.FindName("btnChange");
                if(btn != null)
                {
                    var button = btn as Button;
                    if(button != null)
                    {
                        // A non-empty Tag keeps the button hidden even on hover. For example, Tag
                        // "1" leads to Collapsed.
                        if (button.Tag == null || button.Tag.ToString() == "")
                        {
                            button.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            button.Visibility = Visibility.Collapsed;
                        }
                        
                    }
                }
            }
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var panel = sender as StackPanel;
            if (panel != null)
            {
                var btn = panel.FindName("btnChange");
                if (btn != null)
                {
                    var button = btn as Button;
                    if (button != null)
                    {
                        button.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void SelectableTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            ///特殊处理归属机构
            var originalSource = e.Source as SelectableTextBlock;
            var text = ((TextBlock)originalSource)?.Text;
            // If the source is not a SelectableTextBlock, text is null and the comparison is
            // false, so the button is shown. "A,B" splits into 2 parts and hides it; "A" gives 1
            // part and shows it.
            if(text?.Split(',').Length > 1)
            {
                btnUpdate.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnUpdate.Visibility = Visibility.Visible;
            }
        }

        private void btnUpdate_MouseLeave(object sender, MouseEventArgs e)
        {
            btnUpdate.Visibility = Visibility.Collapsed;
        }
    }
}
