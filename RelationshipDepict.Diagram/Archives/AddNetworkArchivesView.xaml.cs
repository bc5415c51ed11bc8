/*
 * Code-behind of the network archive view, which only loads its XAML markup.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 网络档案界面
    /// </summary>
    public partial class AddNetworkArchivesView : UserControl
    {
        public AddNetworkArchivesView()
        {
            InitializeComponent();
        }
    }
}
