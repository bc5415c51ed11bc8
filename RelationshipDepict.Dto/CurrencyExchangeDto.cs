/*
 * Two shapes of one currency record: a data-contract type for service transfer and a Json.NET type
 * that maps the same four properties to Chinese-named JSON keys. Nothing here converts between
 * them.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class CurrencyExchangeDto
    {
        /// <summary>
        /// 货币名称
        /// </summary>
        [DataMember]
        public string CurrencyName { get; set; }
        /// <summary>
        /// 匹配规则
        /// </summary>
        [DataMember]
        public string MatchingRule { get; set; }
        /// <summary>
        /// 对人民币汇率
        /// </summary>
        [DataMember]
        public double ExchangeRate { get; set; }
        /// <summary>
        /// 是否为主要货币
        /// </summary>
        [DataMember]
        public bool IsDefault { get; set; }
    }

    public class CurrencyExchangePO
    {
        /// <summary>
        /// Json.NET matches this property only to the key "货币名称", so JSON that uses the key
        /// "CurrencyName" leaves it null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("货币名称")]
        public string CurrencyName { get; set; }
        [Newtonsoft.Json.JsonProperty("匹配规则")]
        public string MatchingRule { get; set; }
        /// <summary>
        /// A missing key leaves the rate at 0.0, the double default.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("对人民币汇率")]
        public double ExchangeRate { get; set; }
        [Newtonsoft.Json.JsonProperty("是否为主要货币")]
        public bool IsDefault { get; set; }
    }
}
