/*
 * Code-behind for a user control whose only logic writes the live character count of a text box
 * into lblRemarkLength as the user types.
 */
using System.Windows.Controls;
using System.Windows;
using EvroNix.Controls;

namespace RelationshipDepict.ThinkingMap
{
    public partial class ReleaseNewView : UserControl
    {
        public ReleaseNewView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取输入的反馈说明的字数
        /// </summary>
        private void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Length counts UTF-16 code units, so characters outside the Basic Multilingual Plane
            // count as two.
            lblRemarkLength.Text = (sender as TextBox).Text.Length.ToString();
        }
    }
}
