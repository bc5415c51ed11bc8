/*
 * Loads base station code rows into t_rs_jzm while skipping code and name pairs already stored or
 * repeated in the batch. Each Import call casts the batch and runs InsertData. InsertData does the
 * database check, the paged bulk insert and the repeat tally while holding
 * ImportProcessFactory.LockObj. It records one ImportState per call, and Commit later adds those
 * states together. InsertToTable maps each row through MapToBaseStationCodeInfo. Code goes to JZM
 * and Name goes to DM, the same pair the repeat check hashes.
 */
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Security;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportBaseStationCodeDataHandler), IocComponentType.Multiple)]
    public class ImportBaseStationCodeDataHandler: IImportBaseStationCodeDataHandler
    {
        public string ImportNo { get; set; }
        public string TaskId { get; set; }
        public List<BaseStationCodeDataDto> Data { get; set; }

        public Data.IMysqlDb DBContext { get; set; }

        /// <summary>
        /// One entry is added per Import call on this instance, and Commit reads the entries back.
        /// This works because the handler is registered as Multiple, so each resolve gets its own
        /// instance.
        /// </summary>
        public List<ImportState> ImprtStateList { get; set; }= new List<ImportState>();

        //重复判断标识
        private const string CHECK_REPEAT_KEY = "BASESTATIONCODECHECKREPEAT";

        //每页数量
        private const int PAGESIZE = 100000;

        public ImportBaseStationCodeDataHandler(Data.IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }
        /// <summary>
        /// Adds up the insert and repeat counts of every recorded batch. For example, states with 3
        /// and 5 inserts give 8. If nothing was imported, it returns a new ImportState with its
        /// default values.
        /// </summary>
        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState state = new ImportState();

            foreach (var item in ImprtStateList)
            {
                state.InsertCount += item.InsertCount;
                state.RepeatCount += item.RepeatCount;
                // The first non-empty RepeatList is kept as the list itself. Later batches'
                // repeats are then appended into that same list object.
                if (state.RepeatList!=null && state.RepeatList.Any())
                {
                    state.RepeatList.AddRange(item.RepeatList);
                }
                else
                {
                    state.RepeatList = item.RepeatList;
                }

            }
            return state;
        }

        /// <summary>
        /// Data must be set here before SetData runs, because SetData reads it.
        /// </summary>
        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            //处理数据入库
            Data = data.Cast<BaseStationCodeDataDto>().ToList();
            ImportState state = InsertData(Data);
            ImprtStateList.Add(state);
        }

        /// <summary>
        /// Returns an ImportState whose InsertCount is the number of unique new rows. Every other
        /// row goes to RepeatCount and RepeatList.
        /// </summary>
        private ImportState InsertData(List<BaseStationCodeDataDto> data)
        {
            ImportState state = new ImportState();
            List<BaseStationCodeDto> validDataList = new List<BaseStationCodeDto>();
             //查询数据是否存在,以基站号、基站名称为唯一标识
             //有效数据
             List<BaseStationCodeDataDto> validData = new List<BaseStationCodeDataDto>();
            //重复数据
            List<BaseStationCodeDataDto> repeatData = new List<BaseStationCodeDataDto>();
            //无效数据
            List<BaseStationCodeDataDto> invalidData = new List<BaseStationCodeDataDto>();
            // Rows are grouped by the MD5 of Code followed by Name. This matches
            // md5(concat(JZM,DM)) in the query below. For example, Code "A1" and Name "X" both
            // hash "A1X".
            var list = data.GroupBy(T => (T.Code+T.Name).Md5()).ToList();
            // The same lock is taken by ImportMobileDataHandler.Commit. Reading the existing keys
            // and inserting happen as one step. Without the lock, two concurrent imports could
            // both find a pair absent and both insert it.
            lock (ImportProcessFactory.LockObj)
            {
                var repeatDataInfoCodes = DBContext.SqlDapper.GetModelList<string>("select md5(concat(JZM,DM)) md5 from t_rs_jzm").Distinct();
                // This is a left outer join: t is null only when no stored row has the group's
                // hash.
                var nameList = (from g in list
                                join temp in repeatDataInfoCodes on g.Key
                                equals temp into tmpData
                                from t in tmpData.DefaultIfEmpty()
                                select new { g, t });
                foreach (var item in nameList)
                {
                    if (item.t != null)
                    {
                        // The pair is already in the table, so every row in the group counts as a
                        // repeat.
                        repeatData.AddRange(item.g);
                    }
                    else
                    {
                        var respData = ValidData(invalidData, item.g.ToList());
                        // Within a new pair, only the first row is kept and any later duplicates
                        // count as repeats.
                        for (int i = 0; i < respData.Count; i++)
                        {
                            if (i == 0)
                                validData.Add(respData[i]);
                            else
                                repeatData.Add(respData[i]);
                        }
                    }
                }

                //转换成BaseStationCode集合
                foreach (var item in validData)
                {
                    var baseStationCodeData = AutoMapperHelper.MapTo<BaseStationCodeDto>(item);
                    validDataList.Add(baseStationCodeData);
                }

                // Rounds up so that a partial last page is still written. For example, 250001 rows
                // give 3 pages: 100000, 100000 and 50001. Zero rows give 0 pages and no insert.
                var insertCount = (int)Math.Ceiling(validData.Count / (double)PAGESIZE);
                for (var i = 0; i < insertCount; i++)
                {
                    // Pages are taken from validData, so rows counted as repeats are not written.
                    var pageData = validData.Skip(i * PAGESIZE).Take(PAGESIZE).ToList();
                    InsertToTable(pageData?.Cast<ImportBase>().ToList());
                }
            }
            // InsertCount reports validDataList.Count, the number of rows written above.
            state.InsertCount = validDataList.Count;
            state.RepeatCount = repeatData.Count;
            state.RepeatList = repeatData.Select(T => (ImportBase)T).ToList();

            return state;
        }

        public List<BaseStationCodeDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            dataCache.TryGetValue(importNo, out List<ImportBase> data);
            return data?.Cast<BaseStationCodeDataDto>()?.ToList();
        }

        /// <summary>
        /// The first call for an import number stores a new list built from Data. Later calls
        /// append to the cached list.
        /// </summary>
        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            if (!dataCache.TryGetValue(importNo, out List<ImportBase> data))
            {
                data = Data.Cast<ImportBase>().ToList();
                dataCache.TryAdd(importNo, data);
            }
            else
            {
                data.AddRange(Data.Cast<ImportBase>());
            }
        }

        /// <summary>
        /// 数据合法校验
        /// </summary>
        /// <param name="invalidData"></param>
        /// <param name="data"></param>
        private List<BaseStationCodeDataDto> ValidData(List<BaseStationCodeDataDto> invalidData, List<BaseStationCodeDataDto> data)
        {
            return data;
        }

        /// <summary>
        /// Createtime and Modifytime each read the local clock separately.
        /// </summary>
        private t_rs_jzm MapToBaseStationCodeInfo(BaseStationCodeDataDto dto)
        {
            t_rs_jzm dm= new t_rs_jzm()
            {
                Id =dto.Id,
                Dir = dto.AntennaDirection,
                Dm = dto.Name, 
                Dqqh = dto.AreaCode,
                Higher = dto.AntennaHeight,
                Jzlx = dto.BaseType,
                Jzm = dto.Code,
                Lat = dto.Latitude,
                Lon = dto.Longitude,
                Lx = dto.Type,
                Power = dto.Power,
                Sj = dto.EffectTime,
                Sm = dto.Site,
                Xqmc = dto.AreaName,
                Createtime=DateTime.Now,
                Modifytime=DateTime.Now
            };
            return dm;
        }

        /// <summary>
        /// A row that is not a BaseStationCodeDataDto reaches the mapper as null.
        /// </summary>
        public void InsertToTable(List<ImportBase> data)
        {
            //转换DTO
            var insertData = data.Select(K => MapToBaseStationCodeInfo(K as BaseStationCodeDataDto)).ToList();

            //插入库表
            var tableName = DBContext.GetTableName<t_rs_jzm>();
            DBContext.BulkInsert(insertData, tableName);
        }

        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            return new ImportState();
        }
    }
}
