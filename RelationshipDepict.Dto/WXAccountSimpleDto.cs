/*
 * The reduced form of a WeChat account, holding only its Id and account number.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 已建档的微信账户：Id与账号
    /// </summary>
    [DataContract]
    public class WXAccountSimpleDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Account { get; set; }
    }
}
