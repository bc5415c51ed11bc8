using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 文件读取设置：CSV 和 TXT 分隔符
    /// </summary>
    public partial class FileSettingView : UserControl
    {
        public FileSettingView()
        {
            InitializeComponent();
        }
    }
}
