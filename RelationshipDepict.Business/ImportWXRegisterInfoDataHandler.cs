/*
 * Imports WeChat (Tenpay) registration rows in two stages. Import casts a batch and appends it
 * through SetData to a shared cache keyed by ImportNo. Commit reads every batch cached for that
 * number, keeps rows whose EqualHash is neither stored for the TaskId nor seen earlier in the
 * batch, and bulk-inserts them under ImportProcessFactory.LockObj. HandleAfterImportCompleted
 * removes and clears the cached lists afterwards.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 微信（财付通）注册信息入库：同一任务下EqualHash已存在的行不再入库
    /// </summary>
    [IocRegister(typeof(IImportWXRegisterInfoDataHandler), IocComponentType.Integrated)]
    public class ImportWXRegisterInfoDataHandler : IImportWXRegisterInfoDataHandler
    {
        public ImportWXRegisterInfoDataHandler(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        public List<WXRegisterInfoDto> Data { get; set; }

        public string ImportNo { get; set; }

        public string TaskId { get; set; }

        public IMysqlDb DBContext { get; set; }

        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState result = new ImportState();
            // With no cache entry the list is empty, and Commit returns zero inserts and zero
            // repeats.
            var sourceData = GetData(dataCache, ImportNo) ?? new List<WXRegisterInfoDto>();
            lock (ImportProcessFactory.LockObj)
            {
                // The set starts with the task's stored hashes, and Add rejects both those and a
                // hash already accepted from this batch. Example: stored {7}, and a batch with
                // hashes 7, 9, 9 inserts one row and reports two repeats.
                var exists = new HashSet<int>(DBContext.SqlDapper.GetModelList<int>(
                    "select EqualHash from t_rs_wxregisterinfo where TaskId=@TaskId", new { TaskId }));
                var insertList = new List<WXRegisterInfoDto>();
                var repeatList = new List<WXRegisterInfoDto>();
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
                // Rows are mapped field by field with MapTo and written in one bulk insert.
                InsertToTable(insertList.Cast<ImportBase>().ToList());

                result.InsertCount = insertList.Count;
                result.RepeatCount = repeatList.Count;
                result.RepeatList = repeatList.Cast<ImportBase>().ToList();
            }
            return result;
        }

        public List<WXRegisterInfoDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            dataCache.TryGetValue(importNo, out datas);
            return datas?.Cast<WXRegisterInfoDto>().ToList();
        }

        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            var dataCache = ImportProcessFactory.DataCache;
            foreach (var importNo in importNos)
            {
                List<ImportBase> temp;
                dataCache.TryRemove(importNo, out temp);
                // Clearing the removed list frees its rows even if another reference to it
                // remains.
                temp?.Clear();
            }
            return new ImportState();
        }

        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            Data = data.Cast<WXRegisterInfoDto>().ToList();
            SetData(dataCache, ImportNo);
        }

        public void InsertToTable(List<ImportBase> data)
        {
            var mdata = data.Select(K => K.MapTo<t_rs_wxregisterinfo>()).ToList();
            this.DBContext.BulkInsert(mdata, DBContext.GetTableName<t_rs_wxregisterinfo>());
        }

        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            // A new import number gets a fresh list, and an existing one has the batch appended,
            // so repeated Import calls accumulate.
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
