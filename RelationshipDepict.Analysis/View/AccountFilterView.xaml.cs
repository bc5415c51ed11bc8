/*
 * Code-behind for a user control that only loads its XAML content when it is constructed.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AccountFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountFilterView : UserControl
    {
        public AccountFilterView()
        {
            InitializeComponent();
        }
    }
}
