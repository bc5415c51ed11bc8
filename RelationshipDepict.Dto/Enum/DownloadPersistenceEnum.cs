/*
 * Has a single download kind with value zero, so an unset sbyte ObjectType matches it.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum DownloadPersistenceEnum
    {
        画布版本下载 = 0
    }
}
