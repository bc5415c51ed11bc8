/*
 * Code-behind for a user control that moves its hosting window vertically when a radio button
 * changes and shows the typed character count of a text box.
 */
using System.Windows.Controls;
using System.Windows;
using EvroNix.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    public partial class ReleaseUpdateNewView : UserControl
    {
        public ReleaseUpdateNewView()
        {
            InitializeComponent();
        }



        /// <summary>
        /// 选择Left或者Right
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // 是否开启二次反馈
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                // Telerik's ParentOfType walks up the visual tree to find the enclosing Window.
                var window = this.ParentOfType<Window>();
                // Checked puts the window's top edge at 160 device-independent pixels; otherwise
                // it drops 52 pixels to 212.
                if (rb.IsChecked == true)
                {
                    window.Top = 160;
                }
                else
                {
                    window.Top = 212;
                }
                this.UpdateLayout();
            }

        }

        /// <summary>
        /// 获取输入的反馈说明的字数
        /// </summary>
        private void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same count as ReleaseNewView, in UTF-16 code units.
            lblRemarkLength.Text = (sender as TextBox).Text.Length.ToString();
        }
    }
}
