using System;

namespace RelationshipDepict.Community.Model
{
    /// <summary>
    /// 思维导图导出信息
    /// </summary>
    public class DiagramExportInfo
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 任务号
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 导出类型，true:仅导出导图，false：导出完整的数据模型文件和导图
        /// </summary>
        public bool IsOnlyExportDiagram { get; set; }
    }
}
