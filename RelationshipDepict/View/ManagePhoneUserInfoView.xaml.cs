/*
 * Code-behind for the phone user info view: pressing Enter in a text box runs the command stored
 * in that box's Tag.
 */
using System.Windows.Controls;
using Miverio.IA.Client.Controls;
using System.Windows.Input;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 手机用户资料
    /// </summary>
    public partial class ManagePhoneUserInfoView : UserControl
    {
        public ManagePhoneUserInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This preview handler sees Enter before the TextBox itself does. The command receives
        /// true as its parameter, and nothing runs when Tag holds no ICommand.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ICommand sc = (sender as TextBox).Tag as ICommand;
                if (sc != null)
                {
                    sc.Execute(true);
                }
            }
        }
    }
}
