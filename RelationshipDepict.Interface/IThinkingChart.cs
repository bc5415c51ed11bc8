namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the thinking charts the thinking map (RelationshipDepict.ThinkingMap) saves and names;
    /// RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IThinkingChart
    {
        void AddChart(Dto.ThinkingChartDto info);
        void UpdateChart(Dto.ThinkingChartDto info);
        string GetChartTabName(string chartId);
    }
}
