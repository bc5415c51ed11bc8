/*
 * User control code-behind. The constructor just builds the content declared in the matching XAML.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AddPersonCompanyMappingView.xaml 的交互逻辑
    /// </summary>
    public partial class AddPersonCompanyMappingView : UserControl
    {
        public AddPersonCompanyMappingView()
        {
            InitializeComponent();
        }
    }
}
