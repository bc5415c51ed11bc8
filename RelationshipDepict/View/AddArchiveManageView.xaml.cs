/*
 * Code-behind for the add-archive user control; its constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// AddArchiveManageView.xaml 的交互逻辑
    /// </summary>
    public partial class AddArchiveManageView : UserControl
    {
        public AddArchiveManageView()
        {
            InitializeComponent();
        }
    }
}
