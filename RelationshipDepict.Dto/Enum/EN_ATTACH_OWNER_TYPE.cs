/*
 * Attachment owner kinds; the only member is 1, so default 0 matches none.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum EN_ATTACH_OWNER_TYPE
    {
        [EnumMember]
        PERSONARCHIVES_RELATIONSHIP = 1
    }
}
