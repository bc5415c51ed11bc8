/*
 * Keeps an in-memory index of the account-holder rows in the t_rs_bankcarduserinfo table, and
 * rewrites that table from the transaction details a task produces. Update loads every row into
 * three static dictionaries, keyed by account, bank card number and card number, and the lookup
 * methods read only from them. BankCardUserInfoExtrationHandle builds new records, updated copies
 * and ids to delete from the details, first per master account and then per counterparty account.
 * It writes them to the database, resyncs the attribution cache and rebuilds these dictionaries.
 * Last, it writes the touched records into one file per task, matched through the bank data
 * manager.
 */
using Castle.Core;
using Dapper.Contrib.Extensions;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered as one shared instance under IStartable, so Start fills the caches and Stop
    /// empties them and deletes the OpenAccount cache file.
    /// </summary>
    [IocRegister(typeof(IStartable), IocComponentType.Normal, Miverio.IA.Infrastructure.Core.Ioc.LifeStyle.Singleton)]
    public class CacheBankCardUserInfoStartable : IStartable
    {

        /// <summary>
        /// Supplies both the Dapper queries and the bulk inserts used below.
        /// </summary>
        private IMysqlDb _dbContext;
        /// <summary>
        /// Told to resync after every extraction so that attribution data follows the rewritten
        /// account-holder rows.
        /// </summary>
        private CacheBankCardAttributionStartable _cacheBankCardAttributionStartable;
        private CacheBillStartable _cacheBillStartable;
        public CacheBankCardUserInfoStartable(IMysqlDb mysqlDb, CacheBankCardAttributionStartable cacheBankCardAttributionStartable, CacheBillStartable cacheBillStartable)
        {
            this._dbContext = mysqlDb;
            this._cacheBankCardAttributionStartable = cacheBankCardAttributionStartable;
            this._cacheBillStartable = cacheBillStartable;
        }
        #region 开户人信息维护 

        /// <summary>
        /// Static, so all instances share these indexes; Update replaces each whole dictionary
        /// rather than editing it, and each value holds every row with that key, e.g. two rows with
        /// Account "A" give accountDic["A"] a list of two.
        /// </summary>
        private static Dictionary<string, List<BankCardUserInfoDto>> accountDic = new Dictionary<string, List<BankCardUserInfoDto>>();
        private static Dictionary<string, List<BankCardUserInfoDto>> cardnoDic = new Dictionary<string, List<BankCardUserInfoDto>>();
        private static Dictionary<string, List<BankCardUserInfoDto>> numberDic = new Dictionary<string, List<BankCardUserInfoDto>>();
        public void Start()
        {
            Update();
        }
        public void Stop()
        {
            // After Stop every lookup returns null until Update runs again.
            accountDic.Clear();
            numberDic.Clear();
            cardnoDic.Clear();
            DataToFileHelper.DeleteCacheFile("OpenAccount", "openaccount", "");
        }       
        public void Update()
        {
            List<BankCardUserInfoDto> AllBankCarduserinfoList = new List<BankCardUserInfoDto>();
            var bankCardSql = @"select  *  from  t_rs_bankcarduserinfo ";
            var BankCardUserInfoList = _dbContext.SqlDapper.GetModelList<BankCardUserInfoDto>(bankCardSql);
            AllBankCarduserinfoList.AddRange(BankCardUserInfoList);

            // Rows whose key is null or empty are left out of that index only, so a row with no
            // CardNo can still be found by account or by card number.
            accountDic = AllBankCarduserinfoList.Where(T => !string.IsNullOrEmpty(T.Account)).GroupBy(T => T.Account).ToDictionary(T => T.Key, V => V.ToList());
            numberDic = AllBankCarduserinfoList.Where(T => !string.IsNullOrEmpty(T.BankCardNumber)).GroupBy(T => T.BankCardNumber).ToDictionary(T => T.Key, V => V.ToList());
            cardnoDic = AllBankCarduserinfoList.Where(T => !string.IsNullOrEmpty(T.CardNo)).GroupBy(T => T.CardNo).ToDictionary(T => T.Key, V => V.ToList());
        }        
        /// <summary>
        /// Tries the bank card number index first, then the account index, then the CardNo index
        /// with the separate card argument; a missed TryGetValue leaves value null, so null comes
        /// back when all fail or account is empty. The list returned is the cached list itself, not
        /// a copy.
        /// </summary>
        public List<BankCardUserInfoDto> GetBankCardUserInfoDtoList(string account,string card="")
        {
            if (string.IsNullOrEmpty(account))  return null;
            List<BankCardUserInfoDto> value = null;
            if (!numberDic.TryGetValue(account, out value))
            {
                if (!accountDic.TryGetValue(account, out value))
                {
                    // The CardNo index is reached only when a card value is passed; callers using
                    // the default "" never consult it.
                    if (!string.IsNullOrEmpty(card))
                    {
                        cardnoDic.TryGetValue(card, out value);
                    }
                }
            }           
            return value;
        }
        public BankCardUserInfoDto GetBankCardUserInfoDto(string account, string card = "")
        {
            var caList = GetBankCardUserInfoDtoList(account, card);
            if (caList == null) return null;
            // Picks one row: highest AccountName in descending string order, ties broken by the
            // latest ModifyTime, so rows with a name come before rows whose name is null or empty.
            return caList.OrderByDescending(t => t.AccountName).ThenByDescending(t => t.ModifyTime).FirstOrDefault();

        }
        /// <summary>
        /// 由任务拆解获取开户人信息开始
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="dtos"></param>
        public void BankCardUserInfoExtrationHandle(string TaskId, List<BankCardDetailsDto> dtos)
        {
            // Records that have no existing row; they are bulk inserted.
            List<BankCardUserInfoDto> bankCardUserInfoList = new List<BankCardUserInfoDto>();//所有的开户人实体
            // Existing rows carrying merged values; they are written by deleting their ids and
            // inserting them again.
            List<BankCardUserInfoDto> UpdateUserInfoList = new List<BankCardUserInfoDto>();//处理的开户人明细
            // Ids of rows to remove from the table.
            List<string> DeleteUserInfoList = new List<string>();
            //按账号分组
            foreach (var T in dtos.Where(t => t.MasterAccount != null).GroupBy(t => t.MasterAccount).ToDictionary(T => T.Key, V => V))
            {
                // Null keys were filtered above; blank keys are skipped here, which also ensures
                // CreateBenModels always receives a non-blank key.
                if (T.Key.IsNullOrEmptyOrWhiteSpace()) continue;
               // One representative detail per master account: highest AccountName, then highest
               // CardNo, so a detail that carries a name beats one without.
               BankCardDetailsDto model = T.Value.OrderByDescending(t => t.AccountName)
                    .ThenByDescending(t => t.CardNo)
                    .FirstOrDefault();
                if(model!=null)
                CreateBenModels(bankCardUserInfoList, UpdateUserInfoList,  DeleteUserInfoList, T.Key, model);
            }
            //按卡号分组
            foreach (var T in dtos.Where(t => t.OtherAccountNumber != null).GroupBy(t => t.OtherAccountNumber).ToDictionary(T => T.Key, V => V))
            {
                // This counterparty pass runs after the master pass, so lookups in CreateDuiModels
                // also see records the master pass added to bankCardUserInfoList.
                if (T.Key.IsNullOrEmptyOrWhiteSpace()) continue;
                BankCardDetailsDto model = T.Value.OrderByDescending(t => t.OtherAccountName)
                    .ThenByDescending(t => t.OtherCardNo)
                    .FirstOrDefault();
                if (model != null)
                    CreateDuiModels(bankCardUserInfoList, UpdateUserInfoList, DeleteUserInfoList, T.Key, model);
            }

            // New records sharing an Id collapse to the first one; the table name comes from the
            // TableAttribute on the t_rs_bankcarduserinfo entity.
            var updateData = bankCardUserInfoList.GroupBy(t => t.Id).ToDictionary(T => T.Key, V => V.FirstOrDefault()).Values;
            _dbContext.BulkInsert(AutoMapperHelper.MapToList<t_rs_bankcarduserinfo>(updateData.ToList()), (typeof(t_rs_bankcarduserinfo).GetCustomAttributes(typeof(TableAttribute), false)[0] as TableAttribute).Name);
            var updateids = UpdateUserInfoList?.Select(t => t.Id);
            // An update is a delete of the queued ids followed by a reinsert of the same records,
            // so changed rows keep their ids.
            if (updateids != null && updateids.Any())
            {
                string DeleteUpSql = "delete from  t_rs_bankcarduserinfo where id in @ids";

                _dbContext.SqlDapper.ExecuteCommand(DeleteUpSql, new { ids = updateids.ToList() });
                _dbContext.BulkInsert(AutoMapperHelper.MapToList<t_rs_bankcarduserinfo>(UpdateUserInfoList), (typeof(t_rs_bankcarduserinfo).GetCustomAttributes(typeof(TableAttribute), false)[0] as TableAttribute).Name);
            }
           
            // Ids just reinserted as updates are dropped from the delete list, because this delete
            // runs after the reinsert and would otherwise remove the updated rows. Except also
            // removes the duplicate ids that repeated GetDeleteUserIds calls add.
            DeleteUserInfoList = DeleteUserInfoList.Except(UpdateUserInfoList.Select(t => t.Id)).ToList();
            if (DeleteUserInfoList != null && DeleteUserInfoList.Any())
            {
                string Sql = "delete from  t_rs_bankcarduserinfo where id in @ids";

                _dbContext.SqlDapper.ExecuteCommand(Sql, new { ids = DeleteUserInfoList.ToList() });
            }
            // Runs only after every write above so the attribution sync reads the rewritten table.
            _cacheBankCardAttributionStartable.SynchronizateCardAttribution();//同步更新开户人归属地             
            // The lookups during this run read the cache as it stood before it; only this rebuild
            // brings in the new, updated and deleted rows.
            Update();//同步更新开户人缓存
            //将文件更新信息导入到文件中
            SaveUserInfo(AutoMapperHelper.MapToList<OpenAccountDataDto>(bankCardUserInfoList.Concat(UpdateUserInfoList)));//如果使用 扫描任务执行所有任务页需要将开户人信息存储到文件中

        }
        /// <summary>
        /// 将绑定的账户信息保存到文件中
        /// </summary>
        /// <param name="allData"></param>
        private void SaveUserInfo(List<OpenAccountDataDto> allData)
        {
            // Null or empty input writes nothing and skips the data manager call.
            if (allData == null || allData.Count() == 0) return;
            
            // Resolved from the container on each call rather than injected.
            var dataManager = Miverio.IA.Infrastructure.Core.Ioc.Container.Resolve<IBankDataManager>();
            List<string> accountList = allData.Where(t => !t.Account.IsNullOrEmptyOrWhiteSpace()).Select(t => t.Account)
                .ToList();
            List<string> bankCardNumberList = allData.Where(t => !t.BankCardNumber.IsNullOrEmptyOrWhiteSpace())
                .Select(t => t.BankCardNumber).ToList();
            // Accounts and card numbers are queried together with duplicates removed, since a
            // record can be matched by either.
            var allAccountNumber = accountList.Concat(bankCardNumberList).Distinct().ToList();
            // Batches of 1000 numbers: e.g. 2500 numbers give Math.Ceiling(2.5) = 3 pages,
            // covering 0-999, 1000-1999 and 2000-2499; zero numbers give zero pages and nothing is
            // written.
            int pages = (int)Math.Ceiling((decimal)allAccountNumber.Count / (decimal)1000);
            List<BankCardDto> bankCardDtos = new List<BankCardDto>();
            for (int i = 0; i < pages; i++)
            {
                List<string> list = allAccountNumber.Skip(i * 1000).Take(1000).ToList();
                List<BankCardDto> CardDtodic = dataManager.GetBankCardByAccountNumber(list);
                if (CardDtodic != null && CardDtodic.Any())
                {
                    bankCardDtos.AddRange(CardDtodic);
                }

            }

            // Each task that owns at least one matched card gets its own file, so a record
            // matching cards of several tasks is written once per task.
            foreach (var bankCardlist in bankCardDtos.GroupBy(t => t.TaskId)
                         .ToDictionary(T => T.Key, V => V))
            {
                // This local accountDic hides the static index of the same name; it keeps the
                // first card per account number and serves only for ContainsKey checks.
                var accountDic = bankCardlist.Value.GroupBy(T => T.AccountNumber).ToDictionary(T => T.Key, V => V.First());
                DataToFileHelper.Write(allData
                    .Where(t => (t.Account != null && accountDic.ContainsKey(t.Account)) || (t.BankCardNumber != null && accountDic.ContainsKey(t.BankCardNumber)))
                    .ToList(), "OpenAccount", "addopenaccount", bankCardlist.Key);
            }
        }
       /// <summary>
       /// Decides, for one master account, whether to add a new record or queue an updated copy of
       /// an existing one. The existing record is searched first in this run's new records, then in
       /// the cache by the master account through the card number index and then the account index.
       /// </summary>
       private void CreateBenModels(List<BankCardUserInfoDto> bankCardUserInfoList, List<BankCardUserInfoDto> UpdateUserInfoList, List<string> DeleteUserInfoList, string key, BankCardDetailsDto model)
        {
            string id = null;
            var UserInfo = bankCardUserInfoList.Where(t => t.Account == model?.MasterAccount
                                                           || t.BankCardNumber == model?.MasterAccount).FirstOrDefault();
            id = UserInfo?.Id;
            if(string.IsNullOrWhiteSpace(id))
            {
                UserInfo = this.GetBankCardUserInfoDto(model?.MasterAccount);
                id = UserInfo?.Id;
            }            
            // The caller never passes a blank key, so a new record is made exactly when no
            // existing id was found; the else branch then always has a non-null UserInfo.
            if (!string.IsNullOrWhiteSpace(key) && string.IsNullOrWhiteSpace(id))
            {
                bankCardUserInfoList.Add(new BankCardUserInfoDto
                {
                    Account = model.AccountNumber.IsNullOrEmptyOrWhiteSpace()?model.BankCardNumber: model.AccountNumber,
                    AccountName = model?.AccountName,
                    BankCardNumber = model?.BankCardNumber,
                    Source = 2,
                    AccountStatus = string.Empty,
                    CardType = model?.CardType,
                    CardNo = model?.CardNo,
                    BankName = model?.TradeBankName,
                    CreateTime = DateTime.Now,
                    ModifyTime = DateTime.Now,
                });
            }
            else
            {
                // Looks for an entry already queued for this account; when one exists nothing more
                // is queued, so the first queued entry wins.
                BankCardUserInfoDto modelUserInfo = null;
                if (model.BankCardNumber.IsNullOrEmptyOrWhiteSpace())
                    modelUserInfo = UpdateUserInfoList.Where(t => t.Account == model?.MasterAccount
                                                           || t.BankCardNumber == model?.MasterAccount).FirstOrDefault();
                else
                {
                    // With a card number, the entry with the same account and card is preferred,
                    // falling back to any entry whose account or card number equals the master
                    // account.
                    modelUserInfo=UpdateUserInfoList.Where(t => t.Account == model?.MasterAccount
                                                           && t.BankCardNumber == model?.BankCardNumber).FirstOrDefault();
                    if (modelUserInfo==null)
                       modelUserInfo= UpdateUserInfoList.Where(t => t.Account == model?.MasterAccount
                                                           || t.BankCardNumber == model?.MasterAccount).FirstOrDefault();
                }
                //如果来源为文件，则直接更新
                if (UserInfo.Source == 1)
                {
                    // File-sourced records are edited in place and only their blank fields are
                    // filled, so stored values win. The record may be the cached object or one in
                    // bankCardUserInfoList, and the edit shows there too.
                    if (UserInfo.Account.IsNullOrEmpty())
                    {
                        UserInfo.Account = model?.AccountNumber;
                    }

                    if (UserInfo.BankCardNumber.IsNullOrEmpty())
                    {
                        UserInfo.BankCardNumber = model?.BankCardNumber;
                    }

                    if (UserInfo.AccountName.IsNullOrEmpty())
                    {
                        UserInfo.AccountName = model?.AccountName;
                    }

                    if (UserInfo.CardType.IsNullOrEmpty())
                    {
                        UserInfo.CardType = model?.CardType;
                    }

                    if (UserInfo.CardNo.IsNullOrEmpty())
                    {
                        UserInfo.CardNo = model?.CardNo;
                    }

                    if (UserInfo.BankName.IsNullOrEmpty())
                    {
                        UserInfo.BankName = model?.TradeBankName;
                    }

                    UserInfo.CreateTime = DateTime.Now;
                    UserInfo.ModifyTime = DateTime.Now;
                    if (modelUserInfo == null)
                      UpdateUserInfoList.Add(UserInfo);
                }
                else
                {
                    // Other sources are copied first, and every non-blank value in the detail
                    // overwrites the copy, so the detail wins while the found record stays
                    // unchanged.
                    BankCardUserInfoDto newUserInfonewModel = UserInfo.MapTo<BankCardUserInfoDto>();
                    if (!model.AccountNumber.IsNullOrEmptyOrWhiteSpace())
                    {
                        newUserInfonewModel.Account = model.AccountNumber;
                    }

                    if (!model.BankCardNumber.IsNullOrEmptyOrWhiteSpace())
                    {
                        newUserInfonewModel.BankCardNumber = model.BankCardNumber;
                    }

                    if (!model.AccountName.IsNullOrEmpty())
                    {
                        newUserInfonewModel.AccountName = model?.AccountName;
                    }

                    if (!model.CardType.IsNullOrEmpty())
                    {
                        newUserInfonewModel.CardType = model?.CardType;
                    }

                    if (!model.CardNo.IsNullOrEmpty())
                    {
                        newUserInfonewModel.CardNo = model?.CardNo;
                    }

                    if (!model.TradeBankName.IsNullOrEmpty())
                    {
                        newUserInfonewModel.BankName = model?.TradeBankName;
                    }

                    newUserInfonewModel.CreateTime = DateTime.Now;
                    newUserInfonewModel.ModifyTime = DateTime.Now;
                    if (modelUserInfo == null)
                    UpdateUserInfoList.Add(newUserInfonewModel);
                }
            }
        // Runs for each master account, whether a record was added or updated.
        this.GetDeleteUserIds(model,bankCardUserInfoList,DeleteUserInfoList);
        }

        /// <summary>
        /// Marks rows made redundant once an account is known to have a separate card number; does
        /// nothing unless the detail has a card number that differs from its account number.
        /// Example: account A, card C, cached rows for A with card "" and with card C: the first is
        /// marked.
        /// </summary>
        public void GetDeleteUserIds(BankCardDetailsDto model, List<BankCardUserInfoDto> bankCardUserInfoList,List<string> DeleteUserInfoList)
        {
            if (!model.BankCardNumber.IsNullOrEmptyOrWhiteSpace() && model.AccountNumber!= model.BankCardNumber)
            {
                // Ids of this run's new records with no card number are marked too; those records
                // still stay in the insert list.
                var removeData1 = bankCardUserInfoList.Where(t => (t.Account == model.AccountNumber || t.Account == model.BankCardNumber) && t.BankCardNumber.IsNullOrEmptyOrWhiteSpace()).Select(t => t.Id);
                DeleteUserInfoList.AddRange(removeData1);

                //查询账户数据等于1，且BankCardNumber为空
                var accountRecords = GetBankCardUserInfoDtoList(model.AccountNumber);
                var bankCardNumberRecords = GetBankCardUserInfoDtoList(model.BankCardNumber);

                // Only acts when more than one row matches, so a single row for a number is never
                // marked here.
                if (accountRecords != null && accountRecords.Any() && accountRecords?.Count() >1)
                {
                    var removeData2 = accountRecords.Where(t => t.BankCardNumber.IsNullOrEmptyOrWhiteSpace()).Select(t => t.Id);
                    if (removeData2 != null && removeData2.Any())
                        DeleteUserInfoList.AddRange(removeData2);
                }

                if (bankCardNumberRecords != null && bankCardNumberRecords.Any() && bankCardNumberRecords?.Count() > 1)
                {
                    //查询另外一个账户记录， 查询账户和卡号一样的记录
                    var removeData3 = bankCardNumberRecords.Where(t => t.Account == t.BankCardNumber).Select(t => t.Id);
                    if (removeData3 != null && removeData3.Any())
                        DeleteUserInfoList.AddRange(removeData3);
                }

            }
        }
        /// <summary>
        /// 对方账户
        /// </summary>
        /// <param name="bankCardUserInfoList"></param>
        /// <param name="UpdateUserInfoList"></param>
        /// <param name="key"></param>
        /// <param name="model"></param>
        private void CreateDuiModels(List<BankCardUserInfoDto> bankCardUserInfoList, List<BankCardUserInfoDto> UpdateUserInfoList, List<string> DeleteUserInfoList, string key, BankCardDetailsDto model)
        {
            // Counterparty version of CreateBenModels, keyed on OtherAccountNumber and filled from
            // the Other fields of the detail.
            string id = null;
            BankCardUserInfoDto userInfo = bankCardUserInfoList.Where(t => t.Account == model?.OtherAccountNumber
                                                           || t.BankCardNumber == model?.OtherAccountNumber).FirstOrDefault();
            id = userInfo?.Id;
            if(string.IsNullOrWhiteSpace(id))
            {
                userInfo = this.GetBankCardUserInfoDto(model?.OtherAccountNumber);
                id = userInfo?.Id;
            }
            if (!string.IsNullOrWhiteSpace(key) && string.IsNullOrWhiteSpace(id))
            {
                // New counterparty records store the other account number as Account with an empty
                // BankCardNumber, so later lookups find them only by account.
                bankCardUserInfoList.Add(new BankCardUserInfoDto
                {
                    Account = model?.OtherAccountNumber,
                    AccountName = model?.OtherAccountName,
                    BankCardNumber = "",
                    Source = 2,
                    AccountStatus = "正常",
                    CardType = model?.OtherCardType,
                    CardNo = model?.OtherCardNo,
                    BankName = model?.OtherBankName,
                    CreateTime = DateTime.Now,
                    ModifyTime = DateTime.Now,
                });
            }
            else
            {
                // Only the loose match on account or card number is used to find an entry already
                // queued.
                var modelUserInfo = UpdateUserInfoList.Where(t => t.Account == model?.OtherAccountNumber
                                                           || t.BankCardNumber == model?.OtherAccountNumber).FirstOrDefault();
                // File-sourced rows again only get blank fields filled, and here their CreateTime
                // and ModifyTime keep the values they already hold.
                if (userInfo.Source == 1)
                {
                    if (userInfo.Account.IsNullOrEmpty())
                    {
                        userInfo.Account = model?.OtherAccountNumber;
                    }

                    if (userInfo.AccountName.IsNullOrEmpty())
                    {
                        userInfo.AccountName = model?.OtherAccountName;
                    }

                    if (userInfo.CardType.IsNullOrEmpty())
                    {
                        userInfo.CardType = model?.OtherCardType;
                    }

                    if (userInfo.CardNo.IsNullOrEmpty())
                    {
                        userInfo.CardNo = model?.OtherCardNo;
                    }

                    if (userInfo.BankName.IsNullOrEmpty())
                    {
                        userInfo.BankName = model?.OtherBankName;
                    }

                    if (modelUserInfo == null)
                        UpdateUserInfoList.Add(userInfo);
                }
                else
                {
                    BankCardUserInfoDto newUserInfonewModel = userInfo.MapTo<BankCardUserInfoDto>();
                    if (model.OtherAccountNumber.IsNullOrEmptyOrWhiteSpace())
                    {
                        newUserInfonewModel.Account = model.OtherAccountNumber;
                    }

                    // Non-blank counterparty name, card type, card number and bank name overwrite
                    // the copy.
                    if (!model.OtherAccountName.IsNullOrEmpty())
                    {
                        newUserInfonewModel.AccountName = model?.OtherAccountName;
                    }

                    if (!model.OtherCardType.IsNullOrEmpty())
                    {
                        newUserInfonewModel.CardType = model?.OtherCardType;
                    }

                    if (!model.OtherCardNo.IsNullOrEmpty())
                    {
                        newUserInfonewModel.CardNo = model?.OtherCardNo;
                    }

                    if (!model.OtherBankName.IsNullOrEmpty())
                    {
                        newUserInfonewModel.BankName = model?.OtherBankName;
                    }
                    if (modelUserInfo == null)
                        UpdateUserInfoList.Add(newUserInfonewModel);
                }
            }
            // The delete check reads the detail's own AccountNumber and BankCardNumber, not the
            // counterparty fields, so it checks this detail's master-side numbers; any repeated
            // ids are removed later by Except.
            this.GetDeleteUserIds(model, bankCardUserInfoList, DeleteUserInfoList);
        }
        /// <summary>
        /// 由任务拆解获取开户人信息结束
        /// </summary>
        #endregion
    }
}
