/*
 * Code-behind that only loads the view's markup; the grid it shows is built by
 * AutoGenerateGridViewModel, whose registration attribute names this view.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 自动生成Gridview界面
    /// </summary>
    public partial class AutoGenerateGridView : System.Windows.Controls.UserControl
    {
        public AutoGenerateGridView()
        {
            InitializeComponent();
        }


    }
}
