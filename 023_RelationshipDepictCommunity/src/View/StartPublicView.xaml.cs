using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Community.View
{
    /// <summary>
    /// StartPublicView.xaml 的交互逻辑
    /// </summary>
    public partial class StartPublicView : UserControl
    {
        public StartPublicView()
        {
            InitializeComponent();
        }

        private void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            var context = this.DataContext as StartPublicViewModel;
            if (context != null)
            {
                //限制文件名
                if ((txtBox.Text).Length > 36)
                {
                    // The caret sits just after the newest character, so that one is removed; at
                    // position 0 the first character goes instead.
                    int length = txtBox.SelectionStart - 1;
                    if (length < 0)
                    {
                        length = 0;
                    }
                    // Assigning Text raises TextChanged again, so each pass drops one more
                    // character before the caret until the name is back to 36; an over-long paste
                    // is trimmed from its end.
                    txtBox.Text = txtBox.Text.Remove(length, 1);
                    // Replacing Text moves the caret, so it is put back.
                    txtBox.SelectionStart = length;
                }
                context.CommunityFileName = txtBox.Text;
                // Runs after storing the name, so the check sees the trimmed text.
                context.CanConfirmMethod();
            }
        }

        private void Describe_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = sender as TextBox;
            //限制描述词
            if ((txtBox.Text).Length > 300)
            {
                int length = txtBox.SelectionStart - 1;
                if (length < 0)
                {
                    length = 0;
                }
                txtBox.Text = txtBox.Text.Remove(length, 1);
                txtBox.SelectionStart = length;
            }
        }
    }
}
