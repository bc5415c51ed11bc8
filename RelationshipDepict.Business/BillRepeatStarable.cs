/*
 * Finds bank transactions in a task that record the same transfer twice, then flags the duplicates
 * or removes them. BillRepeatHandle(taskId, importNos) reads the allowed time window from a system
 * setting. It reloads or discards the stored source/target pairings, depending on whether that
 * window changed. It then pairs the imported batches' bills against the whole task through
 * RepeatBillHandle and writes the repeat flag to the bill cache and the details table. The pairing
 * state lives in the STDic and TSDic fields, keyed by source and target bill id, and
 * timeSecondOffset must be set before either BillRepeatHandle overload or RepeatBillHandle runs.
 * HandleNumberDiffBills is a separate pass: it compares same-time, same-amount bills by account
 * names and deletes the duplicates from the cache.
 */
using Castle.Core;
using Dapper;
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered as a transient IStartable.
    /// </summary>
    [IocRegister(typeof(IStartable), IocComponentType.TransientComponent, LifeStyle.Transient)]
    public class BillRepeatStarable : IStartable
    {
        #region 基本属性  
        #region 基本属性 
        private IMysqlDb _dbContext;
        private CacheBankCardUserInfoStartable _cacheAccount;
        private CacheBillStartable _cacheBill;

        //时间差阈值  
        double timeSecondOffset;
        /// <summary>
        /// Window of the stored pairings, taken from the first row of t_rs_repeatbill_timediff. It
        /// starts at 0 and keeps its last value on this instance when the table is empty.
        /// </summary>
        double oldTimeSecondOffset;

        //存储去重差异 
        List<BankBillRepeatTimediffDto> timediffs = new List<BankBillRepeatTimediffDto>();

        //存储source 信息 
        Dictionary<string, BankBillRepeatTimediffDto> STDic = new Dictionary<string, BankBillRepeatTimediffDto>();

        //存储targe 信息 
        Dictionary<string, BankBillRepeatTimediffDto> TSDic = new Dictionary<string, BankBillRepeatTimediffDto>();
        #endregion
        #endregion 

        #region 构造函数 
        public BillRepeatStarable(IMysqlDb dbContext, CacheBankCardUserInfoStartable cacheAccount, CacheBillStartable cacheBill)
        {
            this._dbContext = dbContext;
            _cacheAccount = cacheAccount;
            _cacheBill = cacheBill;
        }
        #endregion


        /// <summary>
        /// Start and Stop are empty, so nothing runs at container start-up or shutdown.
        /// </summary>
        public void Start()
        {

        }

        public void Stop()
        {

        }

        /// <summary>
        /// 导入批次处理
        /// </summary> 
        /// <param name="taskId"></param> 
        /// <returns></returns>
        internal List<string> BillRepeatHandle(string taskId, List<string> importNos)
        {
            //查询时间差阈值                    
            var systemSetting = _dbContext.SqlDapper.GetModel<SystemSettingDto>($"SELECT * From t_sys_setting s where s.KEY=@KEY", new { KEY = "DumplicateTradeDeviationRangeKey" });

            ImportSettingPO importSetting = null;
            // With no stored setting, the window falls back to an HourBias of 2, which is 7200
            // seconds when the other bias fields are zero.
            if (systemSetting == null)
            {
                importSetting = new ImportSettingPO() { HourBias = 2 };
            }
            else
            {
                importSetting = JsonConvert.DeserializeObject<ImportSettingPO>(systemSetting.Value);
            }
            // TimeSpan(days, hours, minutes, seconds): for example DayBias 0, HourBias 2,
            // MiniteBias 30, SecondBias 0 gives 9000 seconds.
            timeSecondOffset = new TimeSpan(importSetting.DayBias, importSetting.HourBias, importSetting.MiniteBias, importSetting.SecondBias).TotalSeconds;

            //查询时间差值
            var timediffList = AutoMapperHelper.MapToList<BankBillRepeatTimediffDto>(_dbContext.FindAll<t_rs_repeatbill_timediff>());
            if (timediffList.Count > 0)
            {
                // Only the first stored row's window is read and compared.
                oldTimeSecondOffset = timediffList.FirstOrDefault().TimeSecondOffset;
            }

            if (timeSecondOffset == oldTimeSecondOffset)
            {
                // With the same window, earlier pairings stay valid and are reloaded. ToDictionary
                // throws if two stored rows share a SourceId or a TargetId.
                STDic = timediffList.ToDictionary(K => K.SourceId, V => V);
                TSDic = timediffList.ToDictionary(K => K.TargetId, V => V);
            }

            List<string> repeatIds = new List<string>();

            // A changed window makes earlier pairings unusable, so both maps start empty and every
            // bill is paired again.
            if (timeSecondOffset != oldTimeSecondOffset)
            {
                STDic.Clear();
                TSDic.Clear();
            }

            // timediffs holds only this call's new records; it collects the RepeatBillHandle
            // result, which this method does not write out.
            timediffs.Clear();

            var allBills = _cacheBill.GetTaskAllBANKBills(taskId);

            //将资金卡户提取   
            var importNoDic = importNos.ToDictionary(T => T, V => V);

            // Only bills from the listed import batches take part as imports, searched against all
            // the task's bills. The importNos ToDictionary above throws on a duplicate import
            // number.
            var importNoBill = allBills.Where(t => importNoDic.ContainsKey(t.ImportNo)).ToList();

            timediffs.AddRange(RepeatBillHandle(importNoBill, allBills));

            // TSDic keys include reloaded pairings from earlier imports, so the returned ids cover
            // every known target, not only those found now. Sources are reset to 0 before targets
            // are set to 1, so an id present in both maps ends up flagged 1 in the cache.
            repeatIds.AddRange(TSDic.Keys.ToList().Distinct().ToList());

            //删除原导入批次的相同交易重复项
            _cacheBill.UpdateBankBillIsReapt(taskId, STDic.Keys.ToList(), 0);

            // 设置当前导入批次的相同交易重复项
            _cacheBill.UpdateBankBillIsReapt(taskId, TSDic.Keys.ToList(), 1);
            // The table carries the same flag, so the counts read from SQL (ISREPEAT=0) agree with
            // the bills read from the cache.
            if (TSDic.Count > 0)
            {
                // Only targets are written to the table; source rows are not reset here, unlike in
                // the cache.
                _dbContext.SqlDapper.ExecuteCommand("update t_rs_bankcarddetails set ISREPEAT=1 where TASKID=@taskId and ID in @ids", new { taskId, ids = TSDic.Keys.ToList() });
            }

            return repeatIds;
        }

        /// <summary>
        /// 重复算法
        /// </summary>
        /// <param name="importNoBill"></param>
        /// <param name="taskBills"></param>
        public List<BankBillRepeatTimediffDto> BillRepeatHandle(List<BankCardDetailsDto> importNoBill, List<BankCardDetailsDto> taskBills)
        {
            List<BankBillRepeatTimediffDto> result = new List<BankBillRepeatTimediffDto>();

            try
            {
                // Lookup sets built from the import bills: ids to exclude, plus the counterparty
                // accounts and amounts a candidate must match. A null account key makes
                // ToDictionary throw; the catch below logs it and returns whatever was paired so
                // far.
                var importDic = importNoBill.GroupBy(T => T.Id).ToDictionary(K => K.Key, V => V.Key);

                var otherNumberDic = importNoBill.GroupBy(T => T.OtherAccountNumber).ToDictionary(K => K.Key, V => V.Key);

                var moneyDic = importNoBill.GroupBy(T => T.TradeMoney).ToDictionary(K => K.Key, V => V.Key);

                // The candidate range runs from the earliest to the latest import date, widened by
                // the window on both sides. An empty import list makes Min return null, so .Value
                // throws and is caught below.
                var min = importNoBill.Min(T => T.TradeDate).Value.AddSeconds(-timeSecondOffset);

                var max = importNoBill.Max(T => T.TradeDate).Value.AddSeconds(timeSecondOffset);

                // Candidates are other bills whose own account is some import's counterparty and
                // whose amount equals some import amount and exceeds 10. Their date must lie
                // strictly inside the range. Exact per-import matching happens in the loop.
                var taskBill = taskBills.Where(T => !importDic.ContainsKey(T.Id) && T.TradeDate > min && T.TradeDate < max
                && otherNumberDic.ContainsKey(T.MasterAccount) && moneyDic.ContainsKey(T.TradeMoney) && T.TradeMoney > 10);

                var taskBillList = taskBill.OrderBy(T => T.TradeDate).ToList();

                // Imports are handled oldest first, so earlier imports claim targets in TSDic
                // before later ones.
                foreach (var item in importNoBill.OrderBy(T => T.TradeDate).ToList())
                {
                    // source is the latest mirrored bill at or before the import: accounts
                    // swapped, opposite direction, same amount. target below is the earliest such
                    // bill at or after it.
                    var source = taskBillList.LastOrDefault(T => T.MasterAccount == item.OtherAccountNumber
                    && T.OtherAccountNumber == item.MasterAccount && T.TradeDirection != item.TradeDirection
                    && T.TradeMoney == item.TradeMoney && T.TradeDate <= item.TradeDate);
                    var target = taskBillList.FirstOrDefault(T => T.MasterAccount == item.OtherAccountNumber
                 && T.OtherAccountNumber == item.MasterAccount && T.TradeDirection != item.TradeDirection
                 && T.TradeMoney == item.TradeMoney && T.TradeDate >= item.TradeDate);
                    if (source == null && target == null)
                    {
                        continue;
                    }

                    // Both names hold the same bill only when that candidate has exactly the
                    // import's date, a zero gap. So no window check is needed and no backup is
                    // passed.
                    if (source == target && source != null)
                    {
                        AddHandle(item, source, null);
                        continue;
                    }

                    // When only one side is found, it is paired if its gap is within the window,
                    // with the null side passed as backup. If the gap is too large, no later
                    // branch matches and the import stays unpaired.
                    if (source == null && target != null && (target.TradeDate.Value.Subtract(item.TradeDate.Value).TotalSeconds <= timeSecondOffset))
                    {
                        AddHandle(item, target, source);
                        continue;
                    }

                    if (target == null && source != null && (item.TradeDate.Value.Subtract(source.TradeDate.Value).TotalSeconds <= timeSecondOffset))
                    {
                        AddHandle(item, source, target);
                        continue;
                    }

                    // 两边都不为空
                    if (source != null && target != null)
                    {
                        //time 越小
                        int compareValue = Math.Abs(target.TradeDate.Value.Subtract(item.TradeDate.Value).TotalSeconds).CompareTo(Math.Abs(item.TradeDate.Value.Subtract(source.TradeDate.Value).TotalSeconds));
                        // target合适
                        if (compareValue < 0)
                        {
                            // compareValue < 0 means target is strictly nearer. Example: import at
                            // 10:00, source 09:50, target 10:03 gives 180 against 600 seconds, so
                            // target is taken if 180 seconds is within the window.
                            if (target.TradeDate.Value.Subtract(item.TradeDate.Value).TotalSeconds <= timeSecondOffset)
                            {
                                AddHandle(item, target, source);
                            }

                        }

                        // source 合适
                        if (compareValue > 0)
                        {
                            // Accepted when the earlier candidate lies no more than the window
                            // before the import.
                            if (item.TradeDate.Value.Subtract(source.TradeDate.Value).TotalSeconds <= timeSecondOffset)
                            {
                                AddHandle(item, source, target);
                                continue;
                            }
                        }

                        // Reached unless source was nearer and accepted above. When both gaps are
                        // within the window, target wins only if strictly nearer, so a tie goes to
                        // source.
                        if (target.TradeDate.Value.Subtract(item.TradeDate.Value).TotalSeconds <= timeSecondOffset)
                        {
                            if (item.TradeDate.Value.Subtract(source.TradeDate.Value).TotalSeconds <= timeSecondOffset)
                            {
                                if (compareValue < 0)
                                {
                                    AddHandle(item, target, source);
                                }
                                else
                                {
                                    AddHandle(item, source, target);
                                }
                            }

                        }

                    }


                }



            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller receives the records added before
                // the failure.
                LogLocalFactory.LogError("同笔交易去重报错", ex);
            }


            // The first parameter is the import bill and the second the chosen match. The third is
            // the unchosen alternative, used as backup when the match is already a target
            // elsewhere.
            void AddHandle(BankCardDetailsDto source, BankCardDetailsDto target, BankCardDetailsDto btarget)
            {
                BankBillRepeatTimediffDto timediff = new BankBillRepeatTimediffDto();
                timediff.Id = Guid.NewGuid().ToString();
                timediff.SourceId = source.Id;
                timediff.TargetId = target.Id;
                timediff.Taskid = source.TaskId;
                timediff.TimeSecondOffset = timeSecondOffset;

                // An import already paired keeps its existing record Id. The maps stay unchanged,
                // but a record is still added to result.
                if (STDic.ContainsKey(source.Id) || TSDic.ContainsKey(source.Id))
                {
                    timediff.Id = STDic.ContainsKey(source.Id) ? STDic[source.Id].Id : TSDic[source.Id].Id;
                }
                else
                {
                    if (!STDic.ContainsKey(source.Id))
                    {
                        STDic.Add(source.Id, timediff);
                    }

                    // A match already claimed as a target leaves the new record's TargetId
                    // pointing at it. Only when a free backup exists is the record redirected and
                    // stored under the backup's id.
                    if (!TSDic.ContainsKey(target.Id))
                    {
                        TSDic.Add(target.Id, timediff);
                    }
                    else
                    {
                        if (btarget != null && !TSDic.ContainsKey(btarget.Id))
                        {
                            timediff.TargetId = btarget.Id;
                            TSDic.Add(btarget.Id, timediff);
                            LogLocalFactory.LogInfo($"同笔交易去重出现匹配多条备选");

                        }
                    }
                }

                result.Add(timediff);

            }


            return result;
        }



        /// <summary>
        /// 判断相同hash中存在的时间相同或者为0
        /// </summary>
        public List<BankBillRepeatTimediffDto> RepeatBillHandle(List<BankCardDetailsDto> importBills, List<BankCardDetailsDto> taskBills)
        {

            // Keyed by record Id, so a reused Id yields a single entry.
            Dictionary<string, BankBillRepeatTimediffDto> resultDic = new Dictionary<string, BankBillRepeatTimediffDto>();

            // Throws on duplicate bill ids; nothing here catches it, so the exception reaches
            // BillRepeatHandle's caller.
            var importDic = importBills.ToDictionary(T => T.Id, V => V);

            // The range is built from the task bills themselves, so it admits every bill that has
            // a date. Bills without a TradeDate fail the lifted comparison and drop out. An empty
            // list makes Min return null, and .Value throws.
            var min = taskBills.Min(T => T.TradeDate).Value.AddSeconds(-timeSecondOffset);

            var max = taskBills.Max(T => T.TradeDate).Value.AddSeconds(timeSecondOffset);

            // Self-transfers and bills with no counterparty are excluded.
            var taskBill = taskBills.Where(T => T.TradeDate >= min && T.TradeDate <= max
            && T.MasterAccount != T.OtherAccountNumber && !string.IsNullOrWhiteSpace(T.OtherAccountNumber)).ToList();

            // Only bills that share a NotimeEqualHash value with at least one other bill can be
            // paired.
            var equalData = taskBill.GroupBy(t => t.NotimeEqualHash).Where(t => t.Count() > 1).ToDictionary(T => T.Key, V => V.ToList());

            foreach (var key in equalData.Keys)
            {
                BankCardDetailsDto banD = new BankCardDetailsDto();

                // Sorted by date; at equal dates the higher TradeDirection value comes first and
                // so acts as banD first.
                var billData = equalData[key].OrderBy(T => T.TradeDate).ThenByDescending(t => t.TradeDirection).ToList();

                int i = 0;
                // i is incremented before the inner loop, so j starts at the element after banD
                // and each pair is tried once.
                foreach (var source in billData)
                {
                    i++;
                    banD = source;
                    // Bills already in either map, whether from this call or from reloaded
                    // pairings, are never paired again.
                    if (STDic.ContainsKey(banD.Id) || TSDic.ContainsKey(banD.Id))
                    {
                        continue;
                    }

                    for (int j = i; j < billData.Count(); j++)
                    {
                        var target = billData[j];
                        if (STDic.ContainsKey(target.Id) || TSDic.ContainsKey(target.Id))
                        {
                            continue;
                        }
                        double timeDiff = Math.Abs(target.TradeDate.Value.Subtract(banD.TradeDate.Value).TotalSeconds);
                        // When banD's TradeDirection is 0, only partners within 60 seconds are
                        // considered, whatever the window.
                        if (banD.TradeDirection == 0 && timeDiff > 60)
                        {
                            continue;
                        }

                        //相同账卡号
                        if (banD.MasterAccount == target.OtherAccountNumber 
                        && banD.TradeDirection != target.TradeDirection && timeDiff <= timeSecondOffset)
                        {
                            // A pair needs banD's account to be the partner's counterparty,
                            // opposite directions and a gap within the window. When banD comes
                            // from the import batches, the roles swap so the imported bill becomes
                            // the flagged target. If both bills are imported, the earlier banD
                            // becomes the target.
                            var source1 = banD;
                            var target1 = target;
                            bool isImport = false;

                            //如果当前提取批次是需要去重的批次
                            if (importDic.ContainsKey(banD.Id))
                            {
                                source1 = target;
                                target1 = banD;
                                isImport = true;
                            }
                            else if (importDic.ContainsKey(target.Id))
                            {
                                isImport = true;
                            }
                            //相同hash 中的去重 再次判断
                            if (isImport)
                            {
                                // Pairs without an imported bill are skipped and the search goes
                                // on; once banD is paired, it stops searching.
                                AddHandle(source1, target1, null);
                                break;
                            }


                        }
                    }
                }

            }

            return resultDic.Values.ToList();

            // Both ids were checked against the maps just before each call, so every call here
            // registers a fresh record in both maps, and btarget is always null.
            void AddHandle(BankCardDetailsDto source, BankCardDetailsDto target, BankCardDetailsDto btarget)
            {
                BankBillRepeatTimediffDto timediff = new BankBillRepeatTimediffDto();
                timediff.Id = Guid.NewGuid().ToString();
                timediff.SourceId = source.Id;
                timediff.TargetId = target.Id;
                timediff.Taskid = source.TaskId;
                timediff.TimeSecondOffset = timeSecondOffset;

                if (STDic.ContainsKey(source.Id) || TSDic.ContainsKey(source.Id))
                {
                    timediff.Id = STDic.ContainsKey(source.Id) ? STDic[source.Id].Id : TSDic[source.Id].Id;
                }
                else
                {
                    if (!STDic.ContainsKey(source.Id))
                    {
                        STDic.Add(source.Id, timediff);
                    }

                    if (!TSDic.ContainsKey(target.Id))
                    {
                        TSDic.Add(target.Id, timediff);
                    }
                    else
                    {
                        if (btarget != null && !TSDic.ContainsKey(btarget.Id))
                        {
                            timediff.TargetId = btarget.Id;
                            TSDic.Add(btarget.Id, timediff);
                            LogLocalFactory.LogInfo($"同笔交易去重出现匹配多条备选");

                        }

                    }
                }

                BankBillRepeatTimediffDto tempDto;
                // Adds the record only if its Id is not already present.
                if (!resultDic.TryGetValue(timediff.Id, out tempDto))
                {
                    resultDic.Add(timediff.Id, timediff);
                }
            }
        }

        /// <summary>
        /// 统计同日、同金额、账卡号相反 余额最近的交易
        /// </summary>
        public List<string> HandleNumberDiffBills(string taskId, DateTime? start, DateTime? end)
        {
            // Collects ids of later bills judged duplicates of an earlier bill with the same
            // TradeDate and MoneyCNY.
            List<string> repeatIds = new List<string>();
            try
            {
                //重复的交易
                var table = "t_rs_bankcarddetails";
                //金额一致
                //账卡号相反                   
                var sql = $@"SELECT a.Id,a.TradeDate,a.MoneyCNY,a.TradeDirection,a.MASTERACCOUNT,a.AccountNumber,a.OtherAccountNumber,a.BALANCE from {table} a  WHERE  a.taskid = @taskId and a.IsRepeat =0 
                                   and TRADEDATE>=@start and TRADEDATE <=@end  and EXISTS (
                                  SELECT 1 from (
                                  select MoneyCNY,TradeDate from  {table} c where c.taskid = @taskId and  c.IsRepeat = 0 
                                 and c.TRADEDATE>=@start and c.TRADEDATE <=@end			  
                                  GROUP BY TradeDate,MoneyCNY HAVING COUNT(1)>1
                                 ) b  where a.TradeDate = b.TradeDate and a.MoneyCNY = b.MoneyCNY )      ;";

                // The SQL returns non-repeat bills in [start, end] whose (TradeDate, MoneyCNY)
                // occurs at least twice. Bills with a blank account or counterparty are then
                // dropped, and the regrouping again keeps only groups of two or more.
                var bills = _dbContext.SqlDapper.GetModelList<BankBillDto>(sql, new { taskId, start, end }).Where(t =>
                !t.OtherAccountNumber.IsNullOrEmptyOrWhiteSpace() && !t.MasterAccount.IsNullOrEmptyOrWhiteSpace())
                    .GroupBy(t => new { t.TradeDate, t.MoneyCNY }).Where(t => t.Count() > 1).ToDictionary(k => k.Key, v => v.ToList());

                foreach (var key in bills.Keys)
                {
                    BankBillDto sourceDto = new BankBillDto();

                    // Within a group every TradeDate is equal, so this stable sort keeps query
                    // order.
                    var tempbills = bills[key].OrderBy(t => t.TradeDate).ToList();

                    for (int i = 0; i < tempbills.Count(); i++)
                    {
                        // Each earlier bill i is compared with every later bill j, and the later
                        // one is marked. A marked bill is skipped on either side afterwards.
                        sourceDto = tempbills[i];
                        //如果已经被处理过；则跳过
                        if (repeatIds.Contains(sourceDto.Id))
                        {
                            continue;
                        }
                        for (int j = i + 1; j < tempbills.Count(); j++)
                        {
                            var tempBill = tempbills[j];
                            //如果已经被处理过；则跳过
                            if (repeatIds.Contains(tempBill.Id))
                            {
                                continue;
                            }
                            //借贷方对掉
                            if (sourceDto.OtherAccountNumber == tempBill.OtherAccountNumber && sourceDto.TradeDirection == tempBill.TradeDirection)
                            {
                                //账户名称一致
                                var userInfo = _cacheAccount.GetBankCardUserInfoDto(sourceDto.MasterAccount)?.AccountName;
                                // Same counterparty and direction: a duplicate if both own
                                // accounts resolve to the same nonblank account name and the
                                // balances match.
                                var userInfo2 = _cacheAccount.GetBankCardUserInfoDto(tempBill.MasterAccount)?.AccountName;
                                if (!userInfo.IsNullOrEmptyOrWhiteSpace() && !userInfo2.IsNullOrEmptyOrWhiteSpace() && userInfo.Equals(userInfo2)
                                && sourceDto.Balance == tempBill.Balance)
                                {
                                    repeatIds.Add(tempBill.Id); continue;
                                }
                            }
                            //账卡号对调
                            else if (sourceDto.MasterAccount == tempBill.OtherAccountNumber && sourceDto.TradeDirection != tempBill.TradeDirection)
                            {
                                //账户名称一致
                                var userInfo = _cacheAccount.GetBankCardUserInfoDto(sourceDto.OtherAccountNumber)?.AccountName;
                                // Swapped accounts with opposite directions: source's counterparty
                                // and the later bill's own account must resolve to the same name.
                                var userInfo2 = _cacheAccount.GetBankCardUserInfoDto(tempBill.MasterAccount)?.AccountName;
                                if (!userInfo.IsNullOrEmptyOrWhiteSpace() && !userInfo2.IsNullOrEmptyOrWhiteSpace() && userInfo.Equals(userInfo2))
                                {
                                    repeatIds.Add(tempBill.Id); continue;
                                }
                            }
                            //账卡号对调
                            else if (sourceDto.OtherAccountNumber == tempBill.MasterAccount && sourceDto.TradeDirection != tempBill.TradeDirection)
                            {
                                //账户名称一致
                                var userInfo = _cacheAccount.GetBankCardUserInfoDto(sourceDto.MasterAccount)?.AccountName;
                                // The mirror case: source's own account and the later bill's
                                // counterparty must resolve to the same name.
                                var userInfo2 = _cacheAccount.GetBankCardUserInfoDto(tempBill.OtherAccountNumber)?.AccountName;
                                if (!userInfo.IsNullOrEmptyOrWhiteSpace() && !userInfo2.IsNullOrEmptyOrWhiteSpace() && userInfo.Equals(userInfo2))
                                {
                                    repeatIds.Add(tempBill.Id); continue;
                                }
                            }
                            else
                            {
                                // Otherwise, all four names, own and counterparty on both bills,
                                // must resolve.
                                var userInfo = _cacheAccount.GetBankCardUserInfoDto(sourceDto.MasterAccount)?.AccountName;
                                var userInfo2 = _cacheAccount.GetBankCardUserInfoDto(sourceDto.OtherAccountNumber)?.AccountName;
                                var userInfo3 = _cacheAccount.GetBankCardUserInfoDto(tempBill.MasterAccount)?.AccountName;
                                var userInfo4 = _cacheAccount.GetBankCardUserInfoDto(tempBill.OtherAccountNumber)?.AccountName;

                                if (!userInfo.IsNullOrEmptyOrWhiteSpace() && !userInfo2.IsNullOrEmptyOrWhiteSpace()
                                    && !userInfo3.IsNullOrEmptyOrWhiteSpace() && !userInfo4.IsNullOrEmptyOrWhiteSpace())
                                {
                                    // Summing hash codes ignores order, so names (X, Y) on one
                                    // bill match (Y, X) on the other. The int sum wraps on
                                    // overflow under default unchecked arithmetic.
                                    var sourceHashcode = userInfo.GetHashCode() + userInfo2.GetHashCode();
                                    var targetHashcode = userInfo3.GetHashCode() + userInfo4.GetHashCode();

                                    if (sourceHashcode.Equals(targetHashcode))
                                    {
                                        repeatIds.Add(tempBill.Id);
                                    }
                                }
                            }
                        }
                    }
                }

                //回写交易明细表重复标识
                {
                    // Ids are written in batches of 500. For example, 1000 ids gives 3 passes with
                    // the third empty and skipped, and 0 ids gives one empty pass.
                    var times = repeatIds.Count() / 500 + 1;
                    for (int i = 0; i < times; i++)
                    {
                        var tempData = repeatIds.Skip(i * 500).Take(500).ToList();
                        if (tempData.Count > 0)
                        {
                            // The IsRepeat = 0 guard leaves rows already flagged untouched;
                            // ModifyTime takes the local time.
                            var sql2 = $@"update  {table} set IsRepeat=1,  ModifyTime = @modifyTime  where taskid =@taskId  and IsRepeat = 0  and id in @ids ";
                            _dbContext.SqlDapper.ExecuteCommand(sql2, new { modifyTime = DateTime.Now, taskId, ids = tempData });
                        }
                    }


                }


                if (repeatIds != null && repeatIds.Any())
                {
                    // Unlike BillRepeatHandle, which sets a flag, this removes these bills from
                    // the task's cache.
                    _cacheBill.DeleteBankBills(taskId, repeatIds);
                }
            }
            catch (Exception e)
            {
                // Errors are logged, and batches already written stay in the table.
                LogLocalFactory.LogError(" 账卡号不同同笔交易去重报错", e);
            }

            // The ids collected so far are returned even after a failure.
            return repeatIds;

        }


    }
}
