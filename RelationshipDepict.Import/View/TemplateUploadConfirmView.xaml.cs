using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 模板上传确认：文件、工作表和备注
    /// </summary>
    public partial class TemplateUploadConfirmView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements and bindings exist only after it
        /// runs.
        /// </summary>
        public TemplateUploadConfirmView()
        {
            InitializeComponent();
        }
    }
}
