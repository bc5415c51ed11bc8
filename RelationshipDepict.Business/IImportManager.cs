using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 导入管理接口
    /// </summary>
    public interface IImportManager
    {
        /// <summary>
        /// 导入数据
        /// </summary>
        /// <returns>
        /// </returns>
        int Import(string importNo, byte[] data);

        /// <summary>
        /// 导入提交
        /// </summary>
        /// <param name="importNo">批次号</param>
        ImportState ImportCommit(string importNo);

        /// <summary>
        /// 导入回滚
        /// </summary>
        /// <param name="importNo">批次号</param>
        void ImportRollback(string importNo);


        /// <summary>
        /// Runs once the listed batches are complete, after ImportCommit.
        /// </summary>
        ImportState HandleAfterImportCompleted(List<string> importNos);
    }
}
