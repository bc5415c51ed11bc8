/*
 * Five states are numbered one to five; zero, the type's default, names none of them.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 跟踪时间所处状态
    /// </summary>
    [DataContract]
    public enum RemindTimeStatusEnum
    {
        BeforeStart = 1,
        AfterEnd = 2,
        BeforeStartDate = 3,
        BeforeEndDate = 4,
        OneDate = 5
    }
        

}
