using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 导入文件记录接口
    /// </summary>
    public interface IImportFileRecordManager
    {
        /// <summary>
        /// 添加创建记录
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="logs"></param>
        void AddImportFileRecord(string taskId,List<ImportFileRecordDto> logs);

        /// <summary>
        /// 删除多银行流水ids
        /// </summary>
        /// <param name="templateTypes"></param>
        /// <param name="ids"></param>
        void DeleteBillsById(FileTypes templateTypes, List<string> ids);

        /// <summary>
        /// GetImportFileRecord 获取银行流水对应的批次
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="templateTypes"></param>
        /// <param name="targetNumber"></param>
        /// <returns></returns>
        List<ImportFileRecordDto> GetImportFileRecord(string taskId, FileTypes templateTypes, string targetNumber);

        /// <summary>
        /// GetIsImportFileRecord
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="templateTypes"></param>
        /// <param name="targetNumber"></param>
        /// <returns></returns>
        bool GetIsImportFileRecord(string taskId, FileTypes templateTypes, string targetNumber);
    }
}
