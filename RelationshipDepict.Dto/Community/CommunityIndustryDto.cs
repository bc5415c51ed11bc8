/*
 * One node of an industry tree; childrens holds more nodes of the same type, so the tree can nest
 * to any depth.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区行业分类，带下级行业
    /// </summary>
    public class CommunityIndustryDto
    {
        public string id { get; set; }

        public string industriesName { get; set; }

        public List<CommunityIndustryDto> childrens { get; set; }
    }
}
