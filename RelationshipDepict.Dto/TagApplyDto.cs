using System;
using System.Runtime.Serialization;
namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 任务标签服务
    /// </summary>
    [DataContract]
    public class DeleteTagAndApplyDto
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        [DataMember]
        public string TagId { get; set; }
        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }
        /// <summary>
        /// 标签值
        /// </summary>
        [DataMember]
        public string TagValue { get; set; }
    }

    /// <summary>
    /// 标签应用
    /// </summary>
    [DataContract]
    public class TagApplyDto
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        ///标签ID 
        /// </summary>
        [DataMember]
        public string Titleid { get; set; }
        /// <summary>
        /// 应用类型
        /// </summary>
        [DataMember]
        public int Objecttype { get; set; }
        /// <summary>
        /// 应用于任务ID
        /// </summary>
        [DataMember]
        public string Taskid { get; set; }
        /// <summary>
        /// Id above lacks DataMember, so TagApplyDto crosses the wire without its Id; Tagvalue
        /// carries the applied value.
        /// </summary>
        [DataMember]
        public string Tagvalue { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        [DataMember]
        public string Creater { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }
    }
}
