using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 导入设置
    /// </summary>
    [DataContract]
    public class ImportSettingDto
    {

        /// <summary>
        /// 误差天数
        /// </summary>
        [DataMember]
        public int DayBias { get; set; }
        /// <summary>
        /// 误差小时数
        /// </summary>
        [DataMember]
        public int HourBias { get; set; }
        /// <summary>
        /// 误差分钟数
        /// </summary>
        [DataMember]
        public int MiniteBias { get; set; }
        /// <summary>
        /// 误差秒钟数
        /// </summary>
        [DataMember]
        public int SecondBias { get; set; }
    }
}
