/*
 * Records which files have been imported for a task and answers lookups on those records through
 * the injected MySQL context. Adding a record stamps it with the current local time and a fresh
 * GUID id. Lookups filter by task id, file type number and a substring of the target number.
 * Deletion removes records by id in chunks.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 导入单文件记录管理
    /// </summary>
    [IocRegisterAttribute(typeof(IImportFileRecordManager))]
    public class ImportFileRecordManager : IImportFileRecordManager
    {
        private readonly IMysqlDb _dbContext;
        public ImportFileRecordManager(IMysqlDb dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// 添加导入记录
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="logs"></param>
        public void AddImportFileRecord(string taskId, List<ImportFileRecordDto> logs)
        {
            // An empty list adds nothing, and each DTO becomes its own row with its own id.
            foreach (var log in logs)
            {
                var entity = log.MapTo<t_rs_importfilerecord>();
                entity.Importdate = DateTime.Now;
                entity.Id = Guid.NewGuid().ToString();
                _dbContext.Add(entity);
            }
        }

        /// <summary>
        /// 批量删除导入记录
        /// </summary>
        /// <param name="templateTypes"></param>
        /// <param name="ids"></param>
        public void DeleteBillsById(FileTypes templateTypes, List<string> ids)
        {
            if (ids != null && ids.Count > 0)
            {
                // Ids are deleted in slices of 2000 per statement; for example, 4500 ids give
                // Ceiling(2.25) = 3 passes of 2000, 2000 and 500, and null or empty input runs no
                // SQL.
                double pageCount = Math.Ceiling(ids.Count / 2000.0);
                for (int i = 0; i < pageCount; i++)
                {
                    var queryList = ids.Skip(i * 2000).Take(2000);
                    string workOrderSql = "DELETE from t_rs_importfilerecord where id in @ids";
                    _dbContext.SqlDapper.ExecuteCommand(workOrderSql, new { ids = queryList.ToList() });
                }
            }
        }

        /// <summary>
        /// 获取导入列表
        /// </summary>
        public List<ImportFileRecordDto> GetImportFileRecord(string taskId, FileTypes templateTypes, string targetNumber)
        {
            // Target numbers match by substring, so "123" also finds a record stored as "0123456",
            // and the enum is compared by its integer value.
            return _dbContext.FindAll<t_rs_importfilerecord>().Where(t => t.Taskid == taskId && t.Filetype == (int)templateTypes && t.Targetnumber.Contains(targetNumber)).ToList().MapToList<ImportFileRecordDto>();
        }

        /// <summary>
        /// 判断文件是否已经导入
        /// </summary>
        /// <returns></returns>
        public bool GetIsImportFileRecord(string taskId, FileTypes templateTypes, string targetNumber)
        {
            // The result is true as soon as one matching record exists, using the same substring
            // match as GetImportFileRecord.
            int junmpNo = _dbContext.FindAll<t_rs_importfilerecord>().Where(t => t.Taskid == taskId && t.Filetype == (int)templateTypes && t.Targetnumber.Contains(targetNumber)).Count();
            if (junmpNo <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
