/*
 * Code-behind for the window listing imported duplicate person rows; the constructor only loads
 * the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 导入的重复人员数据
    /// </summary>
    public partial class PersonForThinkDataView : UserControl
    {
        public PersonForThinkDataView()
        {
            InitializeComponent();
        }
    }
}
