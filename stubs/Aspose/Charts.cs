// Stand-in for Aspose.Words.Drawing.Charts.ChartType and LegendPosition of the paid outside
// library Aspose.Words (never the package): the chart kinds and legend places that RelationshipDepict.Analysis's
// report settings name.
namespace Aspose.Words.Drawing.Charts
{
    public enum ChartType
    {
        ColumnStacked,
        BarStacked,
        Bubble,
        Pie3D
    }

    public enum LegendPosition
    {
        Top,
        Left,
        Right
    }
}
