using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 提交模板：文件和说明
    /// </summary>
    public partial class TemplateUploadView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements and bindings exist only after it
        /// runs.
        /// </summary>
        public TemplateUploadView()
        {
            InitializeComponent();
        }
    }
}
