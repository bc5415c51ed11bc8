/*
 * Paging, keyword and category filters for a community search, with a default sort list.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区图谱查询条件；默认按创建时间倒序
    /// </summary>
    public class SearchRequestDto
    {
        /// <summary>
        /// PageIndex starts at 1. PageSize has no initializer, so it stays 0 unless a caller sets
        /// it.
        /// </summary>
        public int PageIndex { get; set; } = 1;

        public int PageSize { get; set; }

        public string SearchKey { get; set; }

        public string Category { get; set; }

        public string Industry { get; set; }

        public string IndustryChild { get; set; }

        public string SharePower { get; set; }

        /// <summary>
        /// Each instance starts with its own one-entry list. Assigning a different list drops the
        /// CreateTime entry, while adding to this one keeps CreateTime first.
        /// </summary>
        public List<SortSettingDto> SortSettings { get; set; } = new List<SortSettingDto>() { new SortSettingDto() { Filed = "CreateTime" } };
    }

    /// <summary>
    /// 排序字段
    /// </summary>
    public class SortSettingDto
    {
        public string Filed { get; set; }
    }
}
