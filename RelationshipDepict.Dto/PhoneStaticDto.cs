using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 电话统计：与PhoneDto同形（通话次数、时长、首末通话时间已在PhoneDto中）
    /// </summary>
    [DataContract]
    public class PhoneStaticDto : PhoneDto
    {
    }
}
