using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the thinking-map releases; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IRelease
    {
        List<Dto.ThinkingMapRelease> GetMapReleases(string masterId);
        string DeleteRelease(string id);
        void RemaneReleaseThinkingChart(string diagramId, string name);
    }
}
