using Aspose.Words.Drawing.Charts;

namespace RelationshipDepict.Analysis.Utils
{
    /// <summary>
    /// 报告中的一张图：标题、数据、书签位置、图表类型与图例位置
    /// </summary>
    public class CharDataModel
    {
        /// <summary>
        /// 图标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 图数据：DataTable（首列为系列名，其余列为类别），或 类别→系列→值 的字典
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 文档中插入位置的书签名
        /// </summary>
        public string BookMarkKey { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string[] Categories { get; set; }

        public ChartType CurrentChartType { get; set; }

        public LegendPosition CurrentChartLegend { get; set; }

        /// <summary>
        /// 数据标签设置，空为不显示
        /// </summary>
        public ChartDataLabelModel CurrentChartDataLabel { get; set; }

        /// <summary>
        /// 图高度
        /// </summary>
        public int Height { get; set; } = 200;
    }

    /// <summary>
    /// 图数据标签设置
    /// </summary>
    public class ChartDataLabelModel
    {
        public bool ShowValue { get; set; }

        public bool ShowPercentage { get; set; }

        public bool ShowCategoryName { get; set; }

        public bool ShowLeaderLines { get; set; }

        public bool ShowLegendKey { get; set; }

        public string Separator { get; set; }
    }
}
