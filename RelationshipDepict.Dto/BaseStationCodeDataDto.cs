/*
 * Holds one imported base station record: code, name, types, administrative area and area code,
 * effective time, coordinates, power, antenna height and direction, site address and a remark. It
 * extends ImportBase and is serialized by DataContractSerializer and by protobuf-net under the
 * contract name BaseStationCodeDataDto, using tags 1 through 14.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Coordinates, power and antenna values are strings, so this class enforces no numeric range
    /// or format and a consumer has to parse them before any calculation. EffectTime is nullable,
    /// so a missing time stays null rather than becoming DateTime.MinValue. BaseType and Type are
    /// separate properties. BaseStationCodeDto has the same fields plus Id, but it carries no
    /// serialization attributes.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "BaseStationCodeDataDto")]
    public class BaseStationCodeDataDto : ImportBase
    {
        /// <summary>
        /// 基站编码
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string Code { get; set; }

        /// <summary>
        /// 基站名称
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string Name { get; set; }

        /// <summary>
        /// 基站类型
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string BaseType { get; set; }

        /// <summary>
        /// 行政归属
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public string AreaName { get; set; }

        /// <summary>
        /// 入网时间
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public DateTime? EffectTime { get; set; }

        /// <summary>
        /// 基站类型
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public string Type { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public string Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public string Latitude { get; set; }

        /// <summary>
        /// 发射功率
        /// </summary>
        [DataMember]
        [ProtoMember(9)]
        public string Power { get; set; }

        /// <summary>
        /// 挂高
        /// </summary>
        [DataMember]
        [ProtoMember(10)]
        public string AntennaHeight { get; set; }

        /// <summary>
        /// 方向角
        /// </summary>
        [DataMember]
        [ProtoMember(11)]
        public string AntennaDirection { get; set; }

        /// <summary>
        /// 基站详细地址
        /// </summary>
        [DataMember]
        [ProtoMember(12)]
        public string Site { get; set; }

        /// <summary>
        /// 所属区域编码
        /// </summary>
        [DataMember]
        [ProtoMember(13)]
        public string AreaCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [ProtoMember(14)]
        public string Remark { get; set; }

    }
}
