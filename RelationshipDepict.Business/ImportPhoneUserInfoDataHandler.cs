/*
 * Stages imported phone user records in a shared cache keyed by import number, then writes them to
 * t_rs_phoneuserinfo and refreshes the in-memory phone cache. Import casts a batch, and SetData
 * appends it under ImportNo. Commit later reads that batch back, collapses rows with equal
 * EqualHash, and checks each row against the cached record for its Phone: it becomes either a new
 * row or a merged replacement. Writes and the cache refresh run under
 * ImportProcessFactory.LockObj, which the TeFuHao handler also takes. HandleAfterImportCompleted
 * runs the follow-up cache step and drops the staged batches for the given import numbers.
 */
using Castle.Core;
using Dapper;
using Dapper.Contrib.Extensions;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using RelationshipDepict.Dto.Enum;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportPhoneUserInfoDataHandler), IocComponentType.Integrated)]
    public class ImportPhoneUserInfoDataHandler : IImportPhoneUserInfoDataHandler
    {
        /// <summary>
        /// Components that get a post-import step in HandleAfterImportCompleted; the constructor
        /// puts the phone cache here as its one entry.
        /// </summary>
        List<IStartable> list = new List<IStartable>();
        public ImportPhoneUserInfoDataHandler(IMysqlDb DBContext, CachePhoneUserInfo CachePhoneUserInfo)
        {
            this.DBContext = DBContext;
            this.CachePhoneUserInfo = CachePhoneUserInfo;
            list.Add(CachePhoneUserInfo);
        }

        public List<PhoneUserInfoDataDto> Data { get; set; }

        /// <summary>
        /// Key of this handler's batch in the shared cache; Import, Commit and the cleanup all read
        /// it, so it must be set before they run.
        /// </summary>
        public string ImportNo { get; set; }

        public string TaskId { get; set; }

        public IMysqlDb DBContext { get; set; }

        public CachePhoneUserInfo CachePhoneUserInfo { get; set; }

        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState result = new ImportState();
            List<PhoneUserInfoDataDto> MustInsertList = new List<PhoneUserInfoDataDto>();
            List<PhoneUserInfoDataDto> MustUpdateList = new List<PhoneUserInfoDataDto>();
            List<PhoneUserInfoDataDto> MustMergeDataList = new List<PhoneUserInfoDataDto>();

            var sourceData = GetData(dataCache, ImportNo);
            // Rows with the same EqualHash count once: only the first in batch order is kept, so a
            // later duplicate's values are dropped rather than merged.
            var dic = sourceData.GroupBy(t => t.EqualHash)
                .ToDictionary(T => T.Key, V => V.FirstOrDefault()).ToList();
            foreach (var item in dic)
            {
                PhoneUserInfoDataDto PhoneUserInfoDataDto = item.Value;
                if (PhoneUserInfoDataDto == null)
                {
                    continue;
                }
                // Existing data is matched by Phone through the cache, not by a database query, so
                // the result depends on the cache's current contents.
                PhoneUserInfoDto exsitData = CachePhoneUserInfo.GetPhoneUserInfoDto(PhoneUserInfoDataDto.Phone);
                if (exsitData == null)
                {
                    MustInsertList.Add(PhoneUserInfoDataDto);
                    continue;
                }
                // A phone already on record counts as a repeat only when the stored Name is not
                // blank; either way the record is still merged below.
                if (!StringHelper.IsNullOrEmptyOrWhiteSpace(exsitData.Name))
                {
                    MustUpdateList.Add(PhoneUserInfoDataDto);
                }
                PhoneUserInfoDataDto MergeDataDto = null;
                // The merge starts from the stored record, so its Id is what the delete below
                // targets.
                MergeDataDto = exsitData.MapTo<PhoneUserInfoDataDto>();
                // When the stored Source is 1, stored values win and the import only fills blanks;
                // otherwise each non-blank imported value overwrites. Example: stored Name "A"
                // with blank Lxr, imported Name "B" and Lxr "C": Source 1 gives Name "A", Lxr "C",
                // and any other Source gives Name "B", Lxr "C".
                if (MergeDataDto.Source == 1)
                {
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(MergeDataDto.Name)) { MergeDataDto.Name = PhoneUserInfoDataDto.Name; }
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(MergeDataDto.Lxdh)) { MergeDataDto.Lxdh = PhoneUserInfoDataDto.Lxdh; }
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(MergeDataDto.Lxr)) { MergeDataDto.Lxr = PhoneUserInfoDataDto.Lxr; }
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(MergeDataDto.LxrDz)) { MergeDataDto.LxrDz = PhoneUserInfoDataDto.LxrDz; }
                    if (!MergeDataDto.ZJRQ.HasValue) { MergeDataDto.ZJRQ = PhoneUserInfoDataDto.ZJRQ; }
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(MergeDataDto.CardType)) { MergeDataDto.CardType = PhoneUserInfoDataDto.CardType; }
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(MergeDataDto.CardNo)) { MergeDataDto.CardNo = PhoneUserInfoDataDto.CardNo; }
                }
                else
                {
                    if (!StringHelper.IsNullOrEmptyOrWhiteSpace(PhoneUserInfoDataDto.Name)) { MergeDataDto.Name = PhoneUserInfoDataDto.Name; }
                    if (!StringHelper.IsNullOrEmptyOrWhiteSpace(PhoneUserInfoDataDto.Lxdh)) { MergeDataDto.Lxdh = PhoneUserInfoDataDto.Lxdh; }
                    if (!StringHelper.IsNullOrEmptyOrWhiteSpace(PhoneUserInfoDataDto.Lxr)) { MergeDataDto.Lxr = PhoneUserInfoDataDto.Lxr; }
                    if (!StringHelper.IsNullOrEmptyOrWhiteSpace(PhoneUserInfoDataDto.LxrDz)) { MergeDataDto.LxrDz = PhoneUserInfoDataDto.LxrDz; }
                    if (PhoneUserInfoDataDto.ZJRQ.HasValue) { MergeDataDto.ZJRQ = PhoneUserInfoDataDto.ZJRQ; }
                    if (!StringHelper.IsNullOrEmptyOrWhiteSpace(PhoneUserInfoDataDto.CardType)) { MergeDataDto.CardType = PhoneUserInfoDataDto.CardType; }
                    if (!StringHelper.IsNullOrEmptyOrWhiteSpace(PhoneUserInfoDataDto.CardNo)) { MergeDataDto.CardNo = PhoneUserInfoDataDto.CardNo; }
                }
                MustMergeDataList.Add(MergeDataDto);
            }
            // The shared lock keeps other commits from interleaving with these inserts, the
            // delete-and-reinsert and the cache refresh.
            lock (ImportProcessFactory.LockObj)
            {
                InsertToTable(MustInsertList.Cast<ImportBase>().ToList());
                if (MustMergeDataList.Count > 0)
                {
                    var Ids = MustMergeDataList.Select(t => t.Id);
                    var deleteSql = @"delete from  t_rs_phoneuserinfo where id in @Ids";
                    // Merged rows are replaced rather than updated: the old rows are deleted by Id
                    // and the merged versions are bulk-inserted again.
                    DBContext.SqlDapper.ExecuteCommand(deleteSql, new { Ids = Ids.ToList() });
                    InsertToTable(MustMergeDataList.Cast<ImportBase>().ToList());
                }
                CachePhoneUserInfo.Update();
            }
            result.InsertCount = MustInsertList.Count;
            // RepeatCount counts only repeats whose stored Name is set, not every merged row.
            result.RepeatCount = MustUpdateList.Count;
            result.RepeatList = MustUpdateList.Select(T => (ImportBase)T).ToList();
            return result;
        }

        /// <summary>
        /// Returns null when nothing is staged under importNo; the cast throws if the staged list
        /// holds another import type.
        /// </summary>
        public List<PhoneUserInfoDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            dataCache.TryGetValue(importNo, out datas);
            return datas?.Cast<PhoneUserInfoDataDto>().ToList();
        }

        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            ImportState state = new ImportState();
            List<ImportBase> datas = new List<ImportBase>();
            var dataCache = ImportProcessFactory.DataCache;
            foreach (var importNo in importNos)
            {
                var data = GetData(dataCache, importNo);
                if (data != null)
                {
                    datas.AddRange(data);
                }
            }
            // A parallelism of one makes the components run one at a time.
            Parallel.ForEach(list, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (t, s) =>
            {
                try
                {
                    var target = t as CachePhoneUserInfo;
                    if (target != null)
                    {
                        var dtos = datas.Cast<PhoneUserInfoDataDto>().MapToList<PhoneUserInfoDto>();
                        target.UpdatePhoneQCellCoreHandle();
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the follow-up step is logged and swallowed, so the staged
                    // batches below are still removed.
                    LogLocalFactory.LogError("导入手机资料数据入库后相关业务处理报错", ex);
                }
                List<ImportBase> temp;
                // Removes this handler's own batch and then each listed one; clearing a removed
                // list also empties it for any code still holding it. Removing a key that is
                // already gone does nothing.
                dataCache.TryRemove(ImportNo, out temp);
                temp?.Clear();
                foreach (var no in importNos)
                {
                    dataCache.TryRemove(no, out temp);
                    temp?.Clear();
                }
            });
            return state;
        }

        private List<string> GetInsertedIds(List<string> importNos)
        {
            var param = new DynamicParameters();
            param.Add("@TaskId", TaskId);
            param.Add("@ImportNos", importNos);
            // Dapper expands the ImportNos list into the IN clause, giving Ids of rows for this
            // TaskId under any of the given import numbers.
            return DBContext.SqlDapper.GetModelList<string>($"select Id From t_rs_phoneuserinfo  where TaskId=@TaskId and ImportNo In @ImportNos", param);
        }

        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            // Throws InvalidCastException if any item is not a PhoneUserInfoDataDto.
            Data = data.Cast<PhoneUserInfoDataDto>().ToList();
            SetData(dataCache, ImportNo);
        }

        public void InsertToTable(List<ImportBase> data)
        {
            var mdata = data.Select(K => K.MapTo<t_rs_phoneuserinfo>()).ToList();
            var tablename = DBContext.GetTableName<t_rs_phoneuserinfo>();
            this.DBContext.BulkInsert(mdata, tablename);
        }

        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            // The first batch for an import number creates the cached list; later batches are
            // appended to that same list.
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
