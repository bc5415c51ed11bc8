using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 导入文件处理记录DTO
    /// </summary>
    [DataContract]
    public class ImportFileRecordDto
    {
        /// <summary>
        ///  ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        [DataMember]
        public string TaskName { get; set; }
        /// <summary>
        /// 导入文件路径
        /// </summary>
        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// 导入目标编号
        /// </summary>
        [DataMember]
        public string TargetNumber { get; set; }


        /// <summary>
        /// 文件名
        /// </summary>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        ///  sheet名称
        /// </summary>
        [DataMember]
        public string SheetName { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        [DataMember]
        public int FileType { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        [DataMember]
        public string ImportNo { get; set; }

        /// <summary>
        /// 导入人ID
        /// </summary>
        [DataMember]
        public string Importer { get; set; }

        /// <summary>
        /// 导入时间
        /// </summary>
        [DataMember]
        public DateTime ImportDate { get; set; }
    }

}
