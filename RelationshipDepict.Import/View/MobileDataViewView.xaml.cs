/*
 * Code-behind for the window listing duplicate call records; the constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 话单重复数据
    /// </summary>
    public partial class MobileDataViewView : UserControl
    {
        public MobileDataViewView()
        {
            InitializeComponent();
        }
    }
}
