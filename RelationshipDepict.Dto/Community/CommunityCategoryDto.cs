/*
 * A community diagram category, given as an id and a display name.
 */
namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区图谱分类
    /// </summary>
    public class CommunityCategoryDto
    {
        public string categoryId { get; set; }

        public string categoryName { get; set; }
    }
}
