/*
 * Code-behind for the window listing duplicate person rows; the constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 人员重复数据
    /// </summary>
    public partial class PersonDataView : UserControl
    {
        public PersonDataView()
        {
            InitializeComponent();
        }
    }
}
