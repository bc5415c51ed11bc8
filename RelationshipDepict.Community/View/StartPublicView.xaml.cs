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
                    // The caret sits just after the newest characters, so the excess before it is
                    // removed; near position 0 the first characters go instead.
                    int excess = txtBox.Text.Length - 36;
                    int length = txtBox.SelectionStart - excess;
                    if (length < 0)
                    {
                        length = 0;
                    }
                    // Assigning Text raises TextChanged again, but the whole excess is dropped in
                    // one pass so the name is already back to 36; an over-long paste
                    // is trimmed from its end.
                    txtBox.Text = txtBox.Text.Remove(length, excess);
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
                int excess = txtBox.Text.Length - 300;
                int length = txtBox.SelectionStart - excess;
                if (length < 0)
                {
                    length = 0;
                }
                txtBox.Text = txtBox.Text.Remove(length, excess);
                txtBox.SelectionStart = length;
            }
        }
    }
}
