/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 特服号重复数据
    /// </summary>
    public partial class TeFuHaoDataView : UserControl
    {
        public TeFuHaoDataView()
        {
            InitializeComponent();
        }
    }
}
