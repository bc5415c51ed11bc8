/*
 * Stages imported TeFuHao records in the shared cache and commits them to t_rs_tfh. It skips
 * numbers that already exist there or that repeat within the batch. Import appends a batch under
 * ImportNo while holding a static lock. Commit reads the batch and keys each row by the MD5 of its
 * Number, then compares those keys with MD5 hashes of every stored TFH while holding
 * ImportProcessFactory.LockObj. Rows are mapped field by field to t_rs_tfh for a bulk insert.
 * Commit removes the staged batch itself, so HandleAfterImportCompleted has nothing left to do.
 */
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Security;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using RelationshipDepict.Dto.Enum;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportTeFuHaoDataHandler), IocComponentType.Integrated)]
    public class ImportTeFuHaoDataHandler : IImportTeFuHaoDataHandler
    {
        const string CHECK_REPEAT_KEY = "TEFUHAOCHECKREPEAT";
        /// <summary>
        /// Static, so every handler instance shares it: concurrent Import calls serialize the
        /// lookup-then-add or append in SetData.
        /// </summary>
        private static readonly object importLock = new object();
        public ImportTeFuHaoDataHandler(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }
        public string ImportNo { get; set; }

        public string TaskId { get; set; }

        public List<TeFuHaoDataDto> Data { get; set; }

        public IMysqlDb DBContext { get; set; }

        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState result = new ImportState();
            var mustInserList = new List<TeFuHaoInfoDto>();
            var mydata = GetData(dataCache, ImportNo) ?? new List<TeFuHaoDataDto>();
            List<TeFuHaoDataDto> mustInser = new List<TeFuHaoDataDto>();
            List<TeFuHaoDataDto> mustRepeat = new List<TeFuHaoDataDto>();
            var newData = new List<TeFuHaoDataDto>();
            // A null Number is hashed as an empty string, so all rows without a number fall into
            // one group.
            var dic = mydata.GroupBy(T => Md5Helper.Md5(T.Number ?? "")).ToList();
            lock (ImportProcessFactory.LockObj)
            {
                // Stored hashes are read inside the shared lock, so no other commit holding it can
                // insert between this check and the insert below. Distinct keeps each stored hash
                // once, so the join yields at most one match per group.
                var repeateds = DBContext.SqlDapper.GetModelList<string>($"select md5(concat(TFH)) md5 from t_rs_tfh").Distinct();//获取重复的记录
                // A left join: each group pairs with its matching stored hash or with null.
                // Example: numbers X, X, Y with Y already stored give one insert for X, and
                // repeats for the second X and for Y.
                foreach (var item in dic.GroupJoin(repeateds, g => g.Key, a => a, (g, temp) => new { g = g, temp = temp.DefaultIfEmpty() }).SelectMany(a => a.temp, (a, t) => new { g = a.g, t = t }))
                {
                    if (item.t != null)
                    {
                        mustRepeat.AddRange(item.g);
                    }
                    else
                    {
                        //将批内去重
                        var temp = ValidData(newData, item.g.ToList());
                        // Within a new number's group, the first row is inserted and the rest are
                        // counted as repeats.
                        for (int i = 0; i < temp.Count; i++)
                        {
                            if (i == 0)
                            {
                                mustInser.Add(temp[i]);
                            }
                            else
                            {
                                mustRepeat.Add(temp[i]);
                            }
                        }
                    }
                }
                InsertToTable(mustInser.Cast<ImportBase>()?.ToList());
            }
            result.InsertCount = mustInser.Count;
            result.RepeatCount = mustRepeat.Count;
            result.RepeatList = mustRepeat.Select(T => (ImportBase)T).ToList();
            // The staged batch is removed and cleared here, after the insert, rather than in
            // HandleAfterImportCompleted.
            dataCache.TryRemove(this.ImportNo, out List<ImportBase> temp1); temp1?.Clear();
            return result;
        }

        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            lock (importLock)
            {
                // Throws InvalidCastException if any item is not a TeFuHaoDataDto.
                Data = data.Cast<TeFuHaoDataDto>().ToList();
                SetData(dataCache, ImportNo);
            }
        }
        private List<TeFuHaoDataDto> ValidData(List<TeFuHaoDataDto> invalidData, List<TeFuHaoDataDto> data)
        {
            return data;
        }

        public List<TeFuHaoDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
            dataCache.TryGetValue(importNo, out datas);
            return datas?.Cast<TeFuHaoDataDto>().ToList();
        }

        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            List<ImportBase> datas;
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

        /// <summary>
        /// Copies fields onto a new t_rs_tfh: Number to Tfh, CompanyName to Sm, SourceNumber to
        /// Extend1, Type to Extend2. Both timestamps take the local current time.
        /// </summary>
        public t_rs_tfh MapToTeFuHaoInfo(TeFuHaoDataDto dto)
        {
            t_rs_tfh teFuHaoInfoDto = new t_rs_tfh();
            if (teFuHaoInfoDto != null)
            {
                teFuHaoInfoDto.Id = dto.Id;
                teFuHaoInfoDto.Tfh = dto.Number;
                teFuHaoInfoDto.Sm = dto.CompanyName;
                teFuHaoInfoDto.Extend1 = dto.SourceNumber;
                teFuHaoInfoDto.Extend2 = dto.Type;
                teFuHaoInfoDto.Remark = dto.Remark;
                teFuHaoInfoDto.Createtime = DateTime.Now;
                teFuHaoInfoDto.Modifytime = DateTime.Now;
            }
            return teFuHaoInfoDto;
        }

        public void InsertToTable(List<ImportBase> data)
        {
            // Each item is converted with as, so an item of another type reaches MapToTeFuHaoInfo
            // as null and throws a NullReferenceException on dto.Id.
            var mdata = data.Select(K => this.MapToTeFuHaoInfo(K as TeFuHaoDataDto)).ToList();
            var tablename = DBContext.GetTableName<t_rs_tfh>();
            DBContext.BulkInsert(mdata, tablename);
        }

        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            // Returns an empty state, since Commit has already removed the batch.
            ImportState state = new ImportState();
            return state;
        }
    }
}
