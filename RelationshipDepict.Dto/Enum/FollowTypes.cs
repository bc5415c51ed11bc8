/*
 * Numbers followed target kinds 1 to 4; the default 0 matches none of them.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum FollowTypes
    {
        [EnumMember]
        person = 1,
        [EnumMember]
        company=2,
        [EnumMember]
        phone = 3,
        [EnumMember]
        bankcard=4
    }
}
