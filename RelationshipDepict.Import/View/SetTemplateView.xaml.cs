using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 设置模板：选择模板类型
    /// </summary>
    public partial class SetTemplateView : UserControl
    {
        public SetTemplateView()
        {
            // Loads the XAML layout registered for SetTemplateViewModel.
            InitializeComponent();
        }
    }
}
