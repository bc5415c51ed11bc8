/*
 * WPF user control code-behind whose layout and behavior come entirely from its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// WeChatPortaitDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class WeChatPortaitDetailView : UserControl
    {
        public WeChatPortaitDetailView()
        {
            // Loads the XAML tree; named elements stay null before this.
            InitializeComponent();
        }

    }
}
