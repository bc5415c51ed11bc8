/*
 * One page of community diagrams, together with the Total count reported alongside it.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区图谱分页查询结果
    /// </summary>
    public class CommunityDiagramResponse
    {
        public int Total { get; set; }

        public List<CommunityDiagramDto> Items { get; set; }
    }
}
