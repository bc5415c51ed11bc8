using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Phone-owner row, carried under ProtoInclude 700. Tags begin at 4, and CardType uses tag 50,
    /// out of order with its neighbors. Tag numbers, not declaration order, define the wire format,
    /// so the order of declarations may change freely but the tags must not. PhoneType, ZJRQ and Sj
    /// are nullable, so missing values stay null. CreateTime and ModifyTime are not nullable and
    /// fall back to DateTime.MinValue. Source uses 1 to 4, so 0 means unset. MISI carries the IMSI
    /// despite its name, so keep the name as it is for compatibility. EqualHash is an int, so
    /// different rows can share a value.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "PhoneUserInfoDataDto")]
    public class PhoneUserInfoDataDto : ImportBase
    {
        /// <summary>
        /// 通信方式
        /// </summary>
        [DataMember, ProtoMember(4)]
        public int? PhoneType { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        [DataMember, ProtoMember(5)]
        public string Lxdh { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [DataMember, ProtoMember(6)]
        public string Lxr { get; set; }

        /// <summary>
        /// 联系人地址
        /// </summary>
        [DataMember, ProtoMember(7)]
        public string LxrDz { get; set; }

        /// <summary>
        /// 证件日期
        /// </summary>
        [DataMember, ProtoMember(8)]
        public DateTime? ZJRQ { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        [DataMember, ProtoMember(9)]
        public string Lx { get; set; }

        /// <summary>
        /// IMEI
        /// </summary>
        [DataMember, ProtoMember(10)]
        public string IMEI { get; set; }

        /// <summary>
        /// IMSI
        /// </summary>
        [DataMember, ProtoMember(11)]
        public string MISI { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [DataMember, ProtoMember(12)]

        public DateTime? Sj { get; set; }

        /// <summary>
        /// 手机号归属地
        /// </summary>
        [DataMember, ProtoMember(13)]
        public string Attribution { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        [DataMember, ProtoMember(14)]
        public string City { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        [DataMember, ProtoMember(15)]
        public string Province { get; set; }

        /// <summary>
        /// 数据来源 1 导入 2 手工录入 3 自动解析 4 云端共享
        /// </summary>
        [DataMember, ProtoMember(16)]
        public int Source { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        [DataMember, ProtoMember(50)]
        public string CardType { get; set; }

        /// <summary>
        /// 关联的手机号
        /// </summary>
        [DataMember, ProtoMember(17)]
        public string Phone { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember, ProtoMember(18)]
        public string Name { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember, ProtoMember(19)]
        public string Address { get; set; }

        /// <summary>
        /// 证件号
        /// </summary>
        [DataMember, ProtoMember(20)]
        public string CardNo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember, ProtoMember(21)]
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember, ProtoMember(22)]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember, ProtoMember(23)]
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember, ProtoMember(24)]
        public string Creator { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [DataMember, ProtoMember(25)]
        public string Modifier { get; set; }

        /// <summary>
        /// 扩展字段一
        /// </summary>
        [DataMember, ProtoMember(26)]
        public string Extend1 { get; set; }


        /// <summary>
        /// 扩展字段二
        /// </summary>
        [DataMember, ProtoMember(27)]
        public string Extend2 { get; set; }

        /// <summary>
        /// 扩展字段三
        /// </summary>
        [DataMember, ProtoMember(28)]
        public string Extend3 { get; set; }

        /// <summary>
        /// 扩展字段四
        /// </summary>
        [DataMember, ProtoMember(29)]
        public string Extend4 { get; set; }

        /// <summary>
        /// 扩展字段五
        /// </summary>
        [DataMember, ProtoMember(30)]
        public string Extend5 { get; set; }

        /// <summary>
        /// 是否重复的hash
        /// </summary>
        [DataMember, ProtoMember(31)]
        public int EqualHash { get; set; }
    }
}
