/*
 * The dialog view for saving a template; the constructor loads its XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 保存模板对话框
    /// </summary>
    public partial class SaveTemplateView : UserControl
    {
        public SaveTemplateView()
        {
            InitializeComponent();
        }
    }
}
