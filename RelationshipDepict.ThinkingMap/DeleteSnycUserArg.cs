/*
 * Plain data with no logic; both ids are null until set.
 */
namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 删除同步用户消息参数：从哪张主导图删除了哪个用户。
    /// </summary>
    public class DeleteSnycUserArg
    {
        public string MasterId { get; set; }

        public string UserId { get; set; }
    }
}
