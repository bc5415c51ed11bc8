/*
 * Imports WeChat bill rows in two stages. Import casts each batch and appends it through SetData
 * to a shared cache keyed by ImportNo. Commit later reads that cache, drops rows whose EqualHash
 * is already stored for the TaskId or repeats earlier in the batch, bulk-inserts the rest, and
 * adds an account row for each own account number not yet stored for the task.
 * HandleAfterImportCompleted then removes the cached lists. ImportNo and TaskId must be set before
 * Import and Commit.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 微信账单入库：同一任务下EqualHash已存在的账单不再入库，并为新出现的本方账号建微信账户
    /// </summary>
    [IocRegister(typeof(IImportWXBillDataHandler), IocComponentType.Integrated)]
    public class ImportWXBillDataHandler : IImportWXBillDataHandler
    {
        public ImportWXBillDataHandler(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        /// <summary>
        /// The batch last passed to Import, cast to WXBillDto; SetData copies it into the cache.
        /// </summary>
        public List<WXBillDto> Data { get; set; }

        public string ImportNo { get; set; }

        public string TaskId { get; set; }

        public IMysqlDb DBContext { get; set; }

        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState result = new ImportState();
            // A missing cache entry gives an empty list, so Commit inserts nothing and returns
            // zero counts.
            var sourceData = GetData(dataCache, ImportNo) ?? new List<WXBillDto>();
            // The read of stored hashes, the insert and the account check run as one step under
            // the shared lock, so two commits holding it cannot both insert the same hash.
            lock (ImportProcessFactory.LockObj)
            {
                // The set starts with the stored hashes and grows as rows are accepted, so Add is
                // false for a stored hash and for a second row in the batch. Example: nothing
                // stored and two rows with hash 42 gives one insert and one repeat.
                var exists = new HashSet<int>(DBContext.SqlDapper.GetModelList<int>(
                    "select EqualHash from t_rs_wxbilldetails where TaskId=@TaskId", new { TaskId }));
                var insertList = new List<WXBillDto>();
                var repeatList = new List<WXBillDto>();
                foreach (var item in sourceData)
                {
                    if (exists.Add(item.EqualHash))
                    {
                        insertList.Add(item);
                    }
                    else
                    {
                        repeatList.Add(item);
                    }
                }
                InsertToTable(insertList.Cast<ImportBase>().ToList());

                var accounts = DBContext.SqlDapper.GetModelList<string>(
                    "select AccountNumber from t_rs_wxaccount where TaskId=@TaskId", new { TaskId });
                // Only inserted rows are used, so repeats never create accounts. Grouping keeps
                // one row per number, and its name is the first non-empty AccountName in the
                // group, or null if every one is empty.
                var newAccounts = insertList.Where(t => !string.IsNullOrEmpty(t.AccountNumber) && !accounts.Contains(t.AccountNumber))
                    .GroupBy(t => t.AccountNumber)
                    .Select(g => new t_rs_wxaccount
                    {
                        TaskId = TaskId,
                        AccountNumber = g.Key,
                        AccountName = g.Select(t => t.AccountName).FirstOrDefault(t => !string.IsNullOrEmpty(t)),
                        CreateTime = DateTime.Now
                    }).ToList();
                DBContext.BulkInsert(newAccounts, DBContext.GetTableName<t_rs_wxaccount>());

                result.InsertCount = insertList.Count;
                result.RepeatCount = repeatList.Count;
                result.RepeatList = repeatList.Cast<ImportBase>().ToList();
            }
            return result;
        }

        public List<WXBillDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            dataCache.TryGetValue(importNo, out datas);
            // Returns null when the import number has no entry, and Cast throws if a cached item
            // is not a WXBillDto.
            return datas?.Cast<WXBillDto>().ToList();
        }

        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            var dataCache = ImportProcessFactory.DataCache;
            foreach (var importNo in importNos)
            {
                List<ImportBase> temp;
                dataCache.TryRemove(importNo, out temp);
                // Clear empties the removed list for anything that still holds a reference to it.
                temp?.Clear();
            }
            return new ImportState();
        }

        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            Data = data.Cast<WXBillDto>().ToList();
            SetData(dataCache, ImportNo);
        }

        public void InsertToTable(List<ImportBase> data)
        {
            var mdata = data.Cast<WXBillDto>().Select(K =>
            {
                var row = K.MapTo<t_rs_wxbilldetails>();
                // The DTO's bool becomes the table's int: true is stored as 1, false as 0.
                row.TradeDirection = K.TradeDirection ? 1 : 0;
                return row;
            }).ToList();
            this.DBContext.BulkInsert(mdata, DBContext.GetTableName<t_rs_wxbilldetails>());
        }

        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            // The first batch for an import number creates the list, and later batches append to
            // that same list, so Commit sees all of them.
            var isExsits = dataCache.TryGetValue(importNo, out datas);
            if (!isExsits)
            {
                datas = this.Data.Cast<ImportBase>().ToList();
                dataCache.TryAdd(importNo, datas);
            }
            else
            {
                datas.AddRange(this.Data.Cast<ImportBase>());
            }
        }
    }
}
