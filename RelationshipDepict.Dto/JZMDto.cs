using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Base-station record. Inherits Id, ImportNo and TaskId from ImportBase, but unlike the other
    /// import types it is not registered there with ProtoInclude or KnownType, and its members
    /// carry no ProtoMember tags. It travels only through DataContract serialization, and a
    /// DataContractSerializer sending it through an ImportBase reference would need it registered
    /// as a known type elsewhere.
    /// </summary>
    [DataContract]
    public class JZMDto : ImportBase
    {
        /// <summary>
        /// 内部代码
        /// </summary>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// 基站名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 基站类型 4G/5G
        /// </summary>
        [DataMember]
        public string BaseType { get; set; }

        /// <summary>
        /// 行政区名称
        /// </summary>
        [DataMember]
        public string AreaName { get; set; }

        /// <summary>
        /// 启用时间
        /// </summary>
        [DataMember]
        public DateTime? EffectTime { get; set; }

        /// <summary>
        /// 交直流（0：交流 1：直流）
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        public string Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        public string Latitude { get; set; }

        /// <summary>
        /// 站址功率
        /// </summary>
        [DataMember]
        public string Power { get; set; }

        /// <summary>
        ///  地址
        /// </summary>
        [DataMember]
        public string Site { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 行政区编号
        /// </summary>
        [DataMember]
        public string AreaCode { get; set; }
        /// <summary>
        /// 天线高度
        /// </summary>
        [DataMember]
        public string AntennaHeight { get; set; }
        /// <summary>
        /// 天线方位角
        /// </summary>
        [DataMember]
        public string AntennaDirection { get; set; }


    }

}
