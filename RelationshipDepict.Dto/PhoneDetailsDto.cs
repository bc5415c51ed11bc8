using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Single call record. It carries both a DataContract and a protobuf contract, so the same
    /// instance can travel either way. The ProtoMember numbers 1 to 24 are the protobuf wire
    /// identity. Reordering or reusing them breaks data written by the other side, and new fields
    /// need unused numbers. EqualHash has neither attribute, so neither serializer carries it and
    /// it exists only in local memory.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "PhoneDetailsDto")]
    ///<summary>PhoneDetailsDto: </summary>
    public class PhoneDetailsDto: ICloneable
    {
        #region fields

        /// <summary>
        /// Id
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public String Id { get; set; }

        /// <summary>
        /// 侦查任务ID
        /// </summary>
        [ProtoMember(2)]
        [DataMember]
        public String TaskId { get; set; }

        /// <summary>
        ///  通话时间
        /// </summary>
        [ProtoMember(3)]
        [DataMember]
        public DateTime? CallDate { get; set; }
        /// <summary>
        /// 本方号码
        /// </summary>
        [ProtoMember(4)]
        [DataMember]
        public String PhoneNO { get; set; }

        /// <summary>
        /// 对方号码
        /// </summary>
        [ProtoMember(5)]
        [DataMember]
        public String OtherPhoneNO { get; set; }

        /// <summary>
        /// 本方归属地
        /// </summary>
        [ProtoMember(6)]
        [DataMember]
        public String PhoneNOLocation { get; set; }

        /// <summary>
        /// 对方号码归属地
        /// </summary>
        [ProtoMember(7)]
        [DataMember]
        public String OtherPhoneNOLocation { get; set; }

        /// <summary>
        /// 呼叫方向
        /// </summary>
        [ProtoMember(8)]
        [DataMember]
        public String CallDirection { get; set; }

        /// <summary>
        ///  误差后时间
        /// </summary>
        [ProtoMember(9)]
        [DataMember]
        public DateTime? CallTime { get; set; }

        /// <summary>
        /// 通话时长
        /// </summary>
        [ProtoMember(10)]
        [DataMember]
        public int TalkTime { get; set; }

        /// <summary>
        /// 呼叫类型
        /// </summary>
        [ProtoMember(11)]
        [DataMember]
        public String Position { get; set; }

        /// <summary>
        /// 位置区域号
        /// </summary>
        [ProtoMember(12)]
        [DataMember]
        public String LAC { get; set; }

        /// <summary>
        /// 基站号(位置区域)
        /// </summary>
        [ProtoMember(13)]
        [DataMember]
        public String CID { get; set; }

        /// <summary>
        /// 通话地
        /// </summary>
        [ProtoMember(14)]
        [DataMember]
        public String CallLocation { get; set; }

        /// <summary>
        /// IMEI
        /// </summary>
        [ProtoMember(15)]
        [DataMember]
        public String IMEI { get; set; }

        /// <summary>
        /// IMSI
        /// </summary>
        [ProtoMember(16)]
        [DataMember]
        public String IMSI { get; set; }

        /// <summary>
        /// 标志
        /// </summary>
        [ProtoMember(17)]
        [DataMember]
        public String Flag { get; set; }

        /// <summary>
        /// LNG
        /// </summary>
        [ProtoMember(18)]
        [DataMember]
        public String LNG { get; set; }

        /// <summary>
        /// LAT
        /// </summary>
        [ProtoMember(19)]
        [DataMember]
        public String LAT { get; set; }

        /// <summary>
        ///  运营商
        /// </summary>
        [ProtoMember(20)]
        [DataMember]
        public String Operator { get; set; }

        /// <summary>
        /// 号码类型
        /// </summary>
        [ProtoMember(21)]
        [DataMember]
        public string InformationType { get; set; }

        /// <summary>
        /// 导入批次
        /// </summary>
        [ProtoMember(22)]
        [DataMember]
        public string ImportNo { get; set; }

        /// <summary>
        /// 本方基站位置
        /// </summary>
        [ProtoMember(23)]
        [DataMember]
        public string PhonePosition { get; set; }

        /// <summary>
        /// 对方基站位置
        /// </summary>
        [ProtoMember(24)]
        [DataMember]
        public string OtherPhonePosition { get; set; }
        /// <summary>
        /// 唯一标记
        /// </summary>
        public int EqualHash { get; set; }
        #endregion
        /// <summary>
        /// Returns a shallow copy. Strings and nullable dates are immutable, so the copy shares
        /// nothing mutable, and EqualHash is copied too. A reference-type field added later would
        /// be shared between original and copy.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
