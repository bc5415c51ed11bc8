/*
 * Base record for imported rows. It carries the import id, batch number and task id shared by
 * every derived DTO, and it can be serialized both through DataContract and through protobuf-net.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Each ProtoInclude tag from 100 to 1000 must stay unique and unchanged, because protobuf-net
    /// writes it to mark which subclass a message holds. KnownType lists the same ten subclasses so
    /// DataContract serialization accepts them wherever an ImportBase is declared.
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "ImportBase")]
    [ProtoInclude(100, typeof(MobileDataDto))]
    [ProtoInclude(200, typeof(BankBillDataDto))]
    [ProtoInclude(300, typeof(OpenAccountDataDto))]
    [ProtoInclude(400, typeof(PersonDataDto))]
    [ProtoInclude(500, typeof(BaseStationCodeDataDto))]
    [ProtoInclude(600, typeof(TeFuHaoDataDto))]
    [ProtoInclude(700, typeof(PhoneUserInfoDataDto))]
    [ProtoInclude(800, typeof(BankCardDetailsDto))]
    [ProtoInclude(900, typeof(WXBillDto))]
    [ProtoInclude(1000, typeof(WXRegisterInfoDto))]
    [KnownType(typeof(MobileDataDto))]
    [KnownType(typeof(BankBillDataDto))]
    [KnownType(typeof(OpenAccountDataDto))]
    [KnownType(typeof(PersonDataDto))]
    [KnownType(typeof(BaseStationCodeDataDto))]
    [KnownType(typeof(TeFuHaoDataDto))]
    [KnownType(typeof(PhoneUserInfoDataDto))]
    [KnownType(typeof(BankCardDetailsDto))]
    [KnownType(typeof(WXBillDto))]
    [KnownType(typeof(WXRegisterInfoDto))]
    public class ImportBase
    {
        /// <summary>
        /// 导入ID
        /// </summary>
        [DataMember,ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// 导入批次号
        /// </summary>
        [DataMember, ProtoMember(2)]
        public string ImportNo { get; set; }

        /// <summary>
        /// 导入任务ID
        /// </summary>
        [DataMember, ProtoMember(3)]
        public string TaskId { get; set; }

    }
}
