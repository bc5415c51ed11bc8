using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 关系描绘 - DTO基类
    /// </summary>
    [DataContract]
    [KnownType(typeof(CompanyDto))]
    [KnownType(typeof(CompanyMappingDto))]
    [KnownType(typeof(CompanyOrganizeDto))]
    [KnownType(typeof(ElementDto))]
    [KnownType(typeof(PersonCompanyMappingDto))]
    [KnownType(typeof(PersonDto))]
    [KnownType(typeof(PersonMappingDto))]
    [KnownType(typeof(PhoneDto))]
    [KnownType(typeof(PhoneOwnerDto))]
    [KnownType(typeof(TargetDto))]
    [KnownType(typeof(ManualRelationshipDto))]
    public class RelationshipDtoBase
    {
        /// <summary>
        /// 标识码
        /// 新增|普通工作流|【新增】->1，修改->2，删除->3
        /// 导入|关系工作流|【新增】->1004，修改->2004，删除->3004
        /// </summary>            
        [DataMember]
        public int OperationType;

        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        ///  目标任务 Id
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }
    }
}
