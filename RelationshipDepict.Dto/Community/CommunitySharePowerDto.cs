/*
 * One publish permission option, as an id and a display name.
 */
namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区发布权限
    /// </summary>
    public class CommunitySharePowerDto
    {
        public string publishAuthId { get; set; }

        public string publishAuthName { get; set; }
    }
}
