using System.Windows.Controls;

namespace Miverio.IA.Client.Controls.Tag.View
{
    /// <summary>
    /// AddTagManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class AddTagManagerView : UserControl
    {
        /// <summary>
        /// AddTagManagerView.xaml 的交互逻辑
        /// </summary>
        public AddTagManagerView()
        {
            // The XAML holds three radio buttons for the tag categories.
            this.InitializeComponent();

        }
    }
}
