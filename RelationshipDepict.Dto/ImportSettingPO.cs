/*
 * Json.NET form of the import tolerance settings, matching ImportSettingDto field for field under
 * Chinese JSON keys.
 */
using System;

namespace RelationshipDepict.Dto
{
    [Serializable]
    public class ImportSettingPO
    {
        /// <summary>
        /// Any key absent from the JSON leaves its field at 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("误差天数")]
        public int DayBias { get; set; }
        [Newtonsoft.Json.JsonProperty("误差小时数")]
        public int HourBias { get; set; }
        [Newtonsoft.Json.JsonProperty("误差分钟数")]
        public int MiniteBias { get; set; }
        [Newtonsoft.Json.JsonProperty("误差秒钟数")]
        public int SecondBias { get; set; }
    }
}
