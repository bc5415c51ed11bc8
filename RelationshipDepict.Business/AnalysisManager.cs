/*
 * Serves relationship analysis and statistics over a task's bank bills, phone call records and
 * WeChat bills. Bank and phone bills mostly come from _cacheBill and are filtered, grouped and
 * summed in memory with LINQ. Archives, persons, counts, paged lists and WeChat bills are read
 * from MySQL through DBContext.SqlDapper with Dapper parameters. The bank relation path filters
 * bills, turns them into per-direction edges in GroupBillsByAccountNumberAndDirection, keeps one
 * edge of each mirrored pair in RemoveRepeateSummary, can add edges to shared counterparts, and
 * then applies count bounds with person groups merged; the phone path follows the same steps with
 * unordered phone-pair keys. The statistics methods share GetCounterpartStatistics, GetCardStatic
 * and IsIncome, which decide in and out from the side a card is on. Delete methods read the
 * affected Ids, evict them from the bill cache, and then delete the rows.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 分析接口
    /// </summary>
    [IocRegister(typeof(IAnalysisManager), IocComponentType.Persitent)]
    public class AnalysisManager : IAnalysisManager
    {
        /// <summary>
        /// Database access. Every SQL statement in this class is run through its SqlDapper helper,
        /// with values bound as Dapper parameters.
        /// </summary>
        private RelationshipDepict.Data.IMysqlDb DBContext;
        /// <summary>
        /// Source of a task's bank bills (GetTaskAllBANKBills) and phone records
        /// (GetTaskAllPhonBills) for the in-memory analysis. The delete methods also evict rows
        /// from it, so it matches the table after a delete.
        /// </summary>
        private CacheBillStartable _cacheBill;
        private IBankDataManager _bankDataManager;
        /// <summary>
        /// Looked up by bank code to find the other numbers (Account, BankCardNumber) that a card
        /// is known by, so relation filters can match any of them.
        /// </summary>
        private CacheBankCardUserInfoStartable _cacheAccount;
        private IPhoneDataManager _phoneDataManager;
        private CachePhoneUserInfo _cachePhoneUser;
        /// <summary>
        /// Fills user or account details onto paged phone and bank rows after the SQL read and
        /// before they are returned.
        /// </summary>
        private ICommonManager _commonManager;
        /// <summary>
        /// Supplies the per-phone and per-card relation rows that the statistics methods map to
        /// DTOs and then enrich with bills.
        /// </summary>
        private ITargetManager _targetManager;
        /// <summary>
        /// 初始化分析接口 
        /// </summary>
        /// <param name="DBContext"></param>
        public AnalysisManager(RelationshipDepict.Data.IMysqlDb DBContext,
            CacheBillStartable cacheBill, IBankDataManager bankDataManager, CacheBankCardUserInfoStartable cacheAccount, IPhoneDataManager phoneDataManager
            , CachePhoneUserInfo cachePhoneUser, ICommonManager commonManager, ITargetManager targetManager)
        {
            this.DBContext = DBContext;
            _cacheBill = cacheBill;
            _bankDataManager = bankDataManager;
            _cacheAccount = cacheAccount;
            _phoneDataManager = phoneDataManager;
            _cachePhoneUser = cachePhoneUser;
            _commonManager = commonManager;
            _targetManager = targetManager;
        }


        /// <summary>
        /// 银行流水关系分析
        /// </summary>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        public List<BankRelationshipDto> GetBankBillRelationAnalysis(BankRelationSearchDto searchDto)
        {
            // Defaults to an empty sequence so every filter below still runs when the cache
            // returns no bills.
            IEnumerable<BankCardDetailsDto> billsEnumerable = new List<BankCardDetailsDto>();
            // May be null. The flag pass below uses ?. for that case, and billsEnumerable keeps
            // its empty default.
            List<BankCardDetailsDto> allBills = _cacheBill.GetTaskAllBANKBills(searchDto.TaskId);
            //关联人名称列表
            string querySql = " SELECT pkey from t_rs_person t where t.TASKID =@TaskId ";
            // The person keys are read once per call. Contains on this list scans it for each
            // bill, so the cost grows with bills times persons.
            var personeNameList = this.DBContext.SqlDapper.GetModelList<string>(querySql, new { TaskId = searchDto.TaskId });
            // Flags each bill by whether its own or its counterpart account name matches a person
            // key of the task. Only exact, case-sensitive matches set the flags.
            allBills?.ForEach(p =>
            {
                if (personeNameList.Contains(p.AccountName))
                {
                    p.IsSourceInPerson = true;
                }
                else
                {
                    p.IsSourceInPerson = false;
                }

                if (personeNameList.Contains(p.OtherAccountName))
                {
                    p.IsOtherInPerson = true;
                }
                else
                {
                    p.IsOtherInPerson = false;
                }
            });
            if (allBills != null)
            {
                billsEnumerable = allBills;
            }

            if (searchDto.StartDateTime != null)
            {
                // These filters are lazy Where clauses over allBills. They run only when the
                // sequence is enumerated, and they run again on each enumeration.
                billsEnumerable = billsEnumerable.Where(t => t.TradeDate >= searchDto.StartDateTime);
            }

            if (searchDto.EndDateTime != null)
            {
                billsEnumerable = billsEnumerable.Where(t => t.TradeDate <= searchDto.EndDateTime);
            }

            if (searchDto.MoneyStart != null)
            {
                // TradeMoney is cast to decimal so it can be compared with the decimal bounds.
                // Both bounds are inclusive.
                billsEnumerable = billsEnumerable.Where(t => (decimal)t.TradeMoney >= searchDto.MoneyStart);
            }

            if (searchDto.MoneyEnd != null)
            {
                billsEnumerable = billsEnumerable.Where(t => (decimal)t.TradeMoney <= searchDto.MoneyEnd);
            }

            // An empty dictionary means no account filter. Every bill that passes the date and
            // money filters stays, and every account on it becomes a target.
            Dictionary<string, string> bankAccount_dic = new Dictionary<string, string>();
            if (searchDto.BankCodeList != null && searchDto.BankCodeList.Count > 0)
            {
                // Starts the account set from the requested codes and then adds every Account and
                // BankCardNumber that the cache links to each code. A bill can then match through
                // any alias of a card.
                bankAccount_dic = searchDto.BankCodeList.Distinct().ToDictionary(t => t, t => t);
                foreach (var bac in searchDto.BankCodeList)
                {
                    // A code with no cached user info returns null and adds nothing beyond the
                    // code itself, which is already in the set.
                    var bc = _cacheAccount.GetBankCardUserInfoDtoList(bac);                    
                    if (bc != null)
                    {
                        bc.ForEach(bankcard =>
                        {
                            if (!string.IsNullOrEmpty(bankcard.Account) && !bankAccount_dic.ContainsKey(bankcard.Account))
                            {
                                bankAccount_dic.Add(bankcard.Account, bankcard.Account);
                            }

                            if (!string.IsNullOrEmpty(bankcard.BankCardNumber) && !bankAccount_dic.ContainsKey(bankcard.BankCardNumber))
                            {
                                bankAccount_dic.Add(bankcard.BankCardNumber, bankcard.BankCardNumber);
                            }
                        });
                    }
                }
            }

            if (bankAccount_dic.Count > 0)
            {
                // Both ends of a bill must be in the set, so only flows between the requested
                // accounts (and their aliases) are kept.
                billsEnumerable = billsEnumerable
                    .Where(t => t.MasterAccount != null && bankAccount_dic.ContainsKey(t.MasterAccount)
                        && t.OtherAccountNumber != null && bankAccount_dic.ContainsKey(t.OtherAccountNumber));
            }

            List<BankRelationshipDto> summaries = new List<BankRelationshipDto>();

            // Decides which accounts GroupBillsByAccountNumberAndDirection looks up. Each target
            // yields edges whose Source is that target.
            List<string> targetAccounts = new List<string>();
            if (bankAccount_dic.Count > 0)
            {
                // Summaries are built per requested code only, not per alias. Bills keyed under an
                // alias in MasterAccount or OtherAccountNumber are not looked up as a target.
                targetAccounts = searchDto.BankCodeList;
            }
            else
            {
                // With no requested codes, every account on either side of a remaining bill
                // becomes a target.
                targetAccounts = billsEnumerable.Select(a => a.MasterAccount)
                .Union(billsEnumerable.Select(a => a.OtherAccountNumber)).Distinct().ToList();
            }

            // billsEnumerable is still a lazy chain here, so the grouping method runs every filter
            // again for each pass it makes over the sequence.
            summaries = RemoveRepeateSummary(this.GroupBillsByAccountNumberAndDirection(billsEnumerable, targetAccounts));
            //是否需要找出共同资金的账号，放到一起（针对银行）
            if (searchDto.IsCommmentRelationship)
            {
                // The shared-counterpart pass starts again from all bills with only the date and
                // money filters. The account filter is not applied, because counterparts outside
                // the requested set are exactly what it looks for.
                billsEnumerable = allBills;
                if (searchDto.StartDateTime != null)
                {
                    billsEnumerable = billsEnumerable.Where(t => t.TradeDate >= searchDto.StartDateTime);
                }

                if (searchDto.EndDateTime != null)
                {
                    billsEnumerable = billsEnumerable.Where(t => t.TradeDate <= searchDto.EndDateTime);
                }

                if (searchDto.MoneyStart != null)
                {
                    billsEnumerable = billsEnumerable.Where(t => (decimal)t.TradeMoney >= searchDto.MoneyStart);
                }

                if (searchDto.MoneyEnd != null)
                {
                    billsEnumerable = billsEnumerable.Where(t => (decimal)t.TradeMoney <= searchDto.MoneyEnd);
                }
                // Collects, for each requested account, its distinct counterparts. Counting
                // repeats across accounts below then finds the shared ones.
                List<string> commentAccount = new List<string>();
                // Each requested account collects its distinct counterparts in both directions. A
                // counterpart therefore appears in commentAccount once per requested account it
                // dealt with.
                foreach (var bank in searchDto.BankCodeList)
                {
                    List<string> tmp = new List<string>();
                    var sum1 = billsEnumerable.Where(t => t.MasterAccount == bank)
                     .GroupBy(t => t.OtherAccountNumber);
                    if (sum1 != null && sum1.Count() > 0)
                    {
                        foreach (var bb in sum1)
                        {
                            if (!tmp.Contains(bb.Key))
                            {
                                tmp.Add(bb.Key);
                            }
                        }
                    }
                    var sum2 = billsEnumerable.Where(t => t.OtherAccountNumber == bank)
                       .GroupBy(t => t.MasterAccount);

                    if (sum2 != null && sum2.Count() > 0)
                    {
                        foreach (var vv in sum2)
                        {
                            if (!tmp.Contains(vv.Key))
                            {
                                tmp.Add(vv.Key);
                            }
                        }
                    }

                    // For example, if A dealt with C and D and B dealt with C, commentAccount ends
                    // as [C, D, C], and only C is shared.
                    commentAccount.AddRange(tmp);
                }

                //找到那些账号的共同账号
                var commonBank = commentAccount.GroupBy(t => t);
                List<string> commonAccount = new List<string>();
                foreach (var v in commonBank)
                {
                    // A count above 1 means at least two different requested accounts share this
                    // counterpart. For example, if A and B both traded with C, C is counted twice
                    // and kept.
                    if (v.Count() > 1)
                    {
                        commonAccount.Add(v.Key);
                    }
                }
                //共同账号不为空
                if (commonAccount.Count > 0)
                {
                    // Bills with an empty counterpart would otherwise all collapse into one shared
                    // "" node.
                    if (commonAccount.Contains(""))
                    {
                        commonAccount.Remove("");
                    }
                    // Requested accounts that trade with each other are already covered by the
                    // first summary, so they are not treated as shared counterparts.
                    commonAccount = commonAccount.Except(searchDto.BankCodeList).ToList();
                    Dictionary<string, string> comm_bank_dic = new Dictionary<string, string>();
                    // The keys are already distinct, because they come from GroupBy keys and
                    // Except also returns distinct items, so ToDictionary meets no duplicate.
                    comm_bank_dic = commonAccount.ToDictionary(t => t, t => t);
                    // Keeps only bills between a shared counterpart and a requested account, in
                    // either column.
                    billsEnumerable = billsEnumerable.Where(t =>
                     (comm_bank_dic.ContainsKey(t.OtherAccountNumber) && searchDto.BankCodeList.Contains(t.MasterAccount))
                     || (comm_bank_dic.ContainsKey(t.MasterAccount) && searchDto.BankCodeList.Contains(t.OtherAccountNumber))
                     );
                    // The shared counterparts are the targets here. Each of these edges has a
                    // shared account as Source and a requested account as Target.
                    var summaries2 = RemoveRepeateSummary(this.GroupBillsByAccountNumberAndDirection(billsEnumerable, comm_bank_dic.Keys.ToList()));
                    if (summaries2 != null && summaries2.Count> 0)
                    {
                        summaries.AddRange(summaries2);
                    }
                }
            }
            List<string> personAccountList = new List<string>();
            if (searchDto.PersionGroupDic != null)
            {
                foreach (KeyValuePair<string, List<string>> item in searchDto.PersionGroupDic)
                {                    
                    personAccountList.AddRange(item.Value);
                }
            }
            //保存一份副本数据
            List<BankRelationshipDto> oldData = new List<BankRelationshipDto>();
            // The renaming to group keys below works on these copies, so the returned summaries
            // keep their real account ends. A copy and its original share an Id, which links them
            // again at the end.
            foreach (var item in summaries)
            {
                oldData.Add(this.CopyBankRelationshipDto(item));
            }

            // Groups are applied one after another to the same copies. After this loop, each end
            // is either an account or a group key.
            if (searchDto.PersionGroupDic != null && searchDto.PersionGroupDic.Count > 0)
            {
                foreach (KeyValuePair<string, List<string>> item in searchDto.PersionGroupDic)
                {
                    // Edges whose two ends lie in the same person group become self-links after
                    // merging. They are dropped from the copy, so when a count filter runs they
                    // also disappear from the result.
                    var to_delete_list = (oldData.Where(t => item.Value.Contains(t.Source) && item.Value.Contains(t.Target))).ToList();
                    if (to_delete_list != null)
                    {
                        oldData = oldData.Except(to_delete_list).ToList();
                    }
                    foreach (var o_item in oldData)
                    {
                        // Renames any end that belongs to a group to the group key. For example,
                        // with group P = {A1, A2}, the edges A1→C and A2→C both become P→C.
                        if (item.Value.Contains(o_item.Source))
                        {
                            o_item.Source = item.Key;
                        }
                        if (item.Value.Contains(o_item.Target))
                        {
                            o_item.Target = item.Key;
                        }
                    }
                }
            }
            // Without any count bound, the person-group merge changes nothing in the result.
            if (searchDto.CountStart != null)
            {
                if (searchDto.PersionGroupDic != null && searchDto.PersionGroupDic.Count > 0)
                {
                    //已经被执行过合并分组操作的
                    List<BankRelationshipDto> summaries3 = new List<BankRelationshipDto>();
                    // Merged edges that now share Source, direction and Target are judged by their
                    // summed Number. For example, with A1→C = 3, A2→C = 4 and CountStart = 5, each
                    // fails alone, but the sum of 7 keeps both.
                    foreach (var gc in oldData.GroupBy(t => new { t.Source, t.TradeDirection, t.Target }))
                    {
                        // A group of one edge is an edge that no merge touched. It is left for the
                        // per-edge check below.
                        if (gc.Count() > 1)
                        {
                            var sums = gc.Sum(t => t.Number);
                            if (sums >= searchDto.CountStart)
                            {
                                summaries3.AddRange(gc.ToList());
                            }
                        }
                    }
                    summaries3 = summaries3.Distinct().ToList();

                    // Unmerged edges are still judged one by one on their own Number.
                    oldData = oldData
                        .Except(summaries3)
                        .Where(t => t.Number >= searchDto.CountStart).ToList();
                    // Merged groups that passed are put back whole, so every member edge keeps its
                    // Id for the final lookup.
                    oldData.AddRange(summaries3);
                }
                else
                {
                    oldData = oldData
                    .Where(t => t.Number >= searchDto.CountStart).ToList();
                }
                // Ids must be unique across the summaries, or ToDictionary throws.
                Dictionary<string, string> ids = oldData.Select(t => t.Id).ToDictionary(p => p, p => p);
                if (ids != null)
                {
                    // Only summaries whose copy survived are kept. The originals, with their real
                    // ends, are the ones returned.
                    summaries = summaries.Where(t => ids.ContainsKey(t.Id)).ToList();
                }

            }

            if (searchDto.CountEnd != null)
            {
                if (searchDto.PersionGroupDic != null && searchDto.PersionGroupDic.Count > 0)
                {
                    //已经被执行过合并分组操作的
                    List<BankRelationshipDto> summaries3 = new List<BankRelationshipDto>();
                    List<BankRelationshipDto> temps = new List<BankRelationshipDto>();
                    // The upper bound mirrors the lower one. A merged group is kept whole when its
                    // sum is at or under CountEnd.
                    foreach (var gc in oldData.GroupBy(t => new { t.Source, t.TradeDirection, t.Target }))
                    {
                        if (gc.Count() > 1)
                        {
                            var sums = gc.Sum(t => t.Number);
                            if (sums <= searchDto.CountEnd)
                            {
                                summaries3.AddRange(gc.ToList());
                            }

                            var numbers = gc.Sum(t => t.Number);
                            if (numbers > searchDto.CountEnd)
                            {
                                // Members of a merged group whose sum exceeds CountEnd are removed
                                // outright, even if each one alone would pass.
                                temps.AddRange(gc.ToList());
                            }
                        }
                    }

                    // Removing these members from oldData first stops them from passing the
                    // per-edge check on their own Number.
                    for (int i = 0; i < temps.Count(); i++)
                    {
                        oldData.Remove(temps[i]);
                    }
                    summaries3 = summaries3.Distinct().ToList();
                    oldData = oldData
                        .Except(summaries3)
                        .Where(t => t.Number <= searchDto.CountEnd).ToList();
                    // Groups whose sum is at or under CountEnd are added back whole after the
                    // per-edge check.
                    oldData.AddRange(summaries3);
                }
                else
                {
                    oldData = oldData
                    .Where(t => t.Number <= searchDto.CountEnd).ToList();
                }
                // The upper-bound pass starts from the oldData left by the lower-bound pass, so
                // when both bounds are set, both apply.
                Dictionary<string, string> ids = oldData.Select(t => t.Id).ToDictionary(p => p, p => p);
                if (ids != null)
                {
                    summaries = summaries.Where(t => ids.ContainsKey(t.Id)).ToList();
                }

            }
            // Edges keep the Content and Number worked out during grouping. The person-group merge
            // only decides which edges remain and does not add their counts together in the
            // result.
            return summaries;
        }

        /// <summary>
        /// Data is not copied, so copies are only used for filtering by Id and are never returned.
        /// </summary>
        private BankRelationshipDto CopyBankRelationshipDto(BankRelationshipDto dto)
        {
            return new BankRelationshipDto
            {
                Content = dto.Content,
                Id = dto.Id,
                Money = dto.Money,
                Source = dto.Source,
                Number = dto.Number,
                Target = dto.Target,
                TradeDirection = dto.TradeDirection
            };
        }

        /// <summary>
        /// 按账户编号分组统计银行账单
        /// </summary>
        /// <param name="bills"></param>
        /// <returns></returns>
        private List<BankRelationshipDto> GroupBillsByAccountNumberAndDirection(IEnumerable<BankCardDetailsDto> bills,
            List<string> targetAccounts)
        {
            List<BankRelationshipDto> summaries = new List<BankRelationshipDto>();
            // Null account keys are stored as "" so that TryGetValue with a null target can still
            // find them.
            var useMasterBillDic = bills.GroupBy(a => a.MasterAccount).ToDictionary(K => K.Key ?? "", K => K.ToList());
            // Both dictionaries come from the same bills. A bill can therefore feed one target
            // through its own column and another target through its counterpart column.
            var useOtherBillDic = bills.GroupBy(a => a.OtherAccountNumber).ToDictionary(K => K.Key ?? "", K => K.ToList());
            var galls = new List<BankCardDetailsDto>();
            var gals = new List<BankCardDetailsDto>();
            var summaryByMasterAccount = new List<BankRelationshipDto>();
            var summaryByOtherAccount = new List<BankRelationshipDto>();
            //按存在相应资金账号的统计：先以主账户分组，包含发送方向（本账户转分明名账户）和接受方向，
            //再以对方账户分组，包含发送方向和接受方向。
            foreach (var target in targetAccounts)
            {
                // TryGetValue sets the out value to null on a miss, so a stale list from the
                // previous target is never reused.
                useMasterBillDic.TryGetValue(target ?? "", out galls);
                useOtherBillDic.TryGetValue(target ?? "", out gals);
                // galls holds the target's own bills and gals the bills where the target is the
                // counterpart. A target with neither produces no summary.
                if (galls != null || gals != null)
                {
                    // Content shows the total and the bill count. For example, bills summing to
                    // 8500 over 3 trades give "¥8500 (3)", and a total of 25600 gives "¥2.56万"
                    // because Math.Round(25600 / 10000.0, 2) is 2.56.
                    if (galls != null && galls.Count > 0)
                    {
                        // Groups the target's own bills by (own account, counterpart, direction)
                        // into one edge each.
                        summaryByMasterAccount = galls.GroupBy(bill => new { 本方账号 = bill.MasterAccount, 对方账号 = bill.OtherAccountNumber, 方向 = bill.TradeDirection })
                        .Select(tmp => new BankRelationshipDto()
                        {
                            TradeDirection = tmp.Key.方向,
                            Source = tmp.Key.本方账号,
                            Target = tmp.Key.对方账号,
                            Content = $"¥{(tmp.Sum(t => t.TradeMoney) < 10000 ? (tmp.Sum(t => t.TradeMoney)).ToString() : Math.Round(tmp.Sum(t => t.TradeMoney) / 10000.0, 2).ToString() + "万")}" +
                            $" ({tmp.Count()})",
                            Number = tmp.Count(),
                            Money = (decimal)tmp.Sum(t => t.TradeMoney),
                            Data = tmp.ToList()
                        }).ToList();
                    }
                    if (gals != null && gals.Count > 0)
                    {
                        // Here the target is the counterpart, so Source and Target are swapped and
                        // the direction is flipped with Math.Abs(d - 1), which turns 0 into 1 and
                        // 1 into 0. For example, a bill with master A, counterpart B and direction
                        // 0 becomes, from target B, Source B, Target A and direction 1.
                        summaryByOtherAccount = gals.GroupBy(bill => new { 本方账号 = bill.OtherAccountNumber, 对方账号 = bill.MasterAccount, 方向 = bill.TradeDirection })
                        .Select(tmp => new BankRelationshipDto()
                        {
                            TradeDirection = Math.Abs(tmp.Key.方向 - 1),
                            Source = tmp.Key.本方账号,
                            Target = tmp.Key.对方账号,
                            Content = $"¥{(tmp.Sum(t => t.TradeMoney) < 10000 ? (tmp.Sum(t => t.TradeMoney)).ToString() : Math.Round(tmp.Sum(t => t.TradeMoney) / 10000.0, 2).ToString() + "万")}" +
                            $" ({tmp.Count()})",
                            Number = tmp.Count(),
                            Money = (decimal)tmp.Sum(t => t.TradeMoney),
                            Data = tmp.ToList()
                        }).ToList();
                    }

                    // Merges both views and sums Number and Money per (Source, Target, direction):
                    // each edge is seen from its Source, so a flow from the other card's side comes
                    // out as the mirror (Target, Source, other direction) that RemoveRepeateSummary drops.
                    var summary = summaryByMasterAccount.Union(summaryByOtherAccount)
                    .GroupBy(sum => new { 本方账号 = sum.Source, 对方账号 = sum.Target, 方向 = sum.TradeDirection })
                    .Select(tmp => new BankRelationshipDto()
                    {
                        TradeDirection = tmp.Key.方向,
                        Source = tmp.Key.本方账号,
                        Target = tmp.Key.对方账号,
                        Content = $"¥{(tmp.Sum(t => t.Money) < 10000 ? (tmp.Sum(t => t.Money)).ToString() : (Math.Round(tmp.Sum(t => t.Money) / 10000, 2).ToString() + "万"))}" +
                        $" ({tmp.Sum(t => t.Number)})",
                        Number = tmp.Sum(t => t.Number),
                        Money = tmp.Sum(t => t.Money),
                        Data = tmp.SelectMany(a=>a.Data)?.ToList()
                    }).ToList();
                    // A pair reached from two targets is added only once. The first target's
                    // summary wins.
                    summaries.AddRange(summary.Where(a => !summaries.Any(s => s.Source == a.Source
                                      && s.Target == a.Target && s.TradeDirection == a.TradeDirection)));
                }
            }
            // Each edge's Data holds the bills it sums, joined from both views of the target.
            return summaries;
        }

        /// <summary>
        /// 去除重复数据
        /// </summary>
        /// <param name="summaries"></param>
        /// <returns></returns>
        public static List<BankRelationshipDto> RemoveRepeateSummary(List<BankRelationshipDto> summaries)
        {
            // Collects edges that also appear reversed with the opposite direction, such as
            // (A,B,0) and (B,A,1), which describe the same flow.
            var exitAdd = summaries.Where(a => summaries.Any(b => b.Source == a.Target && b.Target == a.Source &&
                     !(b.TradeDirection == a.TradeDirection))
            )?.ToList();
            if (exitAdd != null && exitAdd.Count() > 0)
            {

                // Each pass removes the mirror partners of the current item from exitAdd, so one
                // side of each mirrored pair stays listed.
                for (int x = 0; x < exitAdd.Count(); x++)
                {

                    // exitAdd shrinks during the loop, and the loop bound reads Count again on
                    // each pass. Later items are therefore checked against the list as already
                    // reduced.
                    BankRelationshipDto js = exitAdd[x];

                    var remove_item = exitAdd.Where(b => b.Source == js.Target && b.Target == js.Source &&
                     !(b.TradeDirection == js.TradeDirection))
                    ?.ToList();

                    if (remove_item != null && remove_item.Count() > 0)
                    {
                        exitAdd = exitAdd.Except(remove_item)?.ToList();
                    }

                }

                // Removing what is still listed leaves exactly one edge of each mirrored pair in
                // the result. For example, from [X=(A,B,0), Y=(B,A,1)], X stays listed and Y
                // survives.
                summaries = summaries.Except(exitAdd)?.ToList();
            }
            // When there are no mirrored pairs, the input list is returned as it came in.
            return summaries;
        }

        /// <summary>
        /// 读取指定银行账户最小最大交易时间
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cardList"></param>
        /// <returns></returns>
        public RelationDateTime GetBankCardMinAndMaxCallDate(string taskId, List<string> cardList)
        {
            DateTime? min = null;
            DateTime? max = null;
            var allBills = _cacheBill.GetTaskAllBANKBills(taskId);
            // Both bounds stay null when the task has no bills.
            if (allBills != null && allBills.Count > 0)
            {
                if (cardList != null && cardList.Count() > 0)
                {
                    // Distinct is needed first, because ToDictionary throws on a repeated card.
                    var dict = cardList.Distinct().ToDictionary(t => t, t => t);
                    allBills = allBills.Where(t => dict.ContainsKey(t.MasterAccount) || dict.ContainsKey(t.OtherAccountNumber)).ToList();
                }
                // If the card filter leaves no bills, Min and Max over the nullable dates return
                // null instead of throwing.
                min = allBills.Min(t => t.TradeDate);
                max = allBills.Max(t => t.TradeDate);
            }
            return new RelationDateTime
            {
                MaxDateTime = max,
                MinDateTime = min
            };
        }


        /// <summary>
        /// 获取电话基础统计
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        public PhoneDetailStaticDto GetPhoneDetailStatic(string taskId, string phone)
        {
            // Every figure stays at its default when the task has no phone records.
            PhoneDetailStaticDto dto = new PhoneDetailStaticDto();
            var allBills = _cacheBill.GetTaskAllPhonBills(taskId);

            if (allBills != null && allBills.Count > 0)
            {
                // Counts calls where the phone is on either side.
                allBills = allBills.Where(t => t.PhoneNO == phone || t.OtherPhoneNO == phone).ToList();
                // If none of the task's calls involve the phone, CallTotalCount is 0 and each time
                // share below is 0.0 / 0.0, which is NaN in double arithmetic.
                dto.CallTotalCount = allBills.Count();

                dto.CallTypeStaticData = new Dictionary<string, double>();
                foreach (var group in allBills.GroupBy(t => t.CallDirection))
                {
                    // Each direction's share is a fraction of the total, so the shares sum to 1.
                    // For example, 3 of 4 calls gives 0.75.
                    var vale = (double)group.Count() / (double)dto.CallTotalCount;
                    dto.CallTypeStaticData.Add(group.Key, vale);
                }

                dto.CallTimeStaticData = new Dictionary<string, double>();

                // Hour 0–6 is inclusive, and each later bucket starts after the previous upper
                // hour. Hour is never 24, so the last bucket covers 21–23. CallDate.Value throws
                // for a call without a date.
                var a = allBills.Where(t => t.CallDate.Value.Hour >= 0 && t.CallDate.Value.Hour <= 6).Count();
                // For example, 2 of 8 calls with Hour from 0 to 6, which covers times up to 6:59,
                // give a share of 0.25.
                dto.CallTimeStaticData.Add("凌晨0-6点", ((double)a) / ((double)dto.CallTotalCount));

                var b = allBills.Where(t => t.CallDate.Value.Hour > 6 && t.CallDate.Value.Hour <= 12).Count();
                dto.CallTimeStaticData.Add("上午6-12点", ((double)b) / ((double)dto.CallTotalCount));

                var c = allBills.Where(t => t.CallDate.Value.Hour > 12 && t.CallDate.Value.Hour <= 14).Count();
                dto.CallTimeStaticData.Add("中午12-2点", ((double)c) / ((double)dto.CallTotalCount));

                var d = allBills.Where(t => t.CallDate.Value.Hour > 14 && t.CallDate.Value.Hour <= 20).Count();
                dto.CallTimeStaticData.Add("下午2-8点", ((double)d) / ((double)dto.CallTotalCount));

                var e = allBills.Where(t => t.CallDate.Value.Hour > 20 && t.CallDate.Value.Hour <= 24).Count();
                dto.CallTimeStaticData.Add("晚上8-12点", ((double)e) / ((double)dto.CallTotalCount));
            }
            return dto;
        }


        /// <summary>
        /// 获取银行卡信息基础统计
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public BankCardStaticDto GetBankCardInfoStatic(string taskId, string cardNo)
        {
            // All fields except TrandUSAChildren stay at their defaults when the task has no bank
            // bills. TrandUSAChildren is set to an empty list at the end.
            BankCardStaticDto dto = new BankCardStaticDto();
            var allBills = _cacheBill.GetTaskAllBANKBills(taskId);

            if (allBills != null && allBills.Count > 0)
            {
                // Only non-duplicate bills (IsRepeat 0) touching the card count.
                allBills = allBills.Where(t => t.IsRepeat == 0 && (t.MasterAccount == cardNo || t.OtherAccountNumber == cardNo)).ToList();
                // If no bill touches the card, Max and Min over the nullable dates give null and
                // the sums below give 0.
                dto.LastTradeDate = allBills.Max(t => t.TradeDate);
                dto.FirstTradeDate = allBills.Min(t => t.TradeDate);
                // TrandMoney adds every amount, whatever its direction.
                dto.TrandMoney = (decimal)allBills.Sum(t => t.TradeMoney);
                dto.TradeNumber = allBills.Count();
                // Inflow is direction 0 when the card is the master account, or direction 1 when
                // it is the counterpart. Outflow is the reverse.
                dto.TrandInMoney = (decimal)allBills.Where(t =>
                (t.TradeDirection == 0 && t.MasterAccount == cardNo)
                || (t.TradeDirection == 1 && t.OtherAccountNumber == cardNo))
                    .Sum(t => t.TradeMoney);

                dto.TrandOutMoney = (decimal)allBills.Where(t =>
                (t.TradeDirection == 1 && t.MasterAccount == cardNo)
                || (t.TradeDirection == 0 && t.OtherAccountNumber == cardNo))
                  .Sum(t => t.TradeMoney);
                // For example, 5000 in and 3200 out gives a balance of 1800.
                dto.TrandBalance = dto.TrandInMoney - dto.TrandOutMoney;
                // Bills in any of these currency spellings are counted as local currency and are
                // left out of the foreign totals.
                List<string> rmb = new List<string>() { "人民币", "RMB", "rmb", "人民币元" };
                // A foreign bill is counted only when MoneyUSA is positive. The currency test is
                // an exact string match against the four spellings.
                dto.TradeNumberUSA = allBills.Where(t => !rmb.Contains(t.Currency)).Count(p => p.MoneyUSA > 0);
                dto.TrandMoneyUSA = (decimal)allBills.Where(t => !rmb.Contains(t.Currency) && t.MoneyUSA > 0).Sum(t => t.MoneyUSA);
                // 币种分布图所依的交易(各币种，含人民币)
                dto.TrandUSAChildren = allBills;
                // The guard is needed because Max over an empty double sequence throws.
                dto.MaxTrandMoney = allBills.Count > 0 ? (decimal)allBills.Max(t => t.TradeMoney) : 0;
            }
            dto.TrandUSAChildren = dto.TrandUSAChildren ?? new List<BankCardDetailsDto>();
            return dto;
        }

        /// <summary>
        /// 根据电话号码获取该号码所在的其它任务信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        public List<SurveyArchiveDto> GetSurveyarchiveByPhoneNo(string taskId, string phone)
        {
            // Lists other tasks that contain the same phone. The LEFT JOIN yields a row with empty
            // archive fields when the task id has no archive.
            string querySql = "SELECT b.* FROM `t_rs_phone` a LEFT JOIN t_rs_surveyarchive b ON a.taskid = b.id WHERE a.hm = @phone AND  a.taskid <> @taskId";
            return DBContext.SqlDapper.GetModelList<SurveyArchiveDto>(querySql, new { phone, taskId });
        }

        /// <summary>
        /// 根据账号获取该账号所在的其它任务信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="accountNumber"></param>
        /// <returns></returns>
        public List<SurveyArchiveDto> GetSurveyarchiveByAccountNo(string taskId, string accountNumber)
        {
            // This is the same lookup as the phone version, matched on the card table's
            // ACCOUNTNUMBER. The query yields one row for each matching card row in another task.
            string querySql = "SELECT b.* FROM `t_rs_bankcard` a LEFT JOIN t_rs_surveyarchive b ON a.taskid = b.id WHERE a.ACCOUNTNUMBER = @accountNumber AND  a.taskid <> @taskId";
            return DBContext.SqlDapper.GetModelList<SurveyArchiveDto>(querySql, new { accountNumber, taskId });
        }


        /// <summary>
        /// 通话记录关系分析
        /// </summary>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        public List<PhoneRelationshipDto> GetPhoneBillRelationAnalysis(PhoneRelationSearchDto searchDto)
        {
            IEnumerable<PhoneDetailsDto> callLogsEnumerable = new List<PhoneDetailsDto>();
            // Uses the list with duplicates already removed, for all phones of the task.
            var allbills = GetPhoneDetailsList(searchDto.TaskId, null);
            if (allbills != null)
            {
                callLogsEnumerable = allbills;
            }

            if (searchDto.StartDateTime != null)
            {
                // A call with a null CallDate fails the lifted comparison and is dropped whenever
                // a bound is set.
                callLogsEnumerable = callLogsEnumerable.Where(t => t.CallDate >= searchDto.StartDateTime);
            }

            if (searchDto.EndDateTime != null)
            {
                callLogsEnumerable = callLogsEnumerable.Where(t => t.CallDate <= searchDto.EndDateTime);
            }

            //线索节点
            Dictionary<string, string> phone_dic = new Dictionary<string, string>();
            if (searchDto.PhoneList != null && searchDto.PhoneList.Count > 0)
            {
                // Distinct is required because ToDictionary throws on duplicate keys.
                phone_dic = searchDto.PhoneList.Distinct().ToDictionary(t => t, t => t);
            }
            if (phone_dic.Count > 0)
            {
                // Both ends must be listed, so only calls among the listed phones remain.
                callLogsEnumerable = callLogsEnumerable
                    .Where(t => phone_dic.ContainsKey(t.PhoneNO) && phone_dic.ContainsKey(t.OtherPhoneNO));
            }
            // The key is the phone pair ordered with the larger number first, so A→B and B→A
            // match, plus the call time. Calls sharing pair and time are duplicates.
            var to_delete = callLogsEnumerable
              .GroupBy(t => (t.PhoneNO.CompareTo(t.OtherPhoneNO) == 1 ? t.PhoneNO + t.OtherPhoneNO : t.OtherPhoneNO + t.PhoneNO) + t.CallDate.ToString()).ToList();
            Dictionary<string, string> delete_dict = new Dictionary<string, string>();
            foreach (var xz in to_delete)
            {
                // Only the first Id of each duplicate group is dropped. For example, 3 identical
                // calls leave 2.
                if (xz.Count() > 1)
                {
                    var id = xz.FirstOrDefault().Id;
                    delete_dict.Add(id, id);
                }
            }
            List<PhoneRelationshipDto> result = new List<PhoneRelationshipDto>();
            // One edge per unordered phone pair. Source and Target come from the first call in the
            // group, so edge direction is not meaningful here.
            var sumGroups = callLogsEnumerable
               .Where(t => delete_dict.Count > 0 ? !delete_dict.ContainsKey(t.Id) : true)
               .GroupBy(t => t.PhoneNO.CompareTo(t.OtherPhoneNO) == 1 ? t.PhoneNO + t.OtherPhoneNO : t.OtherPhoneNO + t.PhoneNO)
               .ToList();
            // Each remaining pair group becomes one PhoneRelationshipDto. Number counts all calls
            // of the pair in both directions.
            foreach (var item in sumGroups)
            {
                var tmp = item.FirstOrDefault();
                PhoneRelationshipDto js = new PhoneRelationshipDto()
                {
                    Source = tmp.PhoneNO,
                    Target = tmp.OtherPhoneNO,
                    Content = $"{item.Count()}",
                    Number = item.Count(),
                    Data = item.ToList()
                };
                result.Add(js);
            }

            //是否需要找出共同电话号码，放到一起（针对通话记录）
            if (searchDto.IsCommmentRelationship)
            {
                // Restarts from all calls with only the date filters, so that shared counterparts
                // outside PhoneList can be found.
                callLogsEnumerable = allbills;
                if (searchDto.StartDateTime != null)
                {
                    callLogsEnumerable = callLogsEnumerable.Where(t => t.CallDate >= searchDto.StartDateTime);
                }

                if (searchDto.EndDateTime != null)
                {
                    callLogsEnumerable = callLogsEnumerable.Where(t => t.CallDate <= searchDto.EndDateTime);
                }
                // This is the same shared-counterpart search as the bank path. Each listed phone
                // adds each of its distinct callers and callees once.
                List<string> commentAccount = new List<string>();
                foreach (var phone in searchDto.PhoneList)
                {
                    List<string> tmp = new List<string>();
                    var sum1 = callLogsEnumerable.Where(t => t.PhoneNO == phone)
                     .GroupBy(t => t.OtherPhoneNO);
                    if (sum1 != null && sum1.Count() > 0)
                    {
                        foreach (var bb in sum1)
                        {
                            if (!tmp.Contains(bb.Key))
                            {
                                tmp.Add(bb.Key);
                            }
                        }
                    }
                    var sum2 = callLogsEnumerable.Where(t => t.OtherPhoneNO == phone)
                       .GroupBy(t => t.PhoneNO);

                    if (sum2 != null && sum2.Count() > 0)
                    {
                        foreach (var vv in sum2)
                        {
                            if (!tmp.Contains(vv.Key))
                            {
                                tmp.Add(vv.Key);
                            }
                        }
                    }

                    commentAccount.AddRange(tmp);
                }

                var commonBank = commentAccount.GroupBy(t => t);
                List<string> commonAccount = new List<string>();
                foreach (var v in commonBank)
                {
                    // Shared by at least two listed phones, because each phone lists a counterpart
                    // once.
                    if (v.Count() > 1)
                    {
                        commonAccount.Add(v.Key);
                    }
                }
                if (commonAccount.Count() > 0)
                {
                    // Listed phones that call each other are already edges and are not shared
                    // counterparts.
                    commonAccount = commonAccount.Except(searchDto.PhoneList).ToList();
                    Dictionary<string, string> comm_phone_dic = new Dictionary<string, string>();
                    // The keys are distinct because they come from GroupBy keys and Except, so
                    // ToDictionary meets no duplicate.
                    comm_phone_dic = commonAccount.ToDictionary(t => t, t => t);
                    // && binds tighter than ||, so this reads as (counterpart is shared and caller
                    // is listed) or (caller is shared and counterpart is listed).
                    callLogsEnumerable = callLogsEnumerable.Where(t => comm_phone_dic.ContainsKey(t.OtherPhoneNO)
                      && searchDto.PhoneList.Contains(t.PhoneNO)
                      || comm_phone_dic.ContainsKey(t.PhoneNO) && searchDto.PhoneList.Contains(t.OtherPhoneNO));

                    // When PhoneList is given, the first result holds only pairs with both ends
                    // listed. Shared counterparts are not listed, so each pair added here is new.
                    foreach (var item in callLogsEnumerable
                    .GroupBy(t => t.PhoneNO.CompareTo(t.OtherPhoneNO) == 1 ? t.PhoneNO + t.OtherPhoneNO : t.OtherPhoneNO + t.PhoneNO).ToList())
                    {
                        var tmp = item.FirstOrDefault();
                        PhoneRelationshipDto js = new PhoneRelationshipDto()
                        {
                            Source = tmp.PhoneNO,
                            Target = tmp.OtherPhoneNO,
                            Content = $"{item.Count()}",
                            Number = item.Count(),
                            Data = item.ToList()
                        };
                        result.Add(js);
                    }
                }


            }

            // Unlike the bank path, no copies are made. Edges with both ends in one group are
            // removed from result itself, and merging works by grouping on the outside end instead
            // of by renaming.
            if (searchDto.CountStart != null)
            {
                if (searchDto.PersionGroupDic != null && searchDto.PersionGroupDic.Count > 0)
                {
                    List<string> codes = new List<string>();
                    // Only groups with more than one phone can merge edges, so only their members
                    // count as codes.
                    foreach (KeyValuePair<string, List<string>> item in searchDto.PersionGroupDic)
                    {
                        //选项只有一个的，不存在合并问题所以不需要考虑
                        if (item.Value.Count() > 1)
                        {
                            codes.AddRange(item.Value);
                        }
                    }
                    // Collects edges that pass as part of a merge. They skip the per-edge check at
                    // the end.
                    List<PhoneRelationshipDto> summaries3 = new List<PhoneRelationshipDto>();
                    foreach (KeyValuePair<string, List<string>> item in searchDto.PersionGroupDic)
                    {
                        //先移除一个中存在的资金账号组合
                        var to_delete_list = (result.Where(t => item.Value.Contains(t.Source) && item.Value.Contains(t.Target)))?.ToList();
                        if (to_delete_list != null && to_delete_list.Count>0)
                        {
                            result = result.Except(to_delete_list).ToList();
                        }

                        // Only edges touching the current group are considered for merging.
                        var temps = result.Where(t => item.Value.Contains(t.Source) || item.Value.Contains(t.Target))?.ToList();
                        if (temps != null && temps.Count>0)
                        {
                            //待分组数据中，任何一个存在待分组
                            var group_list = temps.GroupBy(g =>
                            (item.Value.Contains(g.Source) ? "" : g.Source)
                            + (item.Value.Contains(g.Target) ? "" : g.Target)
                            )
                            .ToList();
                            // Pools edges under the key of the other multi-phone group that their
                            // outside end belongs to. For example, with P={A,B} and Q={C,D}, the
                            // edges A–C=2 and B–D=3 both pool under Q, and their sum of 5 is
                            // checked.
                            Dictionary<string, List<PhoneRelationshipDto>> sum3 = new Dictionary<string, List<PhoneRelationshipDto>>();
                            foreach (var group in group_list)
                            {
                                // If the outside end is itself in a multi-phone group, its edges
                                // are pooled under that group's key and judged on their combined
                                // Number.
                                if (codes.Contains(group.Key))
                                {
                                    // codes.Contains has already confirmed that some group lists
                                    // this phone, so the pair found is not the default pair with a
                                    // null Key.
                                    var it = searchDto.PersionGroupDic.Where(t => t.Value.Contains(group.Key)).FirstOrDefault();
                                    if (!sum3.ContainsKey(it.Key))
                                    {
                                        sum3.Add(it.Key, new List<PhoneRelationshipDto>());
                                        sum3[it.Key].AddRange(group.ToList());
                                    }
                                    else
                                    {
                                        sum3[it.Key].AddRange(group.ToList());
                                    }
                                }
                                else if (group.Count() > 1)
                                {
                                    // For example, P={A,B}, A–C=2, B–C=3, CountStart=4: each edge
                                    // fails alone, but the sum of 5 keeps both.
                                    var sums = group.Sum(t => t.Number);
                                    if (sums >= searchDto.CountStart)
                                    {
                                        summaries3.AddRange(group.ToList());
                                    }
                                }
                            }

                            foreach (var key in sum3.Keys.ToList())
                            {
                                var sums = sum3[key].Sum(t => t.Number);
                                if (sums >= searchDto.CountStart)
                                {
                                    summaries3.AddRange(sum3[key]);
                                }
                            }

                        }
                    }
                    summaries3 = summaries3.Distinct().ToList();

                    // Edges not pooled in any group are judged on their own Number.
                    result = result.Except(summaries3)
                        .Where(t => t.Number >= searchDto.CountStart).ToList();
                    // Edges that passed through a merge are added back after the per-edge check.
                    result.AddRange(summaries3);
                }
                else
                {
                    // Without groups, each edge is judged alone. For example, CountStart 3 keeps
                    // an edge of 3 calls and drops an edge of 2.
                    result = result.Where(t => t.Number >= searchDto.CountStart).ToList();
                }
            }

            // The upper-bound pass works on the result left by the lower-bound pass, so when both
            // are set, both apply.
            if (searchDto.CountEnd != null)
            {
                if (searchDto.PersionGroupDic != null && searchDto.PersionGroupDic.Count > 0)
                {
                    // codes is rebuilt in the same way as for the lower bound: members of groups
                    // with more than one phone.
                    List<string> codes = new List<string>();
                    foreach (KeyValuePair<string, List<string>> item in searchDto.PersionGroupDic)
                    {
                        if (item.Value.Count() > 1)
                        {
                            codes.AddRange(item.Value);
                        }
                    }
                    List<PhoneRelationshipDto> summaries3 = new List<PhoneRelationshipDto>();
                    foreach (KeyValuePair<string, List<string>> item in searchDto.PersionGroupDic)
                    {
                        // If a lower bound ran, edges inside a group are already gone. Otherwise
                        // they are removed here.
                        var to_delete_list = (result.Where(t => item.Value.Contains(t.Source) && item.Value.Contains(t.Target)))?.ToList();
                        if (to_delete_list != null && to_delete_list.Count > 0)
                        {
                            result = result.Except(to_delete_list).ToList();
                        }

                        var temps = result.Where(t => item.Value.Contains(t.Source) || item.Value.Contains(t.Target))?.ToList();
                        if (temps != null && temps.Count > 0)
                        {
                            var group_list = temps.GroupBy(g =>
                            (item.Value.Contains(g.Source) ? "" : g.Source)
                            + (item.Value.Contains(g.Target) ? "" : g.Target)
                            )
                            .ToList();
                            Dictionary<string, List<PhoneRelationshipDto>> sum3 = new Dictionary<string, List<PhoneRelationshipDto>>();
                            foreach (var group in group_list)
                            {
                                if (codes.Contains(group.Key))
                                {
                                    var it = searchDto.PersionGroupDic.Where(t => t.Value.Contains(group.Key)).FirstOrDefault();
                                    if (!sum3.ContainsKey(it.Key))
                                    {
                                        sum3.Add(it.Key, new List<PhoneRelationshipDto>());
                                        sum3[it.Key].AddRange(group.ToList());
                                    }
                                    else
                                    {
                                        sum3[it.Key].AddRange(group.ToList());
                                    }
                                }
                                else if (group.Count() > 1)
                                {
                                    var sums = group.Sum(t => t.Number);
                                    // A plain merged group is kept whole when its summed Number is
                                    // at or under CountEnd.
                                    if (sums <= searchDto.CountEnd)
                                    {
                                        summaries3.AddRange(group.ToList());
                                    }
                                }
                            }

                            foreach (var key in sum3.Keys.ToList())
                            {
                                var sums = sum3[key].Sum(t => t.Number);
                                if (sums <= searchDto.CountEnd)
                                {
                                    summaries3.AddRange(sum3[key]);
                                }
                            }
                        }
                    }

                    summaries3 = summaries3.Distinct().ToList();
                    // Under the upper bound, edges touching any multi-phone group survive only
                    // through summaries3.
                    result = result
                        .Except(summaries3)
                        .Where(t => !codes.Contains(t.Source) && !codes.Contains(t.Target)
                        && t.Number <= searchDto.CountEnd).ToList();
                    // Merged edges that passed are added back after the per-edge filter.
                    result.AddRange(summaries3);
                }
                else
                {
                    result = result
                    .Where(t => t.Number <= searchDto.CountEnd).ToList();
                }
            }
            // Each edge's Content is its call count as text.
            return result;
        }

        /// <summary>
        /// 读取指定电话最小最大交易时间
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phoneList"></param>
        /// <returns></returns>
        public RelationDateTime GetPhoneMinAndMaxCallDate(string taskId, List<string> phoneList)
        {
            DateTime? min = null;
            DateTime? max = null;
            // Reads the raw cached records. Duplicates share CallDate, so the minimum and maximum
            // are the same as they would be after deduplication.
            var allBills = _cacheBill.GetTaskAllPhonBills(taskId);
            if (allBills != null && allBills.Count > 0)
            {
                if (phoneList != null && phoneList.Count() > 0)
                {
                    var dict = phoneList.Distinct().ToDictionary(t => t, t => t);
                    // Matches calls where either side is in the list.
                    allBills = allBills.Where(t => dict.ContainsKey(t.PhoneNO) || dict.ContainsKey(t.OtherPhoneNO)).ToList();
                }
                // If no record is left, Min and Max over the nullable dates return null.
                min = allBills.Min(t => t.CallDate);
                max = allBills.Max(t => t.CallDate);
            }
            return new RelationDateTime
            {
                MaxDateTime = max,
                MinDateTime = min
            };
        }

        /// <summary>
        /// 获取手动添加任务的关系分析信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<ManualRelationshipDto> GetTaskManualRelationAnalysis(string taskId)
        {
            // Rows are returned as stored for the task, with no filtering or ordering.
            var raws = DBContext.SqlDapper.GetModelList<t_rs_manualrelationship>("select * from t_rs_manualrelationship  where Taskid = @taskId", new { taskId = taskId });

            // MapToList turns each stored row into a ManualRelationshipDto.
            var result = raws.MapToList<ManualRelationshipDto>();

            return result;
        }

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="billSearch"></param>
        /// <param name="datas"></param>
        /// <param name="skip"></param>
        /// <param name="pageSize"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private List<BankCardDetailsDto> GetFilterData(BillSearchDto billSearch, List<BankCardDetailsDto> datas, int skip, int pageSize, Dictionary<string, string> searchDic, out int count)
        {
            // Filters and orders by TradeDate first. The Id restriction then runs on the ordered
            // list, so the order carries into paging.
            var resultList = this.GetBillsWhere(billSearch, datas);
            if (searchDic != null)
            {
                resultList = resultList.Where(m => searchDic.ContainsKey(m.Id)).ToList();
            }

            // The count is the filtered total. It equals the full total when the filters removed
            // nothing.
            count = datas.Count;
            // For example, 500 cached bills filtered down to 120 give a count of 120, and with no
            // filter the count stays 500.
            if (resultList.Count != datas.Count)
            {
                count = resultList.Count;
            }
            // Paging happens after filtering and ordering by trade date.
            resultList = resultList.Skip(skip).Take(pageSize).ToList();
            return resultList;
        }


        /// <summary>
        /// 银行流水搜索过滤
        /// </summary>
        /// <param name="billSearch"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        private List<BankCardDetailsDto> GetBillsWhere(BillSearchDto billSearch, List<BankCardDetailsDto> datas)
        {
            // Starts from the full list. Each filter that is set narrows the lazy sequence, and
            // the single ToList at the end runs them all in one pass.
            IEnumerable<BankCardDetailsDto> resultList = datas;
            if (billSearch != null
                && datas != null
                && datas.Count > 0)
            {
                if (!billSearch.AccountName.IsNullOrEmptyOrWhiteSpace())
                {
                    // Name matches are case-sensitive substrings on either side, so part of a name
                    // finds every bill where it appears in AccountName or OtherAccountName.
                    resultList = resultList.Where(m => (m.AccountName != null && m.AccountName.Contains(billSearch.AccountName))
                    || (m.OtherAccountName != null && m.OtherAccountName.Contains(billSearch.AccountName)));
                }

                if (!billSearch.AccountNumber.IsNullOrEmptyOrWhiteSpace())
                {
                    // Account numbers also match as substrings, so a short search, such as some
                    // trailing digits, finds every number that contains them.
                    resultList = resultList.Where(m => (m.MasterAccount != null && m.MasterAccount.Contains(billSearch.AccountNumber))
                    || (m.OtherAccountNumber != null && m.OtherAccountNumber.Contains(billSearch.AccountNumber)));
                }

                // Both date bounds are inclusive, and each bound applies on its own when the other
                // is missing.
                if (billSearch.StartDate != null
                    && billSearch.EndDate != null)
                {
                    resultList = resultList.Where(m => m.TradeDate >= billSearch.StartDate && m.TradeDate <= billSearch.EndDate);
                }
                else if (billSearch.StartDate != null && billSearch.EndDate == null)
                {
                    resultList = resultList.Where(m => m.TradeDate >= billSearch.StartDate.Value);
                }
                else if (billSearch.StartDate == null && billSearch.EndDate != null)
                {
                    resultList = resultList.Where(m => m.TradeDate <= billSearch.EndDate.Value);
                }

                if (billSearch.MinMoney != null
                    && billSearch.MaxMoney != null)
                {
                    // The money filter uses MoneyCNY, not TradeMoney.
                    resultList = resultList.Where(m => m.MoneyCNY >= billSearch.MinMoney.Value && m.MoneyCNY <= billSearch.MaxMoney.Value);
                }
                else if (billSearch.MinMoney != null && billSearch.MaxMoney == null)
                {
                    resultList = resultList.Where(m => m.MoneyCNY >= billSearch.MinMoney.Value);
                }
                else if (billSearch.MinMoney == null && billSearch.MaxMoney != null)
                {
                    resultList = resultList.Where(m => m.MoneyCNY <= billSearch.MaxMoney.Value);
                }

                if (!billSearch.Remark.IsNullOrEmptyOrWhiteSpace())
                {
                    // Remark is a case-sensitive substring match. Bills with no remark do not
                    // match.
                    resultList = resultList.Where(m => m.Remark != null && m.Remark.Contains(billSearch.Remark));
                }

                if (billSearch.Direction != null)
                {
                    // Direction must equal TradeDirection exactly.
                    resultList = resultList.Where(m => m.TradeDirection == billSearch.Direction.Value);
                }
            }
            // Results are always ordered by TradeDate, even when no filter applied.
            return resultList.OrderBy(R => R.TradeDate).ToList();
        }

        /// <summary>
        /// 获取所有的PhoneData
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public DataPaging<PhoneDetailsDto> GetAllPhoneData(string taskId, int page = 1, int pageSize = 50)
        {
            var dataPaging = new DataPaging<PhoneDetailsDto>();
            // Pages start at 1, and a lower value is raised to 1. For example, page 3 with size 50
            // skips 100 rows.
            page = page < 1 ? 1 : page;
            dataPaging.Page = page;
            dataPaging.PageSize = pageSize;
            var skip = pageSize * (page - 1);

            //手机号主表
            string strBill = $"{nameof(t_rs_phonedetails)}";
            string aliasBill = "bill";
            string nosql = $" select {GetPhoneField(aliasBill)} from {strBill} {aliasBill}  ";
            // The where clause filters on taskId only. The same string is used by the count query
            // and the data query, so both see the same rows.
            string whereSql = GetBankBillSearchWhereSql(taskId, aliasBill);
            // The total is only fetched for the first page. Later pages leave Count at its
            // default.
            if (page == 1)
            {
                string countsql = $"select count(1) number from {strBill} {aliasBill}{whereSql}";
                // Only taskId is bound as a parameter. The table name and alias are written into
                // the SQL text.
                var count = this.DBContext.SqlDapper.GetValue<int>(countsql, new { taskId });
                dataPaging.Count = count;
            }

            // MySQL reads LIMIT a, b as offset a and count b. For example, page 2 with size 50
            // becomes LIMIT 50, 50.
            string sqlBill = $" {nosql} {whereSql} order by CallDate desc   LIMIT {skip}, {pageSize} ";
            var data = this.DBContext.SqlDapper.GetModelList<PhoneDetailsDto>(sqlBill, new { taskId });
            // The page rows are passed to SetPhoneUserInfo before they are returned.
            _commonManager.SetPhoneUserInfo(taskId, data);
            dataPaging.Data = data;
            return dataPaging;
        }


        /// <summary>
        /// Column list for phone detail queries. Each column carries the given alias, so it matches
        /// the alias used in the FROM clause.
        /// </summary>
        private string GetPhoneField(string alias)
        {
            return $@"{alias}.Id, 
                        {alias}.PhoneNO,
                        {alias}.OtherPhoneNO,
                        {alias}.CallDirection,
                        {alias}.CallDate,
                        {alias}.TalkTime,
                        {alias}.LAC,
                        {alias}.CID,
                        {alias}.CallLocation,
                        {alias}.IMEI,
                        {alias}.IMSI,
                        {alias}.Flag,
                        {alias}.LNG,                   
                        {alias}.LAT, 
                        {alias}.INFORMATIONTYPE";
        }



        /// <summary>
        /// 获取两个电话之间的所有通话记录
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone_0"></param>
        /// <param name="phone_1"></param>
        /// <returns></returns>
        public List<PhoneDetailsDto> GetPhoneDetailsListByPhoneMapping(string taskId, string phone_0, string phone_1, DateTime? beginDate, DateTime? endDate)
        {
            // The key is the two phones sorted and joined by a comma, so argument order does not
            // matter.
            var phonelist = (new List<string>() { phone_0, phone_1 }.OrderBy(x => x)).ToList();
            var key = string.Join(",", phonelist.ToArray());
            // Reads the raw cached records, so duplicates are not removed here, unlike in
            // GetPhoneDetailsList.
            var dataList = this._cacheBill.GetTaskAllPhonBills(taskId);

            if (beginDate != null)
            {
                // Calls with no CallDate drop out once a bound is set.
                dataList = dataList.Where(t => t.CallDate >= beginDate).ToList();
            }

            if (endDate != null)
            {
                dataList = dataList.Where(t => t.CallDate <= endDate).ToList();
            }
            // Groups every call by the same sorted "a,b" key, so calls in both directions collect
            // under one entry.
            var dataDic = dataList.GroupBy(t => string.Join(",", new List<string>() { t.PhoneNO, t.OtherPhoneNO }.OrderBy(x => x).ToArray()))
              .ToDictionary(x => x.Key, y => y.ToList());
            // A pair with no calls in the range gives an empty list, not null.
            if (dataDic.ContainsKey(key))
            {
                return dataDic[key].OrderBy(t => t.CallDate).ToList();
            }
            else
            {
                return new List<PhoneDetailsDto>();
            }
        }

        /// <summary>
        /// 获取电话详单
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phoneList"></param>
        /// <returns></returns>
        public List<PhoneDetailsDto> GetPhoneDetailsList(string taskId, List<string> phoneList)
        {
            // A null or empty list means all phones of the task.
            phoneList = phoneList == null ? new List<string>() : phoneList;
            var dataList = this._cacheBill.GetTaskAllPhonBills(taskId);

            // With an empty list, every record of the task is kept, in cache order until the final
            // sort.
            if (phoneList.Count > 0)
            {
                dataList = dataList
                    .Where(t => phoneList.Contains(t.PhoneNO) || phoneList.Contains(t.OtherPhoneNO))
                    .OrderBy(t => t.CallDate).ToList();
            }
            //去除重复数据
            var sumGroup = dataList.GroupBy(t => (t.PhoneNO.CompareTo(t.OtherPhoneNO) == 1 ? t.PhoneNO + t.OtherPhoneNO : t.OtherPhoneNO + t.PhoneNO) + t.CallDate.ToString()).ToList();
            // Builds the same pair-plus-time key as the relation analysis. For example, a call
            // from 139 to 138 gives "139".CompareTo("138") == 1 and so "139138", and the reverse
            // call gives the same "139138". Both calls therefore group together when their
            // CallDate matches.
            Dictionary<string, string> delete_dict = new Dictionary<string, string>();
            foreach (var item in sumGroup)
            {
                // Only the first call of each duplicate group is dropped, so a pair of duplicates
                // leaves one call.
                if (item.Count() > 1)
                {
                    var id = item.FirstOrDefault().Id;
                    delete_dict.Add(id, id);
                }
            }

            // The Count check only skips the lookups when nothing is to be dropped. The result is
            // the same either way.
            dataList = dataList.Where(t =>
            delete_dict.Count > 0 ? !delete_dict.ContainsKey(t.Id) : true
            ).ToList();
            return dataList.OrderBy(t => t.CallDate).ToList();
        }
        /// <summary>
        /// 根据电话号获取电话详单数目
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        public int GetPhoneDetailsCount(string taskID, string phone)
        {
            // The count is taken after duplicate removal, so it can be lower than the raw number
            // of rows for the phone.
            var list = this.GetPhoneDetailsList(taskID, new List<string>() { phone });
            return list.Count;
        }

        /// <summary>
        /// Count and total talk time of the phone's call records, taken from the same list as
        /// GetPhoneDetailsCount.
        /// </summary>
        public PhoneDetailsBasicDto GetPhoneDetailsBasic(string taskId, string phone)
        {
            var list = this.GetPhoneDetailsList(taskId, new List<string>() { phone });
            // CallsTime sums TalkTime over the deduplicated list.
            return new PhoneDetailsBasicDto { Count = list.Count, CallsTime = list.Sum(t => t.TalkTime) };
        }

        /// <summary>
        /// Distinct numbers on the other side of the phone's call records.
        /// </summary>
        public int GetOtherNoTotalByPhone(string taskId, string phone)
        {
            var list = this.GetPhoneDetailsList(taskId, new List<string>() { phone });
            // A call where both sides are the phone gives the phone itself as the other number.
            return list.Select(t => t.PhoneNO == phone ? t.OtherPhoneNO : t.PhoneNO)
                .Where(t => !string.IsNullOrEmpty(t)).Distinct().Count();
        }

        /// <summary>
        /// Distinct accounts on the other side of the account's bills; like
        /// GetBankCardDetailsCount, duplicate rows are left out.
        /// </summary>
        public int GetOtherNumberTotalByAccountNumber(string taskId, string accountNumber)
        {
            // The CASE picks whichever end is not the account, and the IFNULL test drops empty
            // counterparts before counting distinct values. For example, for account A, the bills
            // A→B, B→A, A→C and A→'' give 2.
            string countsql = @"select count(distinct case when d.MasterAccount = @accountNumber then d.OTHERACCOUNTNUMBER else d.MasterAccount end)
                        from T_RS_BANKCARDDETAILS d
                        where d.taskid = @taskId and (d.MasterAccount = @accountNumber or d.OTHERACCOUNTNUMBER = @accountNumber) and d.IsRepeat = 0
                        and ifnull(case when d.MasterAccount = @accountNumber then d.OTHERACCOUNTNUMBER else d.MasterAccount end, '') <> ''";
            return this.DBContext.SqlDapper.GetValue<int>(countsql, new { taskId, accountNumber });
        }

        /// <summary>
        /// 获取银行流水
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public DataPaging<BankCardDetailsDto> GetBankFlowList(BillSearchDto billSearch, int page = 1, int pageSize = 50)
        {
            var dataPaging = new DataPaging<BankCardDetailsDto>();
            // A page below 1 is raised to 1. The page size is used as given.
            page = page < 1 ? 1 : page;
            dataPaging.Page = page;
            dataPaging.PageSize = pageSize;
            // GetCacheBankData also sets dataPaging.Count, so Count is filled for every page here,
            // unlike in the SQL paging methods.
            dataPaging.Data = this.GetCacheBankData(billSearch, dataPaging);
            return dataPaging;
        }

        /// <summary>
        /// 从缓存获取数据
        /// </summary>
        /// <param name="billSearch"></param>
        /// <param name="dataPaging"></param>
        /// <returns></returns>
        private List<BankCardDetailsDto> GetCacheBankData(BillSearchDto billSearch,
            DataPaging<BankCardDetailsDto> dataPaging)
        {
            // Uses the page already raised to at least 1 by GetBankFlowList. For example, page 3
            // with size 20 skips 40 bills.
            var skip = dataPaging.PageSize * (dataPaging.Page - 1);
            var count = 0;
            var datas = _cacheBill.GetTaskAllBANKBills(billSearch.TaskId);
            Dictionary<string, string> searchDic = null;
            // A null searchDic means no Id restriction.
            var result = GetFilterData(billSearch, datas, skip, dataPaging.PageSize, searchDic, out count);
            dataPaging.Count = count;
            return result;
        }

        /// <summary>
        /// 获取所有的银行账单数据
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public DataPaging<BankCardDetailsDto> GetAllBankData(string taskId, Dictionary<string, BankCardDto> accountAttributeDic, int page = 1, int pageSize = 50)
        {
            var dataPaging = new DataPaging<BankCardDetailsDto>();
            page = page < 1 ? 1 : page;
            dataPaging.Page = page;
            dataPaging.PageSize = pageSize;
            var skip = pageSize * (page - 1);

            //银行账单主表
            string strBill = $"{nameof(t_rs_bankcarddetails)}";
            string aliasBill = "bill";
            string nosql = $" select {GetBillField(aliasBill)} from {strBill} {aliasBill}  ";
            string whereSql = GetBankBillSearchWhereSql(taskId, aliasBill);
            if (page == 1)
            {
                string countsql = $"select count(1) number from {strBill} {aliasBill}{whereSql}";
                var count = this.DBContext.SqlDapper.GetValue<int>(countsql, new { taskId });
                dataPaging.Count = count;
            }

            // "order by null" tells MySQL not to sort, so page contents follow storage order.
            string sqlBill = $" {nosql}{whereSql} order by null   LIMIT {skip}, {pageSize} ";
            var data = this.DBContext.SqlDapper.GetModelList<BankCardDetailsDto>(sqlBill, new { taskId });
            // Rows pass through SetBankAccountInfo, together with accountAttributeDic, before they
            // are returned.
            _commonManager.SetBankAccountInfo(taskId, data, accountAttributeDic);
            dataPaging.Data = data;
            return dataPaging;
        }

        /// <summary>
        /// 根据过滤条件获取资金账号集合
        /// </summary>
        /// <param name="deleteIds"></param>
        /// <returns></returns>
        public List<ModifyBankDataDto> GetMasterAccountByFilter(string taskId, List<string> deleteIds)
        {
            // Only non-duplicate rows among the given Ids are returned.
            string sql = "SELECT Id ,MASTERACCOUNT from t_rs_bankcarddetails where TASKID = @taskId and ISREPEAT=0 and  ID in @deleteIds ;";
            // Dapper expands the deleteIds list into the IN clause, with one parameter per Id.
            return DBContext.SqlDapper.GetModelList<ModifyBankDataDto>(sql, new { taskId, deleteIds });
        }

        /// <summary>
        /// 获取账户搜索条件
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="billAlias"></param>
        /// <returns></returns>
        private string GetBankBillSearchWhereSql(string taskId, string billAlias)
        {
            // Builds only the task condition. Its leading space lets callers append it straight
            // after the table alias.
            StringBuilder sql = new StringBuilder();
            sql.Append($" where {billAlias}.taskId =@taskId ");
            return sql.ToString();
        }

        /// <summary>
        /// Column list for bank detail queries under the given alias. abs() makes TradeMoney,
        /// MoneyCNY and MoneyUSA come back without sign, so direction is carried only by
        /// TradeDirection.
        /// </summary>
        private string GetBillField(string alias)
        {
            return $@"{alias}.Id, 
                        {alias}.TradeDate,
                        {alias}.TradeBankName,
                        {alias}.TradeBankNo,
                        {alias}.MasterAccount,
                        {alias}.AccountNumber,
                        {alias}.BankCardNumber,
                        {alias}.OtherBankName,
                        {alias}.OtherBankNo,
                        {alias}.OtherAccountNumber,
                        {alias}.InIdentifying,
                        {alias}.CashIdentifying,
                        {alias}.Currency,
                        abs({alias}.TradeMoney) as TradeMoney,
                        abs({alias}.MoneyCNY) as MoneyCNY,
                        abs({alias}.MoneyUSA) as MoneyUSA,
                        {alias}.Balance, 
                        {alias}.OtherBalance,
                        {alias}.AgencyCardNo,
                        {alias}.TradeNo,
                        {alias}.BusName,
                        {alias}.ReverseIdentifying,
                        {alias}.CrossIdentifying,
                        {alias}.TradeAddress,
                        {alias}.TradeDescribe,
                        {alias}.TradeIp,
                        {alias}.ATMNo,
                        {alias}.ATMBank,
                        {alias}.TradeMac,
                        {alias}.TradeWay,
                        {alias}.EqualHash,
                        {alias}.TradeDirection,
                        {alias}.ImportNo,
                        {alias}.Remark";
        }

        /// <summary>
        /// 根据银行账号获取详单
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="bankCardNO"></param>
        /// <returns></returns>
        public List<BankCardDetailsDto> GetBankCardDetailsList(string taskID, string bankCardNO)
        {
            var dataList = this._cacheBill.GetTaskAllBANKBills(taskID);
            // A null or empty card number returns every bill of the task.
            if (!string.IsNullOrEmpty(bankCardNO))
            {
                // BankCardNumber is matched too, so a card alias finds the same bills.
                dataList = dataList.Where(t => t.MasterAccount == bankCardNO || t.OtherAccountNumber == bankCardNO || t.BankCardNumber == bankCardNO).ToList();
            }

            //关联人名称列表
            string querySql = " SELECT pkey from t_rs_person t where t.TASKID =@TaskId ";
            // Every returned bill gets both person flags set, by exact match of its names against
            // the task's person keys.
            var personeNameList = this.DBContext.SqlDapper.GetModelList<string>(querySql, new { TaskId = taskID });
            dataList.ForEach(p =>
            {
                if (personeNameList.Contains(p.AccountName))
                {
                    p.IsSourceInPerson = true;
                }
                else
                {
                    p.IsSourceInPerson = false;
                }

                if (personeNameList.Contains(p.OtherAccountName))
                {
                    p.IsOtherInPerson = true;
                }
                else
                {
                    p.IsOtherInPerson = false;
                }
            });
            return dataList.OrderBy(t => t.TradeDate).ToList();
        }

        /// <summary>
        /// 两个银行账号之间的详单
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="bankCardListOne"></param>
        /// <param name="bankCardListTwo"></param>
        /// <returns></returns>
        public List<BankCardDetailsDto> GetBankCardDetailsListByPersonBankCardRelation(string taskID,
            List<string> bankCardListOne,
            List<string> bankCardListTwo,
            DateTime? beginDate, DateTime? endDate,
            decimal? startMoney, decimal? endMoney)
        {
            // Returns null, not an empty list, when either side is empty. A null list throws on
            // Count.
            if (bankCardListOne.Count == 0 || bankCardListTwo.Count == 0) { return null; }
            var dataList = this._cacheBill.GetTaskAllBANKBills(taskID);

            // A bill passes when one end is in the first list and the other end is in the second,
            // in either column.
            dataList = dataList
                .Where(t => (bankCardListOne.Contains(t.MasterAccount) && bankCardListTwo.Contains(t.OtherAccountNumber))
                || (bankCardListOne.Contains(t.OtherAccountNumber) && bankCardListTwo.Contains(t.MasterAccount)))
                .ToList();

            // DateTime.MinValue and 0 are treated as "no bound".
            if (beginDate != null && beginDate != DateTime.MinValue)
            {
                dataList = dataList.Where(t =>
                t.TradeDate >= beginDate).ToList();
            }

            if (endDate != null && endDate != DateTime.MinValue)
            {
                dataList = dataList.Where(t =>
                t.TradeDate <= endDate).ToList();
            }

            if (startMoney != null && startMoney != new decimal(0))
            {
                // The bounds are converted to double to compare with TradeMoney. Both are
                // inclusive.
                dataList = dataList.Where(t =>
                t.TradeMoney >= decimal.ToDouble(startMoney.Value)).ToList();
            }

            if (endMoney != null && endMoney != new decimal(0))
            {
                dataList = dataList.Where(t =>
                t.TradeMoney <= decimal.ToDouble(endMoney.Value)).ToList();
            }
            return dataList.OrderBy(t => t.TradeDate).ToList();
        }
        /// <summary>
        /// 获取银行账号详单的数目
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="bankCardNO"></param>
        /// <returns></returns>
        public int GetBankCardDetailsCount(string taskID, string bankCardNO)
        {
            // Only non-duplicate rows are counted, and a match on either side is enough.
            string countsql = @"select count(1) from T_RS_BANKCARDDETAILS d                                                      
                        where d.taskid=@taskID and (d.MasterAccount in(@bankCardNO) or d.OTHERACCOUNTNUMBER in(@bankCardNO)) and d.IsRepeat = 0 ";
            // A single string is bound, so the IN list holds one value and works as an equality
            // test.
            var count = this.DBContext.SqlDapper.GetValue<int>(countsql, new { taskID, bankCardNO });
            return count;
        }

        /// <summary>
        /// 根据账号删除银行详单
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="accountNumber"></param>
        public void DeleteBankBillByNumber(string taskId, string accountNumber)
        {
            // Ids are read before the delete so the same rows can be evicted from the bill cache.
            List<string> ids = this.DBContext.SqlDapper.GetModelList<t_rs_bankcarddetails>(@"select Id from t_rs_bankcarddetails 
                                                        where taskid=@taskId
                                                        and (MasterAccount=@accountNumber 
                                                        or OTHERACCOUNTNUMBER=@accountNumber)  ", new { taskId, accountNumber })
                                                        .Select(t => t.Id).ToList();
            // The cache is cleared before the database delete. If the delete fails, the rows stay
            // in the database but not in the cache.
            _cacheBill.DeleteBankBills(taskId, ids);
            string deletesql = @"delete from t_rs_bankcarddetails where taskid=@taskId
                                                        and (MasterAccount=@accountNumber 
                                                       or OTHERACCOUNTNUMBER=@accountNumber)";
            this.DBContext.SqlDapper.ExecuteCommand(deletesql, new { taskId, accountNumber });
        }

        /// <summary>
        /// 删除多个账号的银行详单
        /// </summary>
        public void DeleteBankBillByNumber(string taskId, List<string> accountNumbers)
        {
            // Each account runs its own read, eviction and delete. An exception stops the accounts
            // after it.
            accountNumbers.ForEach(t => DeleteBankBillByNumber(taskId, t));
        }

        /// <summary>
        /// 删除多个电话的通话详单
        /// </summary>
        public void DeletePhoneCallList(string taskId, List<string> phones)
        {
            // Each phone runs its own read, eviction and delete, in list order.
            phones.ForEach(t => DeletePhoneCallList(taskId, t));
        }

        /// <summary>
        /// 根据电话号删除通话记录
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        public void DeletePhoneCallList(string taskId, string phone)
        {
            // Same order as the bank delete: read Ids, evict from cache, then delete.
            List<string> ids = this.DBContext.SqlDapper.GetModelList<t_rs_phonedetails>(@"select Id from t_rs_phonedetails 
                                                        where taskid=@taskId
                                                        and (PHONENO=@phone 
                                                        or OTHERPHONENO=@phone)", new { taskId, phone })
                                                        .Select(t => t.Id).ToList();

            _cacheBill.DeletePhonBills(taskId, ids);
            string deletesql = @"delete from t_rs_phonedetails where taskid=@taskId
                                                        and (PHONENO=@phone 
                                                        or OTHERPHONENO=@phone)";
            this.DBContext.SqlDapper.ExecuteCommand(deletesql, new { taskId, phone });
        }

        /// <summary>
        /// Pages through the card attribution table across all tasks. Count is filled on page 1
        /// only, and pages are sliced with MySQL LIMIT offset, count.
        /// </summary>
        public DataPaging<BankCardAttibutionDto> GetAllBankCardAttibutionData(int page = 1, int pageSize = 50)
        {
            var dataPaging = new DataPaging<BankCardAttibutionDto>();
            page = page < 1 ? 1 : page;
            dataPaging.Page = page;
            dataPaging.PageSize = pageSize;
            var skip = pageSize * (page - 1);

            string strBill = "t_rs_bankcardattribution";
            string aliasBill = "bill";
            // There is no task filter or ordering, so paging follows storage order over the whole
            // table.
            string nosql = $@" select  Attribution,BankName,BankCardType,Province,Region from {strBill} {aliasBill}  ";
            if (page == 1)
            {
                string countsql = $"select count(1) number from {strBill} {aliasBill}";
                // The count query has no parameters, because it covers the whole table.
                var count = this.DBContext.SqlDapper.GetValue<int>(countsql);
                dataPaging.Count = count;
            }

            string sqlBill = $" {nosql}     LIMIT {skip}, {pageSize} ";
            var data = this.DBContext.SqlDapper.GetModelList<BankCardAttibutionDto>(sqlBill);
            dataPaging.Data = data;
            return dataPaging;
        }

        /// <summary>
        /// 银行账户资金快进快出分析
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cardNos"></param>
        /// <returns></returns>
        public Dictionary<int, List<BankCardDto>> GetBankBillFastInOutAnalysis(string taskId, List<string> cardNos,
            decimal? inOutblance, int? inOutTimeSpan,
            decimal? lowFilterMoney
        )
        {
            // Keys 0 and 1 are both added at the end, so the result holds both, even when a list
            // is empty.
            Dictionary<int, List<BankCardDto>> returnSum = new Dictionary<int, List<BankCardDto>>();
            List<BankCardDto> CardListIn = new List<BankCardDto>();
            //资金流出账户，流出（转入其他账户方向或）
            var allDatas = this._cacheBill.GetTaskAllBANKBills(taskId);
            // cardNos and lowFilterMoney must be non-null; .Value throws otherwise. The lower
            // bound is inclusive.
            var result = allDatas?.Where(t =>
            (cardNos.Contains(t.MasterAccount) || cardNos.Contains(t.OtherAccountNumber)) &&
           t.TradeMoney >= decimal.ToDouble(lowFilterMoney.Value));
            // This side is direction 0 with a listed card as master, or direction 1 with a listed
            // card as counterpart.
            var allDataLog = result.Where(t =>
            (cardNos.Contains(t.MasterAccount) && t.TradeDirection == 0)
            || (cardNos.Contains(t.OtherAccountNumber) && t.TradeDirection == 1)).ToList();
            List<BankCardDto> CarList = new List<BankCardDto>();
            // Stops a counterpart from being added to CarList twice when several records lead to
            // it.
            Dictionary<string, string> dicCardList = new Dictionary<string, string>();
            //资金流入账户，流入（来自其他账户方向或）
            var allDataLog2 = result.Where(t => (cardNos.Contains(t.MasterAccount) && t.TradeDirection == 1) ||
            (cardNos.Contains(t.OtherAccountNumber) && t.TradeDirection == 0)).ToList();

            // Plays the same role for CardListIn.
            Dictionary<string, string> dicCardIn = new Dictionary<string, string>();

            foreach (var item in allDataLog)
            {
                // A match happens at or after the first record, within inOutTimeSpan hours, and
                // with the amount difference at most inOutblance. For example, 10000 at 10:00 and
                // 9800 at 15:00 match with span 24 and balance 500.
                var allDataList = allDataLog2.Where(t =>
                Math.Abs(t.TradeMoney) >= decimal.ToDouble(lowFilterMoney.Value)
                && t.TradeDate >= item.TradeDate
                && (t.TradeDate - item.TradeDate).Value.TotalHours <= inOutTimeSpan.Value
                && Math.Abs(item.TradeMoney - t.TradeMoney) <= decimal.ToDouble(inOutblance.Value)).ToList();
                if (allDataList != null && allDataList.Count > 0)
                {
                    BankCardDto bankDto = new BankCardDto();
                    string targetNo = "";
                    string thisNo = "";
                    // The counterpart is the end opposite the listed card: the other account for
                    // direction 0 and the master for direction 1.
                    if (item.TradeDirection == 0)
                    {
                        targetNo = item.OtherAccountNumber;
                        thisNo = item.MasterAccount;
                    }
                    else if (item.TradeDirection == 1)
                    {
                        targetNo = item.MasterAccount;
                        thisNo = item.OtherAccountNumber;
                    }
                    // The counterpart is added once, and never if it is itself a listed card or
                    // empty.
                    if (!string.IsNullOrEmpty(targetNo) && !cardNos.Contains(targetNo)
                        && !dicCardList.ContainsKey(targetNo))
                    {
                        bankDto = this.ConvertToBankCardDto(taskId, targetNo);
                        if (bankDto != null)
                        {
                            bankDto.ThisNo = thisNo;
                            dicCardList.Add(bankDto.AccountNumber, bankDto.AccountNumber);
                            CarList.Add(bankDto);
                        }

                    }
                }

                // Every matched record contributes its own counterpart to the second list,
                // deduplicated by dicCardIn.
                foreach (var it in allDataList)
                {
                    BankCardDto bankDto = new BankCardDto();
                    string targetNo = "";
                    string thisNo = "";
                    // For matched records the test is reversed. Direction 1 means the listed card
                    // is the master, so the other account is the counterpart.
                    if (it.TradeDirection == 1)
                    {
                        targetNo = it.OtherAccountNumber;
                        thisNo = it.MasterAccount;
                    }
                    else if (it.TradeDirection == 0)
                    {
                        targetNo = it.MasterAccount;
                        thisNo = it.OtherAccountNumber;
                    }

                    if (!string.IsNullOrEmpty(targetNo) && !cardNos.Contains(targetNo) && !dicCardIn.ContainsKey(targetNo))
                    {
                        bankDto = this.ConvertToBankCardDto(taskId, targetNo);
                        if (bankDto != null)
                        {
                            bankDto.ThisNo = thisNo;
                            dicCardIn.Add(bankDto.AccountNumber, bankDto.AccountNumber);
                            CardListIn.Add(bankDto);
                        }

                    }
                }
            }
            CarList = CarList.Distinct().ToList();
            // Key 0 holds counterparts from the first side and key 1 counterparts from the matched
            // side.
            returnSum.Add(0, CarList);
            returnSum.Add(1, CardListIn.Distinct().ToList());
            return returnSum;
        }

        /// <summary>
        /// Loads one card row of the task by account number. It joins the person linked through
        /// t_rs_person_element, the newest user-info row for the account, and any tag title applied
        /// to the number.
        /// </summary>
        private BankCardDto ConvertToBankCardDto(string taskId, string code)
        {
            // bu keeps the most recently modified user-info row per account, by taking the first
            // id of a MODIFYTIME-descending GROUP_CONCAT.
            string sql = @"SELECT b.*,
                p.pkey AS BankCardUser,
                p.Id AS PersonID,
                bu.ACCOUNTNAME,
                bu.BANKNAME,
                -- IFNULL(bu.BANKCARDTYPE,4)  AS BankCardTagType,
                tag.TITLE AS BankCardTagType
 
                FROM t_rs_bankcard b
                LEFT JOIN t_rs_person_element el ON b.taskid=el.taskid AND b.ACCOUNTNUMBER=el.ELEMENTVALUE
                LEFT JOIN t_rs_person p ON p.taskid=el.taskid AND el.personid=p.id
                LEFT JOIN ( SELECT * FROM t_rs_bankcarduserinfo WHERE id IN (
	                SELECT SUBSTRING_INDEX(GROUP_CONCAT(id ORDER BY MODIFYTIME DESC), ',', 1) FROM t_rs_bankcarduserinfo a
		                GROUP BY ACCOUNT) ) bu ON bu.ACCOUNT=b.ACCOUNTNUMBER
                LEFT JOIN (SELECT a.TAGVALUE,B.TITLE FROM  t_rs_tag_aply a
	                LEFT JOIN t_rs_tag_tile b ON a.TITLEID=b.ID AND a.TASKID=@taskId WHERE IFNULL(b.`TITLE`,'') <>''
                    ) tag ON b.`ACCOUNTNUMBER` = tag.TAGVALUE
                WHERE b.accountnumber=@code
                AND b.taskid=@taskId";
            // Returns null when the task has no card row for the code. Callers skip null.
            var model = this.DBContext.SqlDapper.GetModel<BankCardDto>(sql, new { taskId, code });
            return model;
        }

        private BankCardDto ConvertToBankCardDto2(t_rs_bankcarddetails model)
        {
            return new BankCardDto()
            {
                AccountNumber = model.Otheraccountnumber,
                Icon = "gbankcard",
                TaskId = model.Taskid
            };
        }
    

        #region 分析界面统计

        /// <summary>
        /// 任务下已建档的银行卡(账号在cards中)
        /// </summary>
        public List<BankCardSimpleDto> GetBankCardArchives(string taskId, List<string> cards)
        {
            // Dapper expands Cards into the IN list. A null list is passed as an empty one.
            string sql = "select ID as Id, ACCOUNTNUMBER as AccountNumber from t_rs_bankcard where TASKID=@TaskId and ACCOUNTNUMBER in @Cards";
            return this.DBContext.SqlDapper.GetModelList<BankCardSimpleDto>(sql, new { TaskId = taskId, Cards = cards ?? new List<string>() });
        }

        /// <summary>
        /// 任务下与名称同名的人员档案
        /// </summary>
        public List<PersonSimpleDto> GetPersonArchives(string taskId, List<string> personNames)
        {
            // Matches exact person keys. A null list is passed as an empty one.
            string sql = "select ID as Id, PKEY as Name from t_rs_person where TASKID=@TaskId and PKEY in @Names";
            return this.DBContext.SqlDapper.GetModelList<PersonSimpleDto>(sql, new { TaskId = taskId, Names = personNames ?? new List<string>() });
        }

        /// <summary>
        /// 按条件取银行详单：本方账号(任一端)，有对方账号时只取两组账号之间的详单；时间、金额为空或0时不限
        /// </summary>
        public List<BankCardDetailsDto> GetBankCardDetailsByFilter(BankCardDetailsSearchDto search)
        {
            // Null lists become empty. With no accounts, nothing matches in either branch below,
            // so the result is empty.
            var accounts = search.AccountList ?? new List<string>();
            var others = search.OtherNumberList ?? new List<string>();
            // A missing cache entry becomes an empty list, so the filters below still run.
            IEnumerable<BankCardDetailsDto> dataList = this._cacheBill.GetTaskAllBANKBills(search.TaskId) ?? new List<BankCardDetailsDto>();
            if (others.Count == 0)
            {
                // Without counterparts, a bill is kept when any of its three numbers is a chosen
                // account, so card-number aliases match too.
                dataList = dataList.Where(t => accounts.Contains(t.MasterAccount) || accounts.Contains(t.OtherAccountNumber) || accounts.Contains(t.BankCardNumber));
            }
            else
            {
                // With counterparts, only bills between the two sets pass, in either column.
                // BankCardNumber is not checked here.
                dataList = dataList.Where(t => (accounts.Contains(t.MasterAccount) && others.Contains(t.OtherAccountNumber))
                    || (accounts.Contains(t.OtherAccountNumber) && others.Contains(t.MasterAccount)));
            }
            // Null and DateTime.MinValue both mean no bound, as in
            // GetBankCardDetailsListByPersonBankCardRelation.
            if (search.BeginDate != null && search.BeginDate != DateTime.MinValue)
            {
                dataList = dataList.Where(t => t.TradeDate >= search.BeginDate);
            }
            if (search.EndDate != null && search.EndDate != DateTime.MinValue)
            {
                dataList = dataList.Where(t => t.TradeDate <= search.EndDate);
            }
            // Only null and 0 turn a money bound off, so a negative bound still applies.
            if (search.StartMoney != null && search.StartMoney != 0)
            {
                dataList = dataList.Where(t => t.TradeMoney >= decimal.ToDouble(search.StartMoney.Value));
            }
            if (search.EndMoney != null && search.EndMoney != 0)
            {
                dataList = dataList.Where(t => t.TradeMoney <= decimal.ToDouble(search.EndMoney.Value));
            }
            // The list is built before flagging, so the flags are set on the objects that are
            // returned.
            var list = dataList.OrderBy(t => t.TradeDate).ToList();
            // Without ShowPersonSource this method leaves both flags as they are.
            if (search.ShowPersonSource)
            {
                //关联人名称列表
                var personeNameList = this.DBContext.SqlDapper.GetModelList<string>(" SELECT pkey from t_rs_person t where t.TASKID =@TaskId ", new { TaskId = search.TaskId });
                list.ForEach(p =>
                {
                    p.IsSourceInPerson = personeNameList.Contains(p.AccountName);
                    p.IsOtherInPerson = personeNameList.Contains(p.OtherAccountName);
                });
            }
            return list;
        }

        /// <summary>
        /// 存取现明细：按条件取到的详单中现金标志为现金(现金、存现、取现等含“现”字)的交易
        /// </summary>
        public List<BankCardDetailsDto> GetCashInOutBankFlowList(BankCardDetailsSearchDto search)
        {
            // Filters the same result further by a substring test. Any cash flag containing 现
            // qualifies, and an empty flag does not.
            return GetBankCardDetailsByFilter(search).Where(t => !string.IsNullOrEmpty(t.CashIdentifying) && t.CashIdentifying.Contains("现")).ToList();
        }

        /// <summary>
        /// 电话的通话对象统计(每个电话的对端号码：次数、时长、首末通话时间)
        /// </summary>
        public List<PhoneStaticDto> GetPhoneStatistics(PhoneRelationSearchDto searchDto)
        {
            var result = new List<PhoneStaticDto>();
            // A null PhoneList gives an empty result. Phones are handled one at a time, and their
            // rows are joined in list order.
            foreach (var phone in searchDto.PhoneList ?? new List<string>())
            {
                // Missing dates are passed as DateTime.MinValue and missing counts as 0.
                var list = _targetManager.GetPhoneListByPhoneRelationWithFilter(searchDto.TaskId, phone,
                    searchDto.StartDateTime ?? DateTime.MinValue, searchDto.EndDateTime ?? DateTime.MinValue,
                    searchDto.CountStart ?? 0, searchDto.CountEnd ?? 0, searchDto.StartTime, searchDto.EndTime);
                result.AddRange(AutoMapperHelper.MapToList<PhoneStaticDto>(list));
            }
            return result;
        }

        /// <summary>
        /// 银行卡的交易对手统计(每张卡与每个对手一行)
        /// </summary>
        public List<BankCardStaticDto> GetBankCardStatistics(BankRelationSearchDto searchDto)
        {
            // MoneyTotalStart and MoneyTotalEnd take precedence over MoneyStart and MoneyEnd when
            // set. Direction is passed on, so only bills of that direction fill Children.
            return GetCounterpartStatistics(searchDto.TaskId, searchDto.BankCodeList, searchDto.StartDateTime, searchDto.EndDateTime, searchDto.MoneyTotalStart ?? searchDto.MoneyStart, searchDto.MoneyTotalEnd ?? searchDto.MoneyEnd, searchDto.Direction);
        }

        /// <summary>
        /// 账号的交易对手统计(每个账号与每个对手一行)
        /// </summary>
        public List<BankCardStaticDto> GetOtherStaticsByAccount(OtherStaticsByAccountSearchDto searchDto)
        {
            // No direction is passed, so the default -1 keeps both directions.
            return GetCounterpartStatistics(searchDto.TaskId, searchDto.AccountList, searchDto.FirstCallDate, searchDto.LastCallDate, searchDto.MoneyStart, searchDto.MoneyEnd);
        }

        /// <summary>
        /// 账号的资金来源与去向：每个交易对手一行，与所选各账号的交易合计
        /// </summary>
        public List<BankCardStaticDto> GetAccountNumberInAndOutStatics(OtherStaticsByAccountSearchDto searchDto)
        {
            var rows = GetCounterpartStatistics(searchDto.TaskId, searchDto.AccountList, searchDto.FirstCallDate, searchDto.LastCallDate, searchDto.MoneyStart, searchDto.MoneyEnd);
            var result = new List<BankCardStaticDto>();
            // Rows are grouped by counterpart, so a counterpart shared by several chosen accounts
            // becomes one row.
            foreach (var group in rows.GroupBy(t => t.AccountNumber))
            {
                // The first row of each group is reused and overwritten with the totals.
                // Single-row groups are returned as mapped.
                var first = group.First();
                if (group.Count() > 1)
                {
                    // ThisNo becomes the distinct chosen accounts joined by commas, for example
                    // "A,B".
                    first.ThisNo = string.Join(",", group.Select(t => t.ThisNo).Distinct());
                    first.TradeNumber = group.Sum(t => t.TradeNumber);
                    first.TrandInCount = group.Sum(t => t.TrandInCount ?? 0);
                    first.TrandOutCount = group.Sum(t => t.TrandOutCount ?? 0);
                    first.TrandInMoney = group.Sum(t => t.TrandInMoney ?? 0);
                    first.TrandOutMoney = group.Sum(t => t.TrandOutMoney ?? 0);
                    // The balance here is the absolute difference. For example, in 100 + 50 = 150
                    // and out 30 + 200 = 230 give 80.
                    first.TrandBalance = Math.Abs(first.TrandInMoney.Value - first.TrandOutMoney.Value);
                    first.FirstTradeDate = group.Min(t => t.FirstTradeDate);
                    first.LastTradeDate = group.Max(t => t.LastTradeDate);
                    // Children from all chosen accounts are merged and sorted by trade date.
                    first.Children = group.SelectMany(t => t.Children).OrderBy(t => t.TradeDate).ToList();
                    first.MaxTrandMoney = group.Max(t => t.MaxTrandMoney);
                }
                result.Add(first);
            }
            // Rows with the most trades come first.
            return result.OrderByDescending(t => t.TradeNumber).ToList();
        }

        /// <summary>
        /// 账号与交易对手之间的交易统计；时间为空、金额为空或0时不限，方向-1时不限(0进1出，以账号计)。
        /// 每行的Children为该账号(ThisNo)与该对手之间、合乎同样条件的非重复交易
        /// </summary>
        private List<BankCardStaticDto> GetCounterpartStatistics(string taskId, List<string> accounts, DateTime? beginDate, DateTime? endDate, decimal? startMoney, decimal? endMoney, int direction = -1)
        {
            // Null values are replaced by the markers the filter below treats as no bound:
            // DateTime.MinValue for dates and 0 for money.
            var list = _targetManager.GetBankCardListByBankCardRelationsWithFilter(taskId, accounts ?? new List<string>(),
                beginDate ?? DateTime.MinValue, endDate ?? DateTime.MinValue, startMoney ?? 0, endMoney ?? 0, direction);
            var rows = AutoMapperHelper.MapToList<BankCardStaticDto>(list);
            // Keeps non-duplicate bills in the range. A date bound that is null or
            // DateTime.MinValue is off, and a money bound that is null, 0 or negative is off. Both
            // bounds are inclusive.
            var bills = (_cacheBill.GetTaskAllBANKBills(taskId) ?? new List<BankCardDetailsDto>()).Where(t => t.IsRepeat == 0
                && (beginDate == null || beginDate == DateTime.MinValue || t.TradeDate >= beginDate)
                && (endDate == null || endDate == DateTime.MinValue || t.TradeDate <= endDate)
                && ((startMoney ?? 0) <= 0 || (decimal)t.TradeMoney >= startMoney)
                && ((endMoney ?? 0) <= 0 || (decimal)t.TradeMoney <= endMoney)).ToList();
            // 已导入流水文件的账号(导入记录的目标号码)，与 GetIsImportFileRecord 同样按包含判断
            var imported = DBContext.SqlDapper.GetModelList<string>("select TARGETNUMBER from t_rs_importfilerecord where TASKID=@TaskId and FILETYPE=@FileType",
                new { TaskId = taskId, FileType = (int)Dto.Enum.FileTypes.银行流水 });
            foreach (var row in rows)
            {
                // Directions are judged from ThisNo. With direction 0, the kept bills are ThisNo
                // as master with direction 0, or the counterpart as master with direction 1. A
                // bill with both ends equal is judged by the first branch only.
                row.Children = bills.Where(t =>
                    (t.MasterAccount == row.ThisNo && t.OtherAccountNumber == row.AccountNumber && (direction < 0 || t.TradeDirection == direction))
                    || (t.OtherAccountNumber == row.ThisNo && t.MasterAccount == row.AccountNumber && t.MasterAccount != t.OtherAccountNumber && (direction < 0 || t.TradeDirection == 1 - direction)))
                    .OrderBy(t => t.TradeDate).ToList();
                // 0 when no bill matched, since Max over an empty sequence throws.
                row.MaxTrandMoney = row.Children.Count > 0 ? (decimal)row.Children.Max(t => t.TradeMoney) : 0;
                // Containment is a substring test. For example, an import record for 6222001234
                // also marks a counterpart numbered 1234 as "是".
                row.IsHaveImportFileRecord = !string.IsNullOrEmpty(row.AccountNumber) && imported.Any(t => t != null && t.Contains(row.AccountNumber)) ? "是" : "否";
            }
            return rows;
        }

        /// <summary>
        /// 基站分析：电话本机话单按基站(LAC-CID)分组的通话次数、占比、首末通话时间及详单
        /// </summary>
        public List<PhoneJzmAnalysisDto> GetJzAnalysis(JzAnalysisSearchDto search)
        {
            // Only records where the phone is PhoneNO count, and they must have a date and both
            // LAC and CID. Records where the phone is the other party are left out.
            IEnumerable<PhoneDetailsDto> bills = (this._cacheBill.GetTaskAllPhonBills(search.TaskId) ?? new List<PhoneDetailsDto>())
                .Where(t => t.PhoneNO == search.Phone && t.CallDate != null && !string.IsNullOrEmpty(t.LAC) && !string.IsNullOrEmpty(t.CID));
            if (search.StartDateTime != null && search.StartDateTime != DateTime.MinValue)
            {
                bills = bills.Where(t => t.CallDate >= search.StartDateTime);
            }
            if (search.EndDateTime != null && search.EndDateTime != DateTime.MinValue)
            {
                bills = bills.Where(t => t.CallDate <= search.EndDateTime);
            }
            var list = bills.ToList();
            // total is a double, so the percentages below divide in floating point.
            double total = list.Count;
            double totalTime = list.Sum(t => (double)t.TalkTime);
            // Each base station is identified by the text LAC-CID, the same key used to look up
            // names and to group calls.
            var codes = list.Select(t => t.LAC + "-" + t.CID).Distinct().ToList();
            // 基站库中 JZM 为 LAC-CID，DM 为基站名称
            var names = codes.Count == 0 ? new Dictionary<string, string>() : this.DBContext.SqlDapper.GetModelList<t_rs_jzm>("select * from t_rs_jzm where JZM in @Codes", new { Codes = codes })
                .Where(t => !string.IsNullOrEmpty(t.Dm)).GroupBy(t => t.Jzm).ToDictionary(g => g.Key, g => g.First().Dm);
            return list.GroupBy(t => t.LAC + "-" + t.CID).Select(g =>
            {
                string name;
                // Without a stored name, the first non-empty Position of the group is used, and
                // failing that, the LAC-CID key itself.
                if (!names.TryGetValue(g.Key, out name))
                {
                    name = g.Select(t => t.Position).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? g.Key;
                }
                // For example, 3 of 8 calls give CallNumberPer = Math.Round(300 / 8.0, 2) = 37.5.
                // CallTimePer is 0 when no call has talk time.
                return new PhoneJzmAnalysisDto
                {
                    Jzm = g.Key,
                    JzmName = name,
                    CallNumber = g.Count(),
                    CallNumberPer = Math.Round(g.Count() * 100 / total, 2),
                    CallTimePer = totalTime == 0 ? 0 : Math.Round(g.Sum(t => (double)t.TalkTime) * 100 / totalTime, 2),
                    FirstCallDate = g.Min(t => t.CallDate),
                    LastCallDate = g.Max(t => t.CallDate),
                    Children = g.OrderBy(t => t.CallDate).ToList()
                };
            }).OrderByDescending(t => t.CallNumber).ToList();
        }

        /// <summary>
        /// 人员资金统计：各人员名下银行账户的交易合计，及每个账户的统计
        /// </summary>
        public List<PersonStaticDto> GetPersonStatic(string taskId, List<string> personNames)
        {
            // Persons are matched by exact key. A null name list is passed as an empty one.
            var persons = this.DBContext.SqlDapper.GetModelList<PersonStaticDto>("select ID as Id, PKEY as Name, IDCARD as CardNo from t_rs_person where TASKID=@TaskId and PKEY in @Names",
                new { TaskId = taskId, Names = personNames ?? new List<string>() });
            // Returns early so that the element query never runs with an empty Ids list.
            if (persons.Count == 0)
            {
                return persons;
            }
            var elements = this.DBContext.SqlDapper.GetModelList<t_rs_person_element>("select * from t_rs_person_element where TASKID=@TaskId and PERSONID in @Ids",
                new { TaskId = taskId, Ids = persons.Select(t => t.Id).ToList() });
            // One filtered bill list is shared by every card of every person.
            var bills = (this._cacheBill.GetTaskAllBANKBills(taskId) ?? new List<BankCardDetailsDto>()).Where(t => t.IsRepeat == 0).ToList();
            foreach (var person in persons)
            {
                var own = elements.Where(t => t.Personid == person.Id && !string.IsNullOrEmpty(t.Elementvalue)).ToList();
                // Cards are the ACCOUNT elements of the person, compared by the enum name as text,
                // with repeats removed.
                var cards = own.Where(t => t.Elementtype == Dto.Enum.ElementTypeEnum.ACCOUNT.ToString()).Select(t => t.Elementvalue).Distinct().ToList();
                // Only the number of distinct PHONE elements is kept.
                person.PhoneNumber = own.Where(t => t.Elementtype == Dto.Enum.ElementTypeEnum.PHONE.ToString()).Select(t => t.Elementvalue).Distinct().Count();
                person.CardNumber = cards.Count;
                // A bill between two cards of the same person appears in both cards' statistics,
                // as out for one and in for the other.
                person.Children = cards.Select(card => GetCardStatic(taskId, card, bills)).ToList();
                person.TradeAllCount = person.Children.Sum(t => t.TradeNumber);
                person.TradeInCount = person.Children.Sum(t => t.TrandInCount ?? 0);
                person.TradeOutCount = person.Children.Sum(t => t.TrandOutCount ?? 0);
                person.TradeInMoney = person.Children.Sum(t => t.TrandInMoney ?? 0);
                person.TradeOutMoney = person.Children.Sum(t => t.TrandOutMoney ?? 0);
                // The sum adds both directions, and the next value nets them. For example, in 5000
                // and out 3200 give 8200 and 1800.
                person.TradeMoneySum = person.TradeInMoney + person.TradeOutMoney;
                person.TradeInOutMoney = person.TradeInMoney - person.TradeOutMoney;
                person.CurrencyMoney = person.Children.Sum(t => t.TrandMoneyUSA ?? 0);
                person.CurrencyCount = person.Children.Sum(t => t.TradeNumberUSA);
            }
            return persons;
        }

        /// <summary>
        /// 一个账户的交易统计(以本账户为准的进出)；外币为币种不是人民币的交易，金额取折美元金额
        /// </summary>
        private static BankCardStaticDto GetCardStatic(string taskId, string card, List<BankCardDetailsDto> bills)
        {
            // A bill with both ends equal to the card is taken once, through the master test.
            var own = bills.Where(t => t.MasterAccount == card || (t.OtherAccountNumber == card && t.MasterAccount != card)).ToList();
            var ins = own.Where(t => IsIncome(t, card)).ToList();
            var outs = own.Where(t => !IsIncome(t, card)).ToList();
            // Currency is trimmed and upper-cased before the check, so "rmb " counts as local. An
            // empty currency is not treated as foreign.
            var foreign = own.Where(t => !string.IsNullOrEmpty(t.Currency) && !new[] { "CNY", "RMB", "人民币" }.Contains(t.Currency.Trim().ToUpper())).ToList();
            // With no bills, the counts and sums are 0 and both trade dates are null, since Min
            // and Max over nullable dates return null on empty input.
            var dto = new BankCardStaticDto
            {
                TaskId = taskId,
                ThisNo = card,
                AccountNumber = card,
                TradeNumber = own.Count,
                TrandInCount = ins.Count,
                TrandInMoney = (decimal)ins.Sum(t => t.TradeMoney),
                TrandOutCount = outs.Count,
                TrandOutMoney = (decimal)outs.Sum(t => t.TradeMoney),
                TrandMoneyUSA = (decimal)foreign.Sum(t => t.MoneyUSA),
                TradeNumberUSA = foreign.Count,
                FirstTradeDate = own.Min(t => t.TradeDate),
                LastTradeDate = own.Max(t => t.TradeDate)
            };
            // TrandMoney is the total flow in both directions. TrandBalance is in minus out.
            dto.TrandMoney = dto.TrandInMoney + dto.TrandOutMoney;
            dto.TrandBalance = dto.TrandInMoney - dto.TrandOutMoney;
            // 存取现：现金标志含“现”的进账与出账(同 GetCashInOutBankFlowList)；当前余额：最后一笔交易后本账户的余额
            dto.TotalCashInlMoney = (decimal)ins.Where(t => !string.IsNullOrEmpty(t.CashIdentifying) && t.CashIdentifying.Contains("现")).Sum(t => t.TradeMoney);
            // Cash out uses the same substring test as the cash in above.
            dto.TotalCashOutlMoney = (decimal)outs.Where(t => !string.IsNullOrEmpty(t.CashIdentifying) && t.CashIdentifying.Contains("现")).Sum(t => t.TradeMoney);
            // Bills without a date are skipped, so the latest dated bill gives the balance.
            var last = own.Where(t => t.TradeDate != null).OrderBy(t => t.TradeDate).LastOrDefault();
            // Uses Balance when the card is the master and OtherBalance when it is the
            // counterpart. The balance is null when the card has no dated bill.
            dto.Balance = last == null ? (decimal?)null : (decimal)(last.MasterAccount == card ? last.Balance : last.OtherBalance);
            return dto;
        }

        /// <summary>
        /// 对账号 card 而言是否为进账：本方为 card 且方向0(进)，或对方为 card 且方向1(出)
        /// </summary>
        private static bool IsIncome(BankCardDetailsDto bill, string card)
        {
            // For example, for a bill with master A, counterpart B and direction 0, A's side is
            // income and B's side is not. The card is expected to be one of the bill's ends.
            return bill.MasterAccount == card ? bill.TradeDirection == 0 : bill.TradeDirection == 1;
        }

        /// <summary>
        /// 交易趋势统计：所选账号按年、季度或月的进出账合计，按时间先后
        /// </summary>
        public List<BillTrendStaticDto> GetBillTrendStatistics(BillTrendSearchDto search)
        {
            var cards = search.Cards ?? new List<string>();
            // Keeps non-duplicate, dated bills that touch a chosen card at either end.
            IEnumerable<BankCardDetailsDto> bills = (this._cacheBill.GetTaskAllBANKBills(search.TaskId) ?? new List<BankCardDetailsDto>())
                .Where(t => t.IsRepeat == 0 && t.TradeDate != null && (cards.Contains(t.MasterAccount) || cards.Contains(t.OtherAccountNumber)));
            if (search.StartDateTime != null && search.StartDateTime != DateTime.MinValue)
            {
                bills = bills.Where(t => t.TradeDate >= search.StartDateTime);
            }
            if (search.EndDateTime != null && search.EndDateTime != DateTime.MinValue)
            {
                bills = bills.Where(t => t.TradeDate <= search.EndDateTime);
            }
            // Type 1 groups by quarter and Type 2 by month. Any other value groups by year only,
            // with Quarter and Month left at 0. The quarter is (month + 2) / 3, so May gives 7 / 3
            // = 2.
            return bills.GroupBy(t => new
            {
                t.TradeDate.Value.Year,
                Quarter = search.Type == 1 ? (t.TradeDate.Value.Month + 2) / 3 : 0,
                Month = search.Type == 2 ? t.TradeDate.Value.Month : 0
            }).Select(g =>
            {
                // Income is judged for the master when it is a chosen card, otherwise for the
                // counterpart. A bill between two chosen cards is therefore judged once, from the
                // master's side.
                var ins = g.Where(t => IsIncome(t, cards.Contains(t.MasterAccount) ? t.MasterAccount : t.OtherAccountNumber)).ToList();
                var dto = new BillTrendStaticDto
                {
                    Year = g.Key.Year,
                    Quarter = g.Key.Quarter,
                    Month = g.Key.Month,
                    TradeCount = g.Count(),
                    TradeInMoney = (decimal)ins.Sum(t => t.TradeMoney),
                    TradeOutMoney = (decimal)(g.Sum(t => t.TradeMoney) - ins.Sum(t => t.TradeMoney))
                };
                // The sum of in and out equals the total of all amounts in the period.
                dto.TradeMoneySum = dto.TradeInMoney + dto.TradeOutMoney;
                return dto;
            }).OrderBy(t => t.Year).ThenBy(t => t.Quarter).ThenBy(t => t.Month).ToList();
        }

        /// <summary>
        /// 战法快进快出：资金进入所选账号后，inOutTimeSpan 小时内又转出、且进出金额差不超过进账金额的 inOutblance%
        /// 的交易；返回这些交易的对手账户(来源与去向)及每个对手账号下的详单
        /// </summary>
        public FastInOutTacticsDto GetBankBillFastInOutAnalysisForTactics(FastInOutSearcherDto search)
        {
            // Missing values become 0. A minimum of 0 keeps every non-negative amount, a percent
            // of 0 needs equal amounts, and 0 hours needs the same instant.
            var cardNos = search.cardNos ?? new List<string>();
            double low = decimal.ToDouble(search.lowFilterMoney ?? 0);
            double percent = decimal.ToDouble(search.inOutblance ?? 0);
            int hours = search.inOutTimeSpan ?? 0;
            // Keeps dated bills at or above the minimum that touch a chosen card at either end.
            IEnumerable<BankCardDetailsDto> bills = (this._cacheBill.GetTaskAllBANKBills(search.taskId) ?? new List<BankCardDetailsDto>())
                .Where(t => t.TradeDate != null && t.TradeMoney >= low && (cardNos.Contains(t.MasterAccount) || cardNos.Contains(t.OtherAccountNumber)));
            if (search.FirstCallDate != null && search.FirstCallDate != DateTime.MinValue)
            {
                bills = bills.Where(t => t.TradeDate >= search.FirstCallDate);
            }
            if (search.LastCallDate != null && search.LastCallDate != DateTime.MinValue)
            {
                bills = bills.Where(t => t.TradeDate <= search.LastCallDate);
            }
            var list = bills.ToList();

            var result = new FastInOutTacticsDto { StaticList = new List<BankCardStaticDto>(), Childs = new Dictionary<string, List<BankCardDetailsDto>>() };
            // Adds a bill under its counterpart, as seen from thisNo. A counterpart seen for the
            // first time gets a child list and a statistics row, whose ThisNo is the card it was
            // first reached from.
            Action<BankCardDetailsDto, string> addBill = (bill, thisNo) =>
            {
                var other = bill.MasterAccount == thisNo ? bill.OtherAccountNumber : bill.MasterAccount;
                if (string.IsNullOrEmpty(other))
                {
                    return;
                }
                List<BankCardDetailsDto> children;
                if (!result.Childs.TryGetValue(other, out children))
                {
                    children = new List<BankCardDetailsDto>();
                    result.Childs.Add(other, children);
                    // An account with no card row in the task still gets a row that carries only
                    // the task and the account number.
                    var card = this.ConvertToBankCardDto(search.taskId, other);
                    var dto = card == null ? new BankCardStaticDto { TaskId = search.taskId, AccountNumber = other } : AutoMapperHelper.MapTo<BankCardStaticDto>(card);
                    dto.ThisNo = thisNo;
                    result.StaticList.Add(dto);
                }
                // The Contains check stops a bill that is matched by several incomes from being
                // listed twice.
                if (!children.Contains(bill))
                {
                    children.Add(bill);
                }
            };
            // Each picked card is judged on its own bills (either end), whatever else is picked.
            foreach (var cardNo in cardNos.Distinct())
            {
                // Each chosen card is judged on its own bills, whatever the other chosen cards
                // are.
                var own = list.Where(t => t.MasterAccount == cardNo || t.OtherAccountNumber == cardNo).ToList();
                var outs = own.Where(t => !IsIncome(t, cardNo)).ToList();
                foreach (var income in own.Where(t => IsIncome(t, cardNo)))
                {
                    // An outflow matches when it is at or after the income, within the hours, and
                    // differs by at most percent of the income. For example, an income of 10000 at
                    // 5 percent allows 9500 to 10500, so 9600 three hours later matches with 24
                    // hours.
                    var matched = outs.Where(t => t.TradeDate >= income.TradeDate
                        && (t.TradeDate - income.TradeDate).Value.TotalHours <= hours
                        && Math.Abs(income.TradeMoney - t.TradeMoney) <= income.TradeMoney * percent / 100).ToList();
                    if (matched.Count > 0)
                    {
                        // The income and all of its matching outflows are recorded only when at
                        // least one outflow matched.
                        addBill(income, cardNo);
                        matched.ForEach(t => addBill(t, cardNo));
                    }
                }
            }
            return result;
        }

        #endregion

        #region 微信账单

        /// <summary>
        /// 按条件取微信账单：本方账号(任一端)，有对方账号时只取两组账号之间的账单；时间、金额为空或0时不限
        /// </summary>
        public List<WXBillDto> GetWXBillListByFilter(WXBillSearchDto search)
        {
            // The SQL text and its parameters are built together. Each condition is appended with
            // its own named parameter.
            var param = new DynamicParameters();
            param.Add("@TaskId", search.TaskId);
            var sql = "select * from t_rs_wxbilldetails where TaskId=@TaskId";
            var accounts = search.AccountList ?? new List<string>();
            var others = search.OtherNumberList ?? new List<string>();
            // With no accounts there is no account condition, so every bill of the task is
            // returned, unlike the bank filter, which returns nothing.
            if (accounts.Count > 0)
            {
                param.Add("@Accounts", accounts);
                if (others.Count == 0)
                {
                    sql += " and (AccountNumber in @Accounts or OtherAccountNumber in @Accounts)";
                }
                else
                {
                    param.Add("@Others", others);
                    sql += " and ((AccountNumber in @Accounts and OtherAccountNumber in @Others) or (AccountNumber in @Others and OtherAccountNumber in @Accounts))";
                }
            }
            // Only HasValue is checked here, so DateTime.MinValue is applied as a real bound.
            if (search.BeginDate.HasValue)
            {
                param.Add("@BeginDate", search.BeginDate.Value);
                sql += " and TradeDate>=@BeginDate";
            }
            if (search.EndDate.HasValue)
            {
                param.Add("@EndDate", search.EndDate.Value);
                sql += " and TradeDate<=@EndDate";
            }
            // A money value of 0 turns its bound off. Other values apply inclusively.
            if (search.StartMoney.HasValue && search.StartMoney.Value != 0)
            {
                param.Add("@StartMoney", search.StartMoney.Value);
                sql += " and TradeMoney>=@StartMoney";
            }
            if (search.EndMoney.HasValue && search.EndMoney.Value != 0)
            {
                param.Add("@EndMoney", search.EndMoney.Value);
                sql += " and TradeMoney<=@EndMoney";
            }
            // Results come back ordered by trade date.
            return this.DBContext.SqlDapper.GetModelList<WXBillDto>(sql + " order by TradeDate", param);
        }

        /// <summary>
        /// 任务下的微信账户
        /// </summary>
        public WXAccountDto GetWXAccountByAccount(string taskId, string account)
        {
            string sql = "select * from t_rs_wxaccount where TaskId=@TaskId and AccountNumber=@Account limit 1";
            // limit 1 returns at most one row, and FirstOrDefault gives null when the task has no
            // such account.
            return this.DBContext.SqlDapper.GetModelList<WXAccountDto>(sql, new { TaskId = taskId, Account = account }).FirstOrDefault();
        }

        /// <summary>
        /// 任务下已建档的微信账户(账号在cards中)
        /// </summary>
        public List<WXAccountSimpleDto> GetWXAccountArchives(string taskId, List<string> cards)
        {
            string sql = "select Id, AccountNumber as Account from t_rs_wxaccount where TaskId=@TaskId and AccountNumber in @Cards";
            return this.DBContext.SqlDapper.GetModelList<WXAccountSimpleDto>(sql, new { TaskId = taskId, Cards = cards ?? new List<string>() });
        }

        /// <summary>
        /// 微信账户统计：账号在任一端的账单；TradeDirection 为真是本方支出（导入按借贷规则定方向），收入为本方收入或对方支出
        /// </summary>
        public WXAccountStaticDto GetWXAccountStatic(string taskId, string account)
        {
            WXAccountStaticDto dto = new WXAccountStaticDto { TaskId = taskId, AccountNumber = account };
            // Fetches the account's bills from either end, with no date or money bounds.
            var bills = GetWXBillListByFilter(new WXBillSearchDto { TaskId = taskId, AccountList = new List<string> { account } });
            // The other account's record of a transfer the account's own bills hold (same
            // counterpart and money, opposite direction, within a minute) is the same transfer.
            var own = bills.Where(t => t.AccountNumber == account).ToList();
            // For example, A's own record of a 100 payment to B at 10:00:00 hides B's record of
            // receiving 100 at 10:00:30. B's record is owned by the counterpart, has the same
            // amount and the opposite direction, and falls within 60 seconds.
            bills = bills.Where(t => t.AccountNumber == account || !own.Any(o => o.OtherAccountNumber == t.AccountNumber && o.TradeMoney == t.TradeMoney
                && o.TradeDirection != t.TradeDirection && Math.Abs((o.TradeDate - t.TradeDate).TotalSeconds) <= 60)).ToList();
            if (bills.Count > 0)
            {
                dto.FirstTradeDate = bills.Min(t => t.TradeDate);
                dto.LastTradeDate = bills.Max(t => t.TradeDate);
                dto.TradeNumber = bills.Count;
                dto.TrandMoney = (decimal)bills.Sum(t => t.TradeMoney);
                // Income is the account's own record with direction false, or the other party's
                // record with direction true that names the account as counterpart.
                dto.TrandInMoney = (decimal)bills.Where(t => (!t.TradeDirection && t.AccountNumber == account)
                    || (t.TradeDirection && t.OtherAccountNumber == account)).Sum(t => t.TradeMoney);
                // Outflow is the reverse: the account's own record with direction true, or the
                // other party's record with direction false.
                dto.TrandOutMoney = (decimal)bills.Where(t => (t.TradeDirection && t.AccountNumber == account)
                    || (!t.TradeDirection && t.OtherAccountNumber == account)).Sum(t => t.TradeMoney);
                dto.TrandBalance = dto.TrandInMoney - dto.TrandOutMoney;
                // The local spellings here include CNY. The test is exact and case-sensitive.
                List<string> rmb = new List<string>() { "人民币", "RMB", "rmb", "人民币元", "CNY" };
                var foreign = bills.Where(t => !string.IsNullOrEmpty(t.Currency) && !rmb.Contains(t.Currency)).ToList();
                dto.TradeNumberUSA = foreign.Count;
                // Foreign money adds TradeMoney as stored, with no conversion.
                dto.TrandMoneyUSA = (decimal)foreign.Sum(t => t.TradeMoney);
                // TradeWay is matched by substring, and a missing TradeWay counts as empty.
                // Withdrawals and transfers are summed separately.
                dto.TotalWithDrawMoney = (decimal)bills.Where(t => (t.TradeWay ?? "").Contains("提现")).Sum(t => t.TradeMoney);
                dto.TotalTransferMoney = (decimal)bills.Where(t => (t.TradeWay ?? "").Contains("转账")).Sum(t => t.TradeMoney);
            }
            return dto;
        }

        /// <summary>
        /// 微信账号在任务下(任一端)的账单数
        /// </summary>
        public int GetWXBillsCount(string taskId, string account)
        {
            string sql = "select count(1) from t_rs_wxbilldetails where TaskId=@TaskId and (AccountNumber=@Account or OtherAccountNumber=@Account)";
            // The count query returns one row. FirstOrDefault gives 0 if the list is empty.
            return this.DBContext.SqlDapper.GetModelList<int>(sql, new { TaskId = taskId, Account = account }).FirstOrDefault();
        }

        /// <summary>
        /// 根据微信账号获取该账号所在的其它任务信息
        /// </summary>
        public List<SurveyArchiveDto> GetSurveyarchiveByWXAccount(string taskId, string account)
        {
            // The LEFT JOIN gives a row with empty archive fields for a task that has no archive.
            string querySql = "SELECT b.* FROM `t_rs_wxaccount` a LEFT JOIN t_rs_surveyarchive b ON a.TaskId = b.id WHERE a.AccountNumber = @account AND  a.TaskId <> @taskId";
            return DBContext.SqlDapper.GetModelList<SurveyArchiveDto>(querySql, new { account, taskId });
        }

        /// <summary>
        /// 删除多个微信账号(任一端)的账单
        /// </summary>
        public void DeleteWXBillsByNumber(string taskId, List<string> accountNumbers)
        {
            // WeChat bills are read straight from this table, not from the bill cache, so no
            // eviction is needed before the delete. A null list is passed as empty.
            string deletesql = "delete from t_rs_wxbilldetails where TaskId=@TaskId and (AccountNumber in @Numbers or OtherAccountNumber in @Numbers)";
            this.DBContext.SqlDapper.ExecuteCommand(deletesql, new { TaskId = taskId, Numbers = accountNumbers ?? new List<string>() });
        }

        #endregion
}
}
