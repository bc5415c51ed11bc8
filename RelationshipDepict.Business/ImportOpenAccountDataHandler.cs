/*
 * Imports uploaded bank-account opening records into the t_rs_bankcarduserinfo table. Import casts
 * each batch and appends it to a shared in-memory cache keyed by ImportNo. Commit later reads that
 * cache entry, groups rows by account plus card number, and checks each row against cached stored
 * records to decide whether it is brand new, a repeat, or a rewrite of an existing record. Under
 * the lock on ImportProcessFactory.LockObj, Commit bulk-inserts new rows, deletes and reinserts
 * rewritten ones, removes superseded rows, refreshes the card cache and writes per-task account
 * files, then reports counts and drops the cache entry. HandleAfterImportCompleted triggers
 * card-attribution regeneration after non-real-time imports.
 */
using Castle.MicroKernel.Registration;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Security;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportOpenAccountDataHandler), IocComponentType.Service)]
    public class ImportOpenAccountDataHandler : IImportOpenAccountDataHandler
    {
        public ImportOpenAccountDataHandler(IMysqlDb DBContext,
                                            CacheBankCardUserInfoStartable CacheBankCardUserInfoStartable,
                                            CacheBillStartable CacheBillStartable,
                                            IBankDataManager BankDataManager,
                                            CacheBankCardAttributionStartable CacheBankCardAttributionStartable)
        {
            this.DBContext = DBContext;
            this.CacheBankCardUserInfoStartable = CacheBankCardUserInfoStartable;
            this.CacheBillStartable = CacheBillStartable;
            this.BankDataManager = BankDataManager;
            this.CacheBankCardAttributionStartable = CacheBankCardAttributionStartable;
        }

        /// <summary>
        /// Key into the shared data cache; it must be set before Import and Commit, since both read
        /// and write the cache entry under this key.
        /// </summary>
        public string ImportNo { get; set; }

        public string TaskId { get; set; }

        /// <summary>
        /// Holds the batch last passed to Import; SetData appends it to the cache entry for
        /// ImportNo.
        /// </summary>
        public List<OpenAccountDataDto> Data { get; set; }

        public IMysqlDb DBContext { get; set; }

        public CacheBankCardUserInfoStartable CacheBankCardUserInfoStartable { get; set; }

        public CacheBillStartable CacheBillStartable { get; set; }

        public CacheBankCardAttributionStartable CacheBankCardAttributionStartable { get; set; }

        public IBankDataManager BankDataManager { get; set; }

        /// <summary>
        /// Expects Import to have stored rows under ImportNo first. InsertCount counts new rows
        /// plus transaction-derived records that received opening data. RepeatCount counts
        /// in-upload repeats plus rewritten original opening records.
        /// </summary>
        public ImportState Commit(ConcurrentDictionary<string, List<ImportBase>> dataCache)
        {
            ImportState result = new ImportState();
            List<OpenAccountDataDto> distinctData = GetData(dataCache, ImportNo);
            List<OpenAccountDataDto> uniqueList = new List<OpenAccountDataDto>();
            List<OpenAccountDataDto> reopeatOpenAccountDataList = new List<OpenAccountDataDto>();
            List<OpenAccountDataDto> insertOpenedAccounts = new List<OpenAccountDataDto>();
            //由交易流水得到的账户补上开户信息：算作新导入，不算重复
            List<OpenAccountDataDto> mergedAccounts = new List<OpenAccountDataDto>();

            List<string> rsIds = new List<string>();

            // Rows with the same Account and BankCardNumber concatenation share one MD5 key. Only
            // the first row of each group is processed below; the other rows in the group are
            // dropped without being counted as inserts or repeats.
            var t1 = distinctData.GroupBy(T => Md5Helper.Md5(T.Account + T.BankCardNumber)).ToDictionary(T => T.Key,
                V => V).ToList();

            foreach (var item in t1)
            {
                var itemData = item.Value.FirstOrDefault();
                if (itemData == null) continue;

                // Looks for an already accepted new row with the same card and account. A hit
                // sends the row to the repeat list and skips the rest of the loop body, including
                // the delete-id lookup.
                var reopenOpenAccountData = uniqueList.FirstOrDefault(t => t.BankCardNumber == itemData.BankCardNumber && t.Account == itemData.Account);

                // Both the card number and the account number are looked up among cached stored
                // records. When both match, the card match wins in the branch below.
                var cardRetUserinfoDto = CacheBankCardUserInfoStartable.GetBankCardUserInfoDto(itemData.BankCardNumber, "");
                var accountRetUserinfoDto = CacheBankCardUserInfoStartable.GetBankCardUserInfoDto(itemData.Account, "");

                // Only a row unknown to this upload and to the stored records is treated as brand
                // new and later bulk-inserted unchanged.
                if (reopenOpenAccountData == null && cardRetUserinfoDto == null && accountRetUserinfoDto == null)
                {
                    uniqueList.Add(itemData);
                }
                else
                {
                    OpenAccountDataDto userinfo = null;

                    if (reopenOpenAccountData != null)
                    {
                        //这部分会被排除
                        reopeatOpenAccountDataList.Add(itemData);
                        continue;
                    }
                    else if (cardRetUserinfoDto != null)
                    {
                        userinfo = cardRetUserinfoDto.MapTo<OpenAccountDataDto>();
                    }
                    else
                    {
                        userinfo = accountRetUserinfoDto.MapTo<OpenAccountDataDto>();
                    }


                    // Several upload rows can resolve to the same stored record. This Id check,
                    // used in both branches below, queues only the first of them, so the
                    // delete-and-insert under the lock handles each Id once.
                    var hasOpenAccount = insertOpenedAccounts.FirstOrDefault(t => t.Id == userinfo.Id);


                    //只能用数据库id
                    if (userinfo.Source == (int)OpenAccountUploadSourceEnum.AnalysisHistoryTransctionData)
                    {

                        // The stored record was built from transaction data, so its own values
                        // win. Only empty fields (empty strings, zero amounts, DateTime.MinValue
                        // dates) are filled from the upload row. Example: a stored Balance of 0
                        // and an upload Balance of 500 gives 500, while a stored Balance of 20
                        // stays 20.
                        if (userinfo.Account.IsNullOrEmpty()) userinfo.Account = itemData.Account;
                        if (userinfo.AccountName.IsNullOrEmpty()) userinfo.AccountName = itemData.AccountName;
                        if (userinfo.CardType.IsNullOrEmpty()) userinfo.CardType = itemData.CardType;
                        if (userinfo.CardNo.IsNullOrEmpty())
                            userinfo.CardNo = itemData?.CardNo;
                        if (userinfo.BankName.IsNullOrEmpty()) userinfo.BankName = itemData.BankName;
                        if (userinfo.ClientNo.IsNullOrEmpty()) userinfo.ClientNo = itemData.ClientNo;
                        if (userinfo.BankCardNumber.IsNullOrEmpty()) userinfo.BankCardNumber = itemData.BankCardNumber;
                        if (userinfo.BankCardType.IsNullOrEmpty()) userinfo.BankCardType = itemData.BankCardType;
                        if (userinfo.AccountType.IsNullOrEmpty()) userinfo.AccountType = itemData.AccountType;
                        if (userinfo.Currency.IsNullOrEmpty()) userinfo.Currency = itemData.Currency;
                        if (userinfo.Balance == 0) userinfo.Balance = itemData.Balance;
                        if (userinfo.UsableBalance == 0) userinfo.UsableBalance = itemData.UsableBalance;
                        if (userinfo.AccountStatus.IsNullOrEmpty()) userinfo.AccountStatus = itemData.AccountStatus;
                        if (userinfo.ProductType.IsNullOrEmpty()) userinfo.ProductType = itemData.ProductType;
                        if (userinfo.Phonenumber.IsNullOrEmpty()) userinfo.Phonenumber = itemData.Phonenumber;
                        if (userinfo.OpenAccountType.IsNullOrEmpty()) userinfo.OpenAccountType = itemData.OpenAccountType;
                        if (userinfo.OpenAccountDate == DateTime.MinValue) userinfo.OpenAccountDate = itemData.OpenAccountDate;
                        if (userinfo.CloseAccountDate == DateTime.MinValue) userinfo.CloseAccountDate = itemData.CloseAccountDate;
                        if (userinfo.AgentName.IsNullOrEmpty()) userinfo.AgentName = itemData.AgentName;
                        if (userinfo.AgentPhone.IsNullOrEmpty()) userinfo.AgentPhone = itemData.AgentPhone;
                        if (userinfo.AgencyCardNo.IsNullOrEmpty()) userinfo.AgencyCardNo = itemData.AgencyCardNo;
                        if (userinfo.Agentidentificationtype.IsNullOrEmpty()) userinfo.Agentidentificationtype = itemData.Agentidentificationtype;
                        if (userinfo.Attribution.IsNullOrEmpty()) userinfo.Attribution = itemData.Attribution;
                        if (userinfo.Remark.IsNullOrEmpty()) userinfo.Remark = itemData.Remark;
                        // From now on the record holds the list's opening data, so a later import
                        // of the same list finds it as an opening record (a repeat).
                        userinfo.Source = itemData.Source;
                        // The record is also added to mergedAccounts, so it is counted as inserted
                        // rather than as a repeat.
                        if (hasOpenAccount == null)
                        {
                            insertOpenedAccounts.Add(userinfo);
                            mergedAccounts.Add(userinfo);
                        }
                    }
                    else
                    {
                        //原始开户信息

                        var userinfoForUpdate = userinfo.MapTo<OpenAccountDataDto>();

                        // A copy of the original opening record is edited. Only Account (when not
                        // blank), AccountName, CardType, CardNo and BankName are overwritten, and
                        // only by non-empty upload values; every other field keeps its stored
                        // value.
                        if (!itemData.Account.IsNullOrEmptyOrWhiteSpace())
                        {
                            userinfoForUpdate.Account = itemData.Account;
                        }

                        if (!itemData.AccountName.IsNullOrEmpty())
                        {
                            userinfoForUpdate.AccountName = itemData?.AccountName;

                        }

                        if (!itemData.CardType.IsNullOrEmpty())
                        {
                            userinfoForUpdate.CardType = itemData?.CardType;

                        }

                        if (!itemData.CardNo.IsNullOrEmpty())
                        {
                            userinfoForUpdate.CardNo = itemData?.CardNo;

                        }

                        if (!itemData.BankName.IsNullOrEmpty())
                        {
                            userinfoForUpdate.BankName = itemData?.BankName;

                        }

                        // The record is queued for delete-and-reinsert but not added to
                        // mergedAccounts, so it ends up counted as a repeat.
                        if (hasOpenAccount == null)
                        {
                            insertOpenedAccounts.Add(userinfoForUpdate);
                        }

                    }
                }

                //需要删除的rs卡相关信息
                CacheBankCardUserInfoStartable.GetDeleteUserIds(new BankCardDetailsDto { AccountNumber = itemData.Account, BankCardNumber = itemData.BankCardNumber },
                    uniqueList.MapToList<BankCardUserInfoDto>(), rsIds);
            }
            // The database writes, the cache update and the file writes all run under this lock,
            // so they do not interleave with other code that takes the same lock object.
            lock (ImportProcessFactory.LockObj)
            {
                //插入全新的
                InsertToTable(uniqueList.Cast<ImportBase>().ToList());

                //全面覆盖
                if (insertOpenedAccounts.Count > 0)
                {

                    //先删除
                    var rsids = insertOpenedAccounts.Select(t => t.Id);

                    // Rewritten records are replaced by deleting their rows by Id and
                    // bulk-inserting the edited versions. Dapper expands the list parameter into
                    // the IN clause.
                    var sqlDel = "delete from  t_rs_bankcarduserinfo where id in @ids";

                    DBContext.SqlDapper.ExecuteCommand(sqlDel, new { ids = rsids.ToList() });


                    InsertToTable(insertOpenedAccounts.Cast<ImportBase>().ToList());
                }


                //再删除。不然删除新加的数据了：rsIds 从开卡信息中获得
                rsIds = rsIds.Except(insertOpenedAccounts.Select(t => t.Id)).ToList();
                // Example: rsIds {A, B} and rewritten Ids {B} leave {A}. The guard skips the
                // delete when nothing remains.
                if (rsIds != null && rsIds.Any())
                {

                    var sql = "delete from  t_rs_bankcarduserinfo where id in @ids";

                    DBContext.SqlDapper.ExecuteCommand(sql, new { ids = rsIds.ToList() });

                }



                // Called only after every insert and delete above has run, still inside the lock.
                CacheBankCardUserInfoStartable.Update();

                //读取账户和卡，从交易文件

                List<OpenAccountDataDto> distinctDatasWillDo = uniqueList.Concat(insertOpenedAccounts).ToList();


                // Blank account and card numbers are dropped. The two lists are then merged and
                // de-duplicated, since one row's account number may equal another row's card
                // number.
                var accountList = distinctDatasWillDo.Where(t => !t.Account.IsNullOrEmptyOrWhiteSpace()).Select(t => t.Account).ToList();
                var cardList = distinctDatasWillDo.Where(t => !t.BankCardNumber.IsNullOrEmptyOrWhiteSpace()).Select(t => t.BankCardNumber).ToList();

                var bankList = accountList.Concat(cardList).Distinct().ToList();

                // Lookups go in pages of 1000 values. For example, 2500 values give pageCount 3,
                // with pages of 1000, 1000 and 500; an empty list gives 0 pages and no calls.
                double pageCount = Math.Ceiling(bankList.Count * 1.0 / 1000);

                List<BankCardDto> bankcards = new List<BankCardDto>();

                for (int i = 0; i < pageCount; i++)
                {
                    var accountOrCard = bankList.Skip((i) * 1000).Take(1000).ToList();

                    var pageBankcards = BankDataManager.GetBankCardByAccountNumber(accountOrCard);

                    if (pageBankcards != null && pageBankcards.Any())
                    {
                        bankcards.AddRange(pageBankcards);
                    }
                }

                // Found bank cards are grouped by TaskId, so one file write happens per task.
                var dics = bankcards.GroupBy(t => t.TaskId).ToDictionary(T => T.Key, V => V);

                foreach (var itembank in dics)
                {
                    // A repeated AccountNumber within one task is kept once.
                    var accountDic = itembank.Value.GroupBy(T => T.AccountNumber).ToDictionary(T => T.Key, V => V.First());

                    // Each task's file receives the new and rewritten rows whose Account or
                    // BankCardNumber equals an AccountNumber returned for that task. The null
                    // checks come first because Dictionary.ContainsKey throws on a null key.
                    DataToFileHelper.Write(distinctDatasWillDo.Where(t => (t.Account != null && accountDic.ContainsKey(t.Account)) || (t.BankCardNumber != null && accountDic.ContainsKey(t.BankCardNumber))).ToList(), "OpenAccount", "addopenaccount", itembank.Key);
                }

            }



            // The rewritten opening records are reported together with the in-upload duplicates
            // as repeats; accounts drawn from bills that got their opening data count as inserted.
            reopeatOpenAccountDataList.AddRange(insertOpenedAccounts.Except(mergedAccounts));

            // Example: 3 new rows, 1 transaction-derived record and 2 original records rewritten,
            // plus 1 in-upload repeat, give InsertCount 4 and RepeatCount 3.
            result.InsertCount = uniqueList.Count + mergedAccounts.Count;
            result.RepeatCount = reopeatOpenAccountDataList.Count;
            result.RepeatList = reopeatOpenAccountDataList.Select(T => (ImportBase)(T)).ToList();


            // The cache entry is removed and its list emptied once the commit is done, so a later
            // GetData for this ImportNo returns null.
            dataCache.TryRemove(ImportNo, out var resultRemove);
            resultRemove?.Clear();
            return result;
        }

        /// <summary>
        /// The cast throws InvalidCastException if any element is not an OpenAccountDataDto. Import
        /// can be called repeatedly for one ImportNo; each batch is appended to the same cache
        /// entry.
        /// </summary>
        public void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache, List<ImportBase> data)
        {
            Data = data.Cast<OpenAccountDataDto>().ToList();
            SetData(dataCache, ImportNo);
        }

        /// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="invalidData">因为数据不合法没有导入的数据</param>
        /// <param name="data">外部传入的数据</param>
        private List<OpenAccountDataDto> ValidData(List<OpenAccountDataDto> invalidData,
                                                                     List<OpenAccountDataDto> data)
        {
            return data;
        }


        /// <summary>
        /// Returns null when importNo is not cached. Otherwise it returns a new list holding the
        /// same record objects, so adding to or removing from the result leaves the cache entry
        /// unchanged.
        /// </summary>
        public List<OpenAccountDataDto> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            dataCache.TryGetValue(importNo, out var data);
            if (data == null)
            {
                return null;
            }

            var enumerable = data.Cast<OpenAccountDataDto>();
            if (enumerable == null)
            {
                return null;
            }

            return enumerable.ToList();
        }

        /// <summary>
        /// 缓存数据
        /// </summary>
        /// <param name="dataCache"></param>
        /// <param name="importNo"></param>
        public void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo)
        {
            //如果还没有缓存数据到内存
            if (!dataCache.TryGetValue(importNo, out var data))
            {
                // The first batch for an import number becomes a new cache entry. Later batches
                // are appended in place to that same list.
                data = Data.Cast<ImportBase>().ToList();
                dataCache.TryAdd(importNo, data);
            }

            //如果有就追加
            else
            {
                data.AddRange(Data.Cast<ImportBase>().ToList());
            }
        }

        /// <summary>
        /// 写入t_rs_bankcarduserinfo表
        /// </summary>
        /// <param name="data"></param>
        public void InsertToTable(List<ImportBase> data)
        {
            // Each record is mapped to the table entity, and all rows go in one bulk insert to the
            // table name resolved for that entity type.
            var list = data.Select(K => K.MapTo<t_rs_bankcarduserinfo>()).ToList();

            var tableName = DBContext.GetTableName<t_rs_bankcarduserinfo>();
            DBContext.BulkInsert(list, tableName);

        }

        /// <summary>
        /// 非实时任务导入完成后的事后操作
        /// 重新生成开户账户文件
        /// </summary>
        /// <param name="importNos"></param>
        /// <returns></returns>
        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            // The returned state is new, and no counts are set on it.
            ImportState importState = new ImportState();

            //获取导入进度的元数据
            List<ImportBase> datas = new List<ImportBase>();
            var dataCache = ImportProcessFactory.DataCache;
            // Import numbers with no cache entry, for example ones already removed by Commit, are
            // skipped.
            foreach (var item in importNos)
            {
                var data = GetData(dataCache, item);

                if (data != null)
                {
                    datas.AddRange(data);
                }
            }
            //重新生产开户账户文件
            CacheBankCardAttributionStartable.SynchronizateCardAttribution();
            return importState;
        }
    }
}
