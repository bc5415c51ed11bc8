/*
 * Stages mobile bill rows for an import and then finishes the import with later database and cache
 * work. Import appends the batch to the shared cache under ImportNo and bulk-inserts it into
 * t_rs_phonedetails_temp. Commit runs the CommitPhoneBill procedure for ImportNo under
 * ImportProcessFactory.LockObj and returns its output counts. HandleAfterImportCompleted reads the
 * cached rows back for the given import numbers. It fills missing positions from t_rs_jzm and
 * checks which ids exist in t_rs_phonedetails. It then calls the injected cache and extraction
 * services, and finally removes those cache entries. ImportNo and TaskId must be set before these
 * calls, since the SQL reads them.
 */
using Castle.Core;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportMobileDataHandler), IocComponentType.Multiple)]
    public class ImportMobileDataHandler : IImportMobileDataHandler
    {
        //重复判断标识
        private const string CHECK_REPEAT_KEY = "PHONEDETAILSCHECKREPEAT";
        private PersonExtractionStartable _personExtractionStratable;
        private CachePhoneUserInfo _cachePhoneUserInfoStartable;
        private CacheBillStartable _cacheBillStartable;
        private ICommonManager _commonManager;
        /// <summary>
        /// Only the person extraction service is added to this list. The other two services are
        /// called directly in HandleAfterImportCompleted.
        /// </summary>
        List<IStartable> list = new List<IStartable>();

        public ImportMobileDataHandler(Data.IMysqlDb DBContext, 
                                       PersonExtractionStartable personExtractionStratable,
                                       CachePhoneUserInfo cachePhoneUserInfoStartable,
                                       CacheBillStartable cacheBillStartable,
                                       ICommonManager commonManager)
        {
            this.DBContext = DBContext;
            _personExtractionStratable = personExtractionStratable;
            list.Add(_personExtractionStratable);
            _cachePhoneUserInfoStartable = cachePhoneUserInfoStartable;
            _cacheBillStartable = cacheBillStartable;
            _commonManager = commonManager;
        }

        public string ImportNo { get; set; }
        public string TaskId { get; set; }
        public List<MobileDataDto> Data { get; set; }

        public Data.IMysqlDb DBContext { get; set; }

        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            // This lock object is shared with the base station handler's insert, so those database
            // steps don't overlap.
            lock (ImportProcessFactory.LockObj)
            {
                ImportState state = new ImportState();

                //执行存储过程
                string spName = "CommitPhoneBill";
                int outTime = 180;
                var pars = new DynamicParameters();
                pars.Add("@inImportNo", ImportNo);
                // The output names must match the procedure's parameters as written. Their values
                // are read back with pars.Get after the call, so they stay 0 only if the procedure
                // never sets them.
                pars.Add("@outRepaceCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                pars.Add("@outInsertCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                DBContext.SqlDapper.ExecuteCommand(spName, pars, outTime, System.Data.CommandType.StoredProcedure);
                state.RepeatCount = pars.Get<int>("@outRepaceCount");
                state.InsertCount = pars.Get<int>("@outInsertCount");
                return state;
            }
            
        }

        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            //处理数据入库
            Data = data.Cast<MobileDataDto>().ToList();
            // The batch is cached before the insert, so HandleAfterImportCompleted can still find
            // it under ImportNo.
            SetData(dataCache,ImportNo);
            InsertToTable(data);                   
        }

        public List<MobileDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            dataCache.TryGetValue(importNo, out List<ImportBase> data);
            return data?.Cast<MobileDataDto>()?.ToList();
        }

        /// <summary>
        /// Unlike the base station handler, this method always appends Data. It creates the empty
        /// list first if the key is new.
        /// </summary>
        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            if (!dataCache.TryGetValue(importNo, out List<ImportBase> data))
            {
                data = new List<ImportBase>();
                dataCache.TryAdd(importNo, data);
            }
            data.AddRange(Data.Cast<ImportBase>());
        }

        //获取成功插入数据的Id
        private List<string> GetInsertedIds(List<string> importNos)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("@TaskId", TaskId);
            parameters.Add("@ImportNos", importNos);
            // The import numbers go in as one list parameter for the IN clause, limited to the
            // current TaskId.
            var ids = DBContext.SqlDapper.GetModelList<string>("select Id From t_rs_phonedetails  where TaskId=@TaskId and ImportNo In @ImportNos", parameters);
            return ids;
        }
        /// <summary>
        /// 数据合法校验
        /// </summary>
        /// <param name="invalidData"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<MobileDataDto> ValidData(List<MobileDataDto> invalidData, List<MobileDataDto> data)
        {
            return data;
        }

        public void InsertToTable(List<ImportBase> data)
        {
            //转换DTO
            var insertData = data.Select(K => K.MapTo<t_rs_phonedetails_temp>()).ToList();

            //插入库表
            var tableName = DBContext.GetTableName<t_rs_phonedetails_temp>();
            DBContext.BulkInsert(insertData, tableName);
        }

        /// <summary>
        /// Returns the target phones found for the task as ListName. RepeatList holds the cached
        /// rows whose Id never appeared in t_rs_phonedetails.
        /// </summary>
        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            ImportState state = new ImportState();
            // Despite its name, this collects every cached row for the given import numbers.
            List<ImportBase> invalidData = new List<ImportBase>();
            var dataCache = ImportProcessFactory.DataCache;
            foreach (var importNo in importNos)
            {
                var tmp = GetData(dataCache, importNo);
                if (tmp != null)
                {
                    invalidData.AddRange(tmp);
                }
            }
            //更新基站信息
            DBContext.SqlDapper.ExecuteCommand("update t_rs_phonedetails a ,t_rs_jzm b  \r\n                                                 set a.POSITION = b.dm\r\n                                                 where a.TaskId = @TaskId and a.POSITION = ''  and  CONCAT(a.LAC,'-',a.CID) = b.JZM ;", new { TaskId = TaskId });

            // ToDictionary throws if the query returns the same Id twice.
            var insertSuccessIds = GetInsertedIds(importNos);
            var idDics = insertSuccessIds.ToDictionary(K => K, V => V);
            // insertedData includes rows that were not found in the table. updateData below keeps
            // only those whose Id was.
            var insertedData = AutoMapperHelper.MapToList<PhoneDetailsDto>(invalidData.Cast<MobileDataDto>()).ToList();
            var unmatchData = invalidData.Where(T => idDics.ContainsKey(T.Id) == false).ToList();
            _cachePhoneUserInfoStartable.PhoneUserInfoExtrationHandle(TaskId, insertSuccessIds, insertedData);
            var updateData = insertedData.Where(t => idDics.ContainsKey(t.Id)).ToList();

            //更新话单中通讯录信息
            _commonManager.SetPhoneUserInfo(TaskId, updateData);
            //更新合并话单，将主、被叫个人补入
            _cacheBillStartable.UpdatePhonBills(TaskId, updateData);

            //作业级人员提取
            Parallel.ForEach(this.list,new ParallelOptions() { MaxDegreeOfParallelism=1}, (t,s) => {
                try
                {
                    if (t is PersonExtractionStartable personExtractionStartable)
                    {
                        //先做个人信息提取，获得提取的本案目标手机号信息
                        var taskTargetPhones = personExtractionStartable.PhoneBillExtractTargetHandle(TaskId, idDics, insertedData);
                        state.ListName = taskTargetPhones;
                        if (taskTargetPhones != null)
                        {
                            //准备查询条件
                            var taskTargetPhoneDics = taskTargetPhones.ToDictionary(T => T, V => V);
                            foreach (var item in importNos)
                            {
                                var phones = insertedData.Where(m => m.ImportNo == item&&m.PhoneNO != null&&taskTargetPhoneDics.ContainsKey(m.PhoneNO)).Select(m => m.PhoneNO).Distinct().ToList();
                                DynamicParameters parameters = new DynamicParameters();
                                parameters.Add("@TaskId", TaskId);
                                parameters.Add("@ImportNo", item);
                                // Stores at most 100 distinct target numbers per import as one
                                // comma-joined string. For example, 150 matches are stored as the
                                // first 100.
                                parameters.Add("@TragetNumber", string.Join(",", phones.Take(100).ToList()));
                                DBContext.SqlDapper.ExecuteCommand("UPDATE t_rs_importfilerecord set TARGETNUMBER = @TragetNumber  where TASKID = @TaskId and IMPORTNO = @ImportNo;", parameters);
                            }
                        }
                    }
                                   
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError("数据入库后相关业务处理报错", ex);
                }
                
            });

            state.RepeatList = unmatchData;
            //进行完成后清空
            importNos.ForEach(no => ImportProcessFactory.DataCache.TryRemove(no, out _));
            return state;
        }
    }
}
