/*
 * Stages imported bank bill rows, moves the new ones into the bank card detail table, and then
 * runs the follow-up work on what was imported. Import is called per batch: it appends the rows to
 * a shared cache keyed by ImportNo and bulk-inserts them into a temp table. Commit, under a shared
 * lock, copies temp rows whose EqualHash is not yet in the detail table for the task, clears the
 * import's temp rows and reports insert and repeat counts. HandleAfterImportCompleted then gathers
 * the cached rows of several imports, splits them into inserted and repeated, runs the extraction,
 * cache, collision and tag steps, and drops those cache entries. ImportNo and TaskId must be set
 * before these calls.
 */
using Castle.Core;
using Dapper;
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportBankBillDataHandler), IocComponentType.ClassInterfaces)]
    public class ImportBankBillDataHandler : IImportBankBillDataHandler
    {
        /// <summary>
        /// Rows per BulkInsert call in Commit.
        /// </summary>
        private const int PAGESIZE = 10000;//10000条

        private PersonExtractionStartable _personExtractionStratable;
        private CacheBankCardUserInfoStartable _cacheBankCardUserInfoStartable;
        private BillRepeatStarable _billRepeatStarable;
        private CacheTagsStartable _cacheTagsStartable;
        private CacheBillStartable _cacheBillStartable;

        private IBankDataManager _bankdataManager;
        private ICommonManager _commonManager;

        /// <summary>
        /// Holds the four startables added in the constructor, in that order;
        /// HandleAfterImportCompleted runs over it in parallel, while _cacheBillStartable is not in
        /// it and is called directly.
        /// </summary>
        List<IStartable> list = new List<IStartable>();

        public ImportBankBillDataHandler(
            IMysqlDb DBContext,
            PersonExtractionStartable personExtractionStratable,
            CacheBankCardUserInfoStartable cacheBankCardUserInfoStartable,
            BillRepeatStarable billRepeatStarable,
            CacheTagsStartable cacheTagsStartable,
            CacheBillStartable cacheBillStartable,
            IBankDataManager bankdataManager,
            ICommonManager commonManager
            )
        {
            this.DBContext = DBContext;
            _bankdataManager = bankdataManager;

            _personExtractionStratable = personExtractionStratable;
            list.Add(_personExtractionStratable);
            _cacheBankCardUserInfoStartable = cacheBankCardUserInfoStartable;
            list.Add(_cacheBankCardUserInfoStartable);
            _billRepeatStarable = billRepeatStarable;
            list.Add(_billRepeatStarable);
            _cacheTagsStartable = cacheTagsStartable;
            list.Add(_cacheTagsStartable);

            _cacheBillStartable = cacheBillStartable;
            _commonManager = commonManager;
        }

        public string ImportNo { get; set; }
        public string TaskId { get; set; }
        public List<BankBillDataDto> Data { get; set; }
        public IMysqlDb DBContext { get; set; }

        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            // The shared lock keeps one commit at a time, because the detail table is checked for
            // repeats and then written.
            lock (ImportProcessFactory.LockObj)
            {
                // All rows received for this import, repeats included, so RepeatCount can be taken
                // against it.
                var datas = GetData(dataCache, this.ImportNo);//当前数据集合
                var state = new ImportState();
                // Picks this import's temp rows whose EqualHash has no match among the task's
                // detail rows, at most one row per EqualHash, so repeats within the import and
                // repeats of earlier imports are both left out.
                var sql = @"  SELECT tall.* FROM t_rs_bankcarddetails_temp tall
 Left JOIN t_rs_bankcarddetails t
 ON tall.EqualHash = t.EqualHash
  And t.TaskId = @TaskId
where tall.TASKID = @TaskId
and tall.ImportNo = @ImportNo
  And t.id is null
group by tall.EqualHash;";
                var insertData = AutoMapperHelper.MapToList<t_rs_bankcarddetails>(DBContext.SqlDapper.GetModelList<BankBillDataDto>(sql, new { TaskId = TaskId, ImportNo = ImportNo }, true));
                #region 为了避免Entity Framework性能代价巨大，因此使用Dapper批量插入.
                var tbname = DBContext.GetTableName<t_rs_bankcarddetails>();
                // Number of pages, rounded up: 25000 rows give Ceiling(2.5) = 3 calls of 10000,
                // 10000 and 5000; 0 rows give none.
                var i = (int)Math.Ceiling(insertData.Count / (PAGESIZE + 0.0));
                for (int j = 0; j < i; j++)
                {
                    var list = insertData.Skip(j * PAGESIZE).Take(PAGESIZE).ToList();
                    var rows = DBContext.BulkInsert<t_rs_bankcarddetails>(list, tbname);
                    state.InsertCount += rows;
                }
                // Only this import's rows leave the temp table; rows other imports staged but
                // had not committed yet stay for their own commit.
                var tsql = @"DELETE FROM t_rs_bankcarddetails_temp WHERE ImportNo = @ImportNo;   ";
                DBContext.SqlDapper.ExecuteCommand(tsql, new { ImportNo = ImportNo });
                #endregion
                // Example: 120 cached rows with 100 inserted give 20 repeats.
                state.RepeatCount = datas.Count - state.InsertCount;
                return state;
            }
        }

        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            // Data must be set first, because SetData appends Data to the cache; the cast throws
            // InvalidCastException if an item is not a BankBillDataDto.
            Data = data.Cast<BankBillDataDto>().ToList();
            SetData(dataCache, this.ImportNo);
            // Staging rows are written for each batch; they only reach the detail table in Commit.
            InsertToTable(data);
        }

        public List<BankBillDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> result;
            dataCache.TryGetValue(importNo, out result);
            // Returns null when nothing was cached for the import number; the ToList below throws
            // if any cached item is not a BankBillDataDto.
            if (result == null) return null;
            var datas = result.Cast<BankBillDataDto>();
            if (datas == null) return null;
            return datas.ToList();
        }

        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> result;
            // The first batch of an import number creates its list; later batches append to that
            // same list.
            if (!dataCache.TryGetValue(importNo, out result))
            {
                result = new List<ImportBase>();
                dataCache.TryAdd(importNo, result);
            }
            result.AddRange(Data.Cast<ImportBase>().ToList());
        }

        private List<string> GetInsertedIds(List<string> importNos)
        {
            var p = new DynamicParameters();
            p.Add("@TaskId", TaskId);
            p.Add("@ImportNos", importNos);
            // Ids of the task's detail rows from these imports, that is, the rows Commit actually
            // inserted.
            var ret = DBContext.SqlDapper.GetModelList<string>("select Id From t_rs_bankcarddetails  where TaskId=@TaskId and ImportNo In @ImportNos", p, true); //检测新增是否重复
            return ret;
        }

        public void InsertToTable(List<ImportBase> data)
        {
            var dataModels = data.Select(K => { return AutoMapperHelper.MapTo<t_rs_bankcarddetails_temp>(K); }).ToList();
            var tbname = DBContext.GetTableName<t_rs_bankcarddetails_temp>();
            DBContext.BulkInsert<t_rs_bankcarddetails_temp>(dataModels, tbname);
        }

        /// <summary>
        /// 导入完成后处理：提取开户信息、更新资金缓存、提取目标账户、碰撞重复流水及添加标签
        /// </summary>
        /// <param name="importNos"></param>
        /// <returns></returns>
        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            ImportState state = new ImportState();
            var dataList = new List<ImportBase>();
            var tagList = new List<BankCardDetailsDto>();

            // The same cache that Import filled, read through the factory.
            ConcurrentDictionary<string, List<ImportBase>> dataCache = ImportProcessFactory.DataCache;
            foreach (var item in importNos)
            {
                var bankbilldata = GetData(dataCache, item);
                if (bankbilldata != null)
                {
                    dataList.AddRange(bankbilldata);
                }
            }

            var dtos = AutoMapperHelper.MapToList<BankCardDetailsDto>(dataList.Cast<BankBillDataDto>());//导入的全部数据

            var insertNos = GetInsertedIds(importNos);
            var iDic = insertNos.ToDictionary(T => { return T; }, V => { return V; });
            // Cached rows whose Id is among the inserted ids, taken through Clone; these feed the
            // account, bill cache and tag steps.
            var insertDtos = dtos.Where(t => { return iDic.ContainsKey(t.Id); }).Select(t => { return t.Clone() as BankCardDetailsDto; }).ToList();//入库的数据
            // Cached rows with no inserted id were repeats and are returned to the caller as
            // RepeatList.
            var repeatList = dataList.Where(T => !iDic.ContainsKey(T.Id)).ToList();//明细表重复数据

            #region 碰撞相同账号数据
            List<string> sameBillRepeateIds = null;

            Dictionary<int, List<string>> templateDic = new Dictionary<int, List<string>>();
            // Bill template types from the shared cache; an empty dictionary is used when the key
            // is absent.
            if (DataCache.ContainsKey("bill/billtemplatetype"))
            {
                templateDic = DataCache.Get<Dictionary<int, List<string>>>("bill/billtemplatetype");
            }

            #endregion
            // Each follow-up step has its own try/catch that only logs, so a failure leaves the
            // later steps and the returned state in place.
            try
            {
                _cacheBankCardUserInfoStartable.BankCardUserInfoExtrationHandle(TaskId, dtos);
            }
            catch (Exception exfk)
            {
                LogLocalFactory.LogError("数据入库后提取开户信息业务处理报错", exfk);
            }

            try
            {
                // Followed bank cards of the task keyed by AccountNumber, keeping the first card
                // per number.
                var list = _bankdataManager.GetTaskBankCardList(TaskId).Where(a => a.IsFollow == (int)IsFollow.Follow).GroupBy(T => { return T.AccountNumber; }).ToDictionary(K => { return K.Key; }, V => { return V.FirstOrDefault(); });
                _commonManager.SetBankAccountInfo(TaskId, insertDtos, list);
                _cacheBillStartable.UpdateBankBills(TaskId, insertDtos);
                // All of the task's bills from the cache, used after the parallel loop to fill
                // SameBillRepeatList; it stays empty if this block fails.
                tagList = _cacheBillStartable.GetTaskAllBANKBills(TaskId);//获取所有的入账流水
            }
            catch (Exception exfk)
            {
                LogLocalFactory.LogError("数据入库后更新资金缓存数据业务处理报错", exfk);
            }

            // At most two items run at once; each item is matched by type to its step, and
            // Parallel.ForEach returns only after all are done, so values set inside can be read
            // afterwards.
            System.Threading.Tasks.Parallel.ForEach(list, new ParallelOptions { MaxDegreeOfParallelism = 2 }, (t, s) =>
            {
                try
                {
                    var T1 = t as PersonExtractionStartable;

                    if (T1 != null)
                    {
                        var ret = T1.BankBillExtractTargetInfoHandle(TaskId, templateDic, iDic, dtos);
                        state.ListName = ret;//涉及账户数据
                        if (ret != null)
                        {
                            foreach (var item in importNos)
                            {
                                // Distinct master accounts of this import that the extraction
                                // returned, e.g. accounts x and y become "x,y".
                                var numList = dtos.Where(m => m.ImportNo == item && ret.Contains(m.MasterAccount)).Select(m => m.MasterAccount).Distinct().ToList();
                                var p = new DynamicParameters();
                                p.Add("@TaskId", TaskId);
                                p.Add("@ImportNo", item);
                                // Only the first 40 accounts are joined into TARGETNUMBER.
                                p.Add("@TragetNumber", string.Join(",", numList.Take(40).ToList()));//只保留40条
                                DBContext.SqlDapper.ExecuteCommand("UPDATE t_rs_importfilerecord set TARGETNUMBER = @TragetNumber  where TASKID = @TaskId and IMPORTNO = @ImportNo;", p);
                            }
                        }
                    }
                    else
                    {
                        var T2 = t as BillRepeatStarable;

                        if (T2 != null)
                        {
                            // Ids of bills that the collision step found to be the same, read
                            // after the loop.
                            sameBillRepeateIds = T2.BillRepeatHandle(TaskId, importNos);
                        }
                        else
                        {
                            var ctStar = t as CacheTagsStartable;
                            if (ctStar != null)
                            {
                                ctStar.AddTagHandle((int)CacheTagModel.BILL, TaskId, string.Empty, insertDtos);
                            }
                        }
                    }
                }
                catch (Exception exfk)
                {
                    LogLocalFactory.LogError("数据入库后相关业务处理报错", exfk);
                }
            });


            // Stays null when the collision step did not run or threw, leaving SameBillRepeatList
            // unset.
            if (sameBillRepeateIds != null)
            {
                var sDic = sameBillRepeateIds.ToDictionary(K => { return K; }, V => { return V; });//碰撞得到的流水
                state.SameBillRepeatList = AutoMapperHelper.MapToList<BankBillDataDto>(tagList.Where(a => sDic.ContainsKey(a.Id))).Cast<ImportBase>().ToList();//碰撞相同流水数据
            }
            state.RepeatList = repeatList;
            // Removes the cache entries for the import numbers of this call only.
            foreach (var item in importNos)
            {
                List<ImportBase> removed;
                dataCache.TryRemove(item, out removed);
            }

            return state;
        }
    }
}
