/*
 * Loads the XAML-defined controls for the report setting window and adds no behavior of its own.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 分析报告参数设置
    /// </summary>
    public partial class AnalysisReportSettingView : UserControl
    {
        public AnalysisReportSettingView()
        {
            InitializeComponent();
        }
    }
}
