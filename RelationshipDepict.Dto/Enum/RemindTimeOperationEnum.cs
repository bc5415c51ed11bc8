/*
 * Values start at one, so the type's zero default matches no named member.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 本地跟踪时间变更类型
    /// </summary>
    [DataContract]
    public enum RemindTimeOperationEnum
    {
        新增 = 1,
        不变 = 2,
        更新 = 3,
        删除 = 4,

    }

}
