/*
 * Code-behind for the add-column dialog; the constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 添加列映射
    /// </summary>
    public partial class AddMapCellView : UserControl
    {
        public AddMapCellView()
        {
            InitializeComponent();
        }
    }
}
