/*
 * Code-behind for the import progress window; the constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 导入进度
    /// </summary>
    public partial class ImportProgressView : UserControl
    {
        public ImportProgressView()
        {
            InitializeComponent();
        }
    }
}
