/*
 * Builds a small message view from a text string and a Path style supplied by the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// MessageMark.xaml 的交互逻辑
    /// </summary>
    public partial class MessageMark : UserControl
    {
        public MessageMark(string msg,Style pathStyle)
        {
            InitializeComponent();
            this.tbl_content.Text = msg;
            this.path.Style = pathStyle;
        }
    }
}
