using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Call-record row. Its ProtoMember tags restart at 1, and protobuf-net keeps them apart from
    /// ImportBase's tags 1 to 3 because subtype fields sit inside the ProtoInclude 100 sub-message.
    /// For that reason a tag number here must never be changed or reused once data is stored.
    /// CallDate is nullable, so a row with an empty or unparseable time can still be carried.
    /// TalkTime is in seconds and defaults to 0 when absent.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "MobileDataDto")]
    public class MobileDataDto : ImportBase
    {
        /// <summary>
        /// 清单名称
        /// </summary>
        [DataMember,ProtoMember(1)]
        public string ListName { get; set; }

        /// <summary>
        /// 本机号码
        /// </summary>
        [DataMember, ProtoMember(2)]
        public string PhoneNO { get; set; }

        /// <summary>
        /// 本机号码归属地
        /// </summary>
        [DataMember, ProtoMember(3)]
        public string PhoneNOLocation { get; set; }

        /// <summary>
        /// 对方号码
        /// </summary>
        [DataMember, ProtoMember(4)]
        public string OtherPhoneNO { get; set; }

        /// <summary>
        /// 对方号码归属地
        /// </summary>
        [DataMember, ProtoMember(5)]
        public string OtherPhoneNOLocation { get; set; }

        /// <summary>
        /// 呼叫方式
        /// </summary>
        [DataMember, ProtoMember(6)]
        public string CallDirection { get; set; }

        /// <summary>
        /// 通信时间：年-月-日 时:分:秒
        /// </summary>
        [DataMember, ProtoMember(7)]
        public DateTime? CallDate { get; set; }
        /// <summary>
        /// 通话时间（单位秒）
        /// </summary>
        [DataMember, ProtoMember(8)]
        public int TalkTime { get; set; }
        /// <summary>
        /// 通话位置/基站位置
        /// </summary>
        [DataMember,ProtoMember(9)]
        public string CallLocation { get; set; }

        /// <summary>
        /// 本机号码位置
        /// </summary>
        [DataMember, ProtoMember(10)]
        public string Position { get; set; }

        /// <summary>
        /// LAC
        /// </summary>
        [DataMember, ProtoMember(11)]
        public string  LAC { get; set; }

        /// <summary>
        /// CELLID
        /// </summary>
        [DataMember, ProtoMember(12)]
        public string CID { get; set; }

        /// <summary>
        /// 运营商
        /// </summary>
        [DataMember, ProtoMember(13)]
        public string Operator { get; set;}

        /// <summary>
        /// IMEI
        /// </summary>
        [DataMember, ProtoMember(14)]
        public string IMEI { get; set; }

        /// <summary>
        /// IMSI
        /// </summary>
        [DataMember, ProtoMember(15)]
        public string IMSI { get; set; }

        /// <summary>
        /// 信息类型
        /// </summary>
        [DataMember, ProtoMember(16)]
        public string InformationType { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        [DataMember, ProtoMember(17)]
        public string LNG { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [DataMember, ProtoMember(18)]
        public string LAT { get; set; }

        /// <summary>
        /// 去重的校验hash值
        /// </summary>
        [DataMember, ProtoMember(19)]
        public int EqualHash { get; set; }

        
    }
}
