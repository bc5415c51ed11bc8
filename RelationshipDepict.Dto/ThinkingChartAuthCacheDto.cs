using RelationshipDepict.Dto.Enum;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 权限缓存DTO
    /// </summary>
    public class ThinkingChartAuthCacheDto
    {
        /// <summary>
        /// Not a data contract, so only the cache owner reads it; AuthKey joins phone, diagram id
        /// and type with hyphens, so a hyphen inside a part makes the key ambiguous.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 分享用户ID
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 分享思维导图MasteriD
        /// </summary>
        public string masterId { get; set; }
        /// <summary>
        /// AuthorityType is a byte type code; cloudId is the cloud-side id of the entry.
        /// </summary>
        public byte AuthorityType { get; set; }
        public string cloudId { get; set; }

        /// <summary>
        /// 权限唯一key，手机号-画布ID-类型
        /// </summary>
        public string AuthKey { get; set; }
        /// <summary>
        /// 权限名称
        /// </summary>
        public string AuthName { get; set; }
        /// <summary>
        /// 权限属性名
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// 权限属性值
        /// </summary>
        public string PropertyValue { get; set; }
        /// <summary>
        /// 权限执行条件
        /// </summary>
        public string Condition { get; set; }
    }
}
