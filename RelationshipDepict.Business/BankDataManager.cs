/*
 * Manages bank account holder records, bank card lookups and card attribution entries in a MySQL
 * database, using raw SQL run through the SqlDapper helper and AutoMapperHelper to turn rows into
 * dtos. After each change to holder rows the holder cache is refreshed. The card lookups ask that
 * cache to turn a card number into the holder's account and card number, so a card stored under
 * either form is found. Saving a holder deletes the target row and related placeholder rows and
 * then inserts the merged entity again; a brand-new holder also triggers a card attribution sync.
 * Card queries join t_rs_bankcard to holder rows and to persons linked through 'ACCOUNT' elements,
 * and GROUP_CONCAT collects those persons' ids and keys.
 */
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered in the IoC container as the IBankDataManager implementation, so the container
    /// supplies the three constructor dependencies.
    /// </summary>
    [IocRegisterAttribute(typeof(IBankDataManager), IocComponentType.Interfaces)]
    public class BankDataManager : IBankDataManager
    {
        /// <summary>
        /// Database access: FindByID, Add, Update and Delete work on entities, while SqlDapper runs
        /// raw SQL with anonymous objects as parameters.
        /// </summary>
        private IMysqlDb DBContext;
        /// <summary>
        /// Cache of holder rows looked up by number; every method here that changes
        /// t_rs_bankcarduserinfo calls Update afterwards so that lookups see the change.
        /// </summary>
        private CacheBankCardUserInfoStartable cacheAccount;
        /// <summary>
        /// Asked to resynchronise card attribution, but only when SaveBankAccountInfo inserts a new
        /// holder.
        /// </summary>
        private CacheBankCardAttributionStartable _cacheBankCardAttributionStartable;

        /// <summary>
        /// Dependencies are stored as given, with no null checks.
        /// </summary>
        public BankDataManager(IMysqlDb DBContext, CacheBankCardUserInfoStartable _cacheAccount, CacheBankCardAttributionStartable cacheBankCardAttributionStartable)
        {
            this.DBContext = DBContext;
            this.cacheAccount = _cacheAccount;
            _cacheBankCardAttributionStartable = cacheBankCardAttributionStartable;
        }

        /// <summary>
        /// 删除账户账号信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteBankAccountInfo(string id)
        {
            DBContext.Delete<t_rs_bankcarduserinfo>(id);
            // The cache refresh comes after the delete so that cached lookups stop resolving the
            // removed holder; the method reports true whatever the delete affected.
            cacheAccount.Update();
            return true;
        }

        /// <summary>
        /// 批量删除账户账号信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool DeleteBankAccountInfos(List<string> ids)
        {
            // All ids are removed by one IN statement inside a transaction, with the array
            // expanded into the IN list by parameter binding; the cache is refreshed once, after
            // the transaction.
            DBContext.SqlDapper.BeginTransaction(cnt =>
            {
                string strSql = @"delete from t_rs_bankcarduserinfo                         
                            where id in @ids";
                DBContext.SqlDapper.ExecuteCommand(strSql, new { ids = ids.ToArray() });
                return true;
            });
            cacheAccount.Update();
            return true;
        }

        /// <summary>
        /// 根据ID得到账户账号信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BankCardUserInfoDto GetBankAccountInfoById(string id)
        {
            // A missing id gives null here, which BankAccountInfoMapToDto turns into an empty dto,
            // so callers never receive null.
            t_rs_bankcarduserinfo model = DBContext.FindByID<t_rs_bankcarduserinfo>(id);
            return BankAccountInfoMapToDto(model);
        }

        /// <summary>
        /// 根据账号账户得到账户账号信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public BankCardUserInfoDto GetBankAccountInfoByAccount(string account)
        {
            // Served from the holder cache rather than the database, so the result reflects the
            // last Update call.
            return cacheAccount.GetBankCardUserInfoDto(account, "");
        }

        /// <summary>
        /// 获取账户账号信息列表
        /// </summary>
        /// <param name="key">关键词</param>
        /// <param name="field">查询字段</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public List<BankCardUserInfoDto> GetBankAccountInfoList(string key, string field, int pageIndex, int pageSize)
        {
            List<BankCardUserInfoDto> list = new List<BankCardUserInfoDto>();
            // A zero or negative page size returns an empty list before any query runs; pageIndex
            // is zero-based.
            if (pageSize <= 0)
            {
                return list;
            }
            // The key is wrapped for a contains match, so key 62 becomes %62%; when key is empty
            // the parameter is still bound but no clause uses it.
            var p = new { Key = "%" + key + "%" };

            if (String.IsNullOrEmpty(key))
            {
                var totalCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_bankcarduserinfo ");
            }
            else if (String.IsNullOrEmpty(field))
            {
                var totalCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_bankcarduserinfo s where s.Cardno like @Key or s.Accountname like  @Key or s.Account like  @Key or s.BankCardNumber like  @Key or s.Remark like  @Key", p);
            }
            else if (typeof(t_rs_bankcarduserinfo).GetProperties().FirstOrDefault(t => t.Name == field) != null)
            {
                var totalCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_bankcarduserinfo  where " + field + " like @Key", p);
            }
            string sqlWhere = string.Empty;
            if (!String.IsNullOrEmpty(key))
            {
                // Without a field, the key is matched against the account, account name, CARDNO,
                // card number and remark columns at once.
                if (String.IsNullOrEmpty(field))
                {
                    sqlWhere = $@" and (  ACCOUNT like  @Key or 
                                        ACCOUNTNAME like  @Key or 
                                        CARDNO like  @Key or
                                        BankCardNumber like  @Key or
                                        REMARK Like  @Key) ";
                }
                else
                {
                    // The field name is placed into the SQL text itself, so it is accepted only
                    // when it equals a property name of the entity exactly, case included (for
                    // example Remark); any other name throws NotSupportedException.
                    if (typeof(t_rs_bankcarduserinfo).GetProperties().FirstOrDefault(t => t.Name == field) != null)
                    {
                        sqlWhere = $" and {field} like @Key ";
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
            }
            // The 1=1 lets each optional clause start with and. Rows whose accountName is empty or
            // null are left out, and rows run oldest first by CREATETIME. The offset is pageIndex
            // * pageSize, so page 2 with size 20 reads LIMIT 40,20.
            string strSql = $@"select * from t_rs_bankcarduserinfo where 1=1 {sqlWhere} and accountName <>'' order by CREATETIME limit {pageIndex * pageSize},{pageSize}";
            List<t_rs_bankcarduserinfo> model = DBContext.SqlDapper.GetModelList<t_rs_bankcarduserinfo>(strSql, p);
            if (model != null && model.Count > 0)
            {
                // Each row goes through BankAccountInfoMapToDto; a null or empty result leaves the
                // list empty.
                list.AddRange(model.ConvertAll(t => BankAccountInfoMapToDto(t)));
            }
            return list;
        }

        /// <summary>
        /// 保存账户账号信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SaveBankAccountInfo(BankCardUserInfoDto dto)
        {
            // A null dto writes nothing and returns an empty string instead of an id.
            if (dto == null)
            {
                return string.Empty;
            }
            string id = dto.Id;
            t_rs_bankcarduserinfo model;
            bool isUpdate = true;
            // Without an id, the existing row is found by number. With a card number, both the
            // account and the card number must match; without one, the account is compared against
            // either column.
            if (string.IsNullOrWhiteSpace(id))
            {
                if (!dto.BankCardNumber.IsNullOrEmptyOrWhiteSpace())
                {
                    model = DBContext.SqlDapper.GetModel<t_rs_bankcarduserinfo>("SELECT * from t_rs_bankcarduserinfo s where s.ACCOUNT = @Account and s.BANKCARDNUMBER=@BankcardNumber  ",
                       new { dto.Account, BankcardNumber = dto.BankCardNumber });
                }
                else
                {
                    model = DBContext.SqlDapper.GetModel<t_rs_bankcarduserinfo>("SELECT * from t_rs_bankcarduserinfo s where s.ACCOUNT = @Account or s.BANKCARDNUMBER = @Account",
                      new { dto.Account });
                }
            }
            else
            {
                model = DBContext.FindByID<t_rs_bankcarduserinfo>(id);
            }
            // A matching row that already has a holder name and a different id is a duplicate and
            // is refused. A match without a name is treated as a placeholder: it is taken over,
            // its id is kept and isUpdate stays true.
            if (model != null && !model.Accountname.IsNullOrEmptyOrWhiteSpace() && dto.Id != model.Id)
            {
                throw new Exception("账号和卡号已存在");
            }
            // When nothing is found, including a given id that is not in the table, the record is
            // inserted under a fresh Guid and the supplied id is dropped.
            if (model == null)
            {
                id = Guid.NewGuid().ToString();
                model = new t_rs_bankcarduserinfo()
                {
                    Id = id
                };
                isUpdate = false;
            }
            // The save works as delete then insert: the target row is removed first, which is why
            // both branches below call Add rather than Update.
            DBContext.SqlDapper.ExecuteCommand(@" delete from t_rs_bankcarduserinfo  where id = @Id   ", new { model.Id });
            // Also deleted are placeholder rows whose account equals their own card number and
            // also equals the dto's account or card number. For example, a row with ACCOUNT =
            // BANKCARDNUMBER = 6222 is deleted when the dto's card number is 6222.
            DBContext.SqlDapper.ExecuteCommand(@" delete from t_rs_bankcarduserinfo  where   ACCOUNT = BANKCARDNUMBER and (ACCOUNT = @Account or  ACCOUNT =@Bankcardnumber); ", new { dto.Account, dto.BankCardNumber });
            // Rows keyed by the dto's account or card number that have no card number are deleted
            // too, so such placeholders do not remain beside the saved row.
            DBContext.SqlDapper.ExecuteCommand(@" delete from t_rs_bankcarduserinfo  where   (ACCOUNT = @Account or ACCOUNT=@BankCardNumber )and  IFNULL( Bankcardnumber,'') = ''; ", new { dto.Account, dto.BankCardNumber });

            model.Accountname = dto.AccountName;
            // This branch runs only when a placeholder was taken over without a dto id and the dto
            // has no card number. The stored account is kept, and the stored card number is kept
            // unless it is blank; in every other case both values come from the dto.
            if (id.IsNullOrEmptyOrWhiteSpace() && dto.BankCardNumber.IsNullOrEmptyOrWhiteSpace())
            {
                model.Account = model.Account;
                model.Bankcardnumber = model.Bankcardnumber.IsNullOrEmptyOrWhiteSpace() ? dto.BankCardNumber : model.Bankcardnumber;

            }
            else
            {
                model.Account = dto.Account;
                model.Bankcardnumber = dto.BankCardNumber;
            }
            // For bank name, attribution, Cardtype, Cardno and phone number, a blank dto value
            // keeps the stored value; the remaining columns are overwritten with the dto's values,
            // even null ones.
            model.Bankname = dto.BankName.IsNullOrEmptyOrWhiteSpace() ? model.Bankname : dto.BankName;
            model.Openaccountdate = dto.OpenaccountDate;
            model.Openaccounttype = dto.OpenaccountType;
            model.Attribution = dto.Attribution.IsNullOrEmptyOrWhiteSpace() ? model.Attribution : dto.Attribution;
            model.Currency = dto.currency;
            model.Balance = (Decimal)dto.Balance;
            model.Bankcardtype = dto.BankCardType;
            model.Cardtype = dto.CardType.IsNullOrEmptyOrWhiteSpace() ? model.Cardtype : dto.CardType;
            model.Cardno = dto.CardNo.IsNullOrEmptyOrWhiteSpace() ? model.Cardno : dto.CardNo;
            model.Phonenumber = dto.Phonenumber.IsNullOrEmptyOrWhiteSpace() ? model.Phonenumber : dto.Phonenumber;
            model.Accountstatus = dto.AccountStatus;
            model.Closeaccountdate = dto.CloseAccountDate;
            model.Agentname = dto.AgentName;
            model.Agentphone = dto.AgentPhone;
            model.Agentidentificationtype = dto.AgentIdentificationType;
            model.Agencycardno = dto.AgencyCardNo;
            model.Remark = dto.Remark;
            // An update keeps Createtime from the loaded row, while Modifier and Creator are
            // written as empty strings.
            if (isUpdate)
            {
                model.Modifytime = DateTime.Now;
                model.Modifier = "";
                DBContext.Add(model);
            }
            else
            {
                model.Createtime = model.Modifytime = DateTime.Now;
                model.Creator = "";
                DBContext.Add(model);

                // Only a newly inserted holder triggers the attribution sync; the cache refresh
                // below runs on both paths.
                _cacheBankCardAttributionStartable.SynchronizateCardAttribution();
            }

            cacheAccount.Update();
            // For a placeholder that was taken over, this is the placeholder's existing id.
            return model.Id;
        }

        /// <summary>
        /// 账户账号信息实体映射到Dto
        /// </summary>
        /// <param name="bankCardUserInfo"></param>
        /// <returns></returns>
        public BankCardUserInfoDto BankAccountInfoMapToDto(t_rs_bankcarduserinfo bankCardUserInfo)
        {
            // The method starts from an empty dto so that a null entity maps to an empty dto
            // rather than null.
            BankCardUserInfoDto dto = new BankCardUserInfoDto();
            if (bankCardUserInfo != null)
            {
                dto = AutoMapperHelper.MapTo<BankCardUserInfoDto>(bankCardUserInfo);
            }
            return dto;
        }

        /// <summary>
        /// 获取银行卡信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public BankCardDto GetBankCardInfo(string taskId, string targetId)
        {
            // An empty target id returns null without a query; taskId is not checked.
            if (string.IsNullOrEmpty(targetId))
            {
                return null;
            }
            BankCardDto dto = null;
            // Holder rows are joined when the card's number equals either their account or their
            // card number and they have a name. Several may match, and ordering by MODIFYTIME desc
            // puts the most recently modified holder first. The two subqueries list,
            // comma-separated, the ids and keys of persons linked to this card through 'ACCOUNT'
            // elements.
            var strSql = @"select 
                                        t.*,                                          
                                        t2.BANKNAME,
                                        t2.ACCOUNTNAME,
                                        (select  GROUP_CONCAT(p.id )  from t_rs_bankcard t
                                            left join t_rs_person_element b on b.elementtype='ACCOUNT' and t.id=b.elementid 
                                            left join t_rs_person p on b.personid=p.id
                                            where t.id=@targetId and t.taskid=@taskId
                                            ) PersonID,
                                            (select  GROUP_CONCAT(p.pkey )  from t_rs_bankcard t
                                            left join t_rs_person_element b on b.elementtype='ACCOUNT' and t.id=b.elementid 
                                            left join t_rs_person p on b.personid=p.id
                                            where t.id=@targetId and t.taskid=@taskId
                                            ) BankCardUser
                                        from t_rs_bankcard t
                                        left join t_rs_bankcarduserinfo t2 on (t.ACCOUNTNUMBER=t2.ACCOUNT or t.ACCOUNTNUMBER=t2.bankcardnumber ) and t2.ACCOUNTNAME<>''
                                        where t.taskid=@taskId and t.Id=@targetId 
                                        order by t2.MODIFYTIME desc ";
            List<BankCardDto> modelList = DBContext.SqlDapper.GetModelList<BankCardDto>(strSql, new { targetId, taskId });
            if (modelList != null && modelList.Count > 0)
            {
                // Only the first row is kept; with no rows the result is null.
                dto = modelList[0];
            }
            return dto;
        }

        /// <summary>
        /// 根据银行卡号获取银行卡信息
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="bankCardNO"></param>
        /// <returns></returns>
        public BankCardDto GetBankCardInfoByNO(string taskID, string bankCardNO)
        {
            if (string.IsNullOrEmpty(bankCardNO))
                return null;

            // The cache holder's card number and account are added to the search list, so the card
            // is found under either form. For input C1 whose holder has account A1 and card number
            // C1, Distinct leaves C1 and A1.
            var bankUser = cacheAccount.GetBankCardUserInfoDto(bankCardNO, "");
            List<string> lst = new List<string>() { bankCardNO };
            if (bankUser != null)
            {
                lst.Add(bankUser.BankCardNumber);
                lst.Add(bankUser.Account);
            }
            // 去重
            lst =  lst.Distinct().ToList();

            BankCardDto dto = null;
            // PersonID and BankCardUser collect persons over every card in the task whose number
            // is in the list, so each returned row carries the same values. The row whose named
            // holder was modified most recently comes first.
            List<BankCardDto> modelList = DBContext.SqlDapper.GetModelList<BankCardDto>(@"select 
                                                                                t.*,
                                                                                t2.BANKNAME,
                                                                                t2.ACCOUNTNAME,
                                                                                t2.Attribution,
                                                                                t2.ACCOUNTSTATUS,
                                                                                t2.Bankcardtype,
                                                                                t2.CARDNO,
                                                                                t2.ACCOUNTSTATUS,
                                                                                (select  GROUP_CONCAT(p.id )  from t_rs_bankcard t
                                                                                    left join t_rs_person_element b on b.elementtype='ACCOUNT' and t.id=b.elementid 
                                                                                    left join t_rs_person p on b.personid=p.id
                                                                                    where t.ACCOUNTNUMBER in @lst and t.taskid=@taskID
                                                                                  ) PersonID,
                                                                                 (select  GROUP_CONCAT(p.pkey )  from t_rs_bankcard t
                                                                                    left join t_rs_person_element b on b.elementtype='ACCOUNT' and t.id=b.elementid 
                                                                                    left join t_rs_person p on b.personid=p.id
                                                                                    where t.ACCOUNTNUMBER in @lst and t.taskid=@taskID
                                                                                  ) BankCardUser
                                                                                from t_rs_bankcard t
                                                                                left join t_rs_bankcarduserinfo t2 on (t.ACCOUNTNUMBER=t2.ACCOUNT or t.ACCOUNTNUMBER=t2.bankcardnumber ) and t2.ACCOUNTNAME<>''
                                                                                where t.taskid=@taskID and t.ACCOUNTNUMBER in @lst 
                                                                                order by t2.MODIFYTIME desc ",
                                                                                                                              new { lst = lst.ToArray(),
                                                                                           taskID });
            if (modelList != null && modelList.Count > 0)
            {
                // Only that first row is returned; no match gives null.
                dto = modelList[0];
            }
            return dto;
        }

        /// <summary>
        /// 得到银行卡列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardList(List<string> list)
        {
            // Each card gets the persons linked to it through 'ACCOUNT' elements. Of the holder
            // rows matching a card, one is joined: a named one first, then the latest modified.
            return DBContext.SqlDapper.GetModelList<BankCardDto>(@"select 
                                    t.Id,
                                    t.TaskId,
                                    t.ACCOUNTNUMBER,                 
                                    t.ISFOLLOW,                       
                                    t.IsManual,
                                    t.Remark,
									(select  GROUP_CONCAT(person.id )  from t_rs_bankcard t2
                                    left join t_rs_person_element element on element.elementtype='ACCOUNT' and t2.id=element.elementid 
                                    left join t_rs_person person on element.personid=person.id
                                            where t2.id=t.id) PersonID,
                                    bankcarduser.BANKNAME,
									bankcarduser.ACCOUNTNAME,										 
									(select  GROUP_CONCAT(person.pkey )  from t_rs_bankcard t2
									left join t_rs_person_element element on element.elementtype='ACCOUNT' and t2.id=element.elementid 
                                    left join t_rs_person person on element.personid=person.id
										where t2.id=t.id) BankCardUser
                                    from t_rs_bankcard t
									LEFT JOIN t_rs_bankcarduserinfo bankcarduser on bankcarduser.Id=(select u.Id from t_rs_bankcarduserinfo u where u.ACCOUNT=t.ACCOUNTNUMBER or u.BANKCARDNUMBER=t.ACCOUNTNUMBER order by u.ACCOUNTNAME<>'' desc, u.MODIFYTIME desc limit 1)
                                            where t.id in @ids", new { ids = list.ToArray() });
        }

        /// <summary>
        /// 根据银行卡信息获取银行卡列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="cardNos"></param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardListByCardNos(string taskId, List<string> cardNos)
        {
            // A null list returns an empty list, whereas GetBankCardByAccountNumber returns null
            // for empty input.
            if (cardNos == null)
            {
                return new List<BankCardDto>();
            }

            List<string> lst = new List<string>();
            lst.AddRange(cardNos);
            // Each given number is extended with its cached holder's card number and account and
            // then deduplicated, as in GetBankCardInfoByNO.
            foreach (string str in cardNos)
            {
                var bankUser = cacheAccount.GetBankCardUserInfoDto(str, "");
                if (bankUser != null)
                {
                    lst.Add(bankUser.BankCardNumber);
                    lst.Add(bankUser.Account);
                }
            }
            lst = lst.Distinct().ToList();
            // The holder name comes from one row per ACCOUNT. GROUP_CONCAT orders that account's
            // ids by MODIFYTIME desc and SUBSTRING_INDEX keeps the first one, so ids x (modified
            // later) and y give 'x,y' and then x. This join matches on ACCOUNT only, not the card
            // number column, and applies no name filter. Persons are collected over all cards in
            // the task with the same number.
            return DBContext.SqlDapper.GetModelList<BankCardDto>(@"select 
                                                                                c.Id,
                                                                                c.TaskId,
                                                                                c.ISFOLLOW,   
        (select  GROUP_CONCAT(p.id )  from t_rs_bankcard t
        left join t_rs_person_element b on b.elementtype='Account' and t.id=b.elementid 
        left join t_rs_person p on b.personid=p.id
        where t.AccountNumber=c.AccountNumber and t.taskid=@taskId) PersonID,
                                                                                c.IsManual,
                                                                                c.Remark,
                                                                                c.AccountNumber,
        (select  GROUP_CONCAT(p.pkey )  from t_rs_bankcard t
        left join t_rs_person_element b on b.elementtype='Account' and t.id=b.elementid 
        left join t_rs_person p on b.personid=p.id
        where t.AccountNumber=c.AccountNumber and t.taskid=@taskId) BankCardUser,
                                                                                c.Icon,
                                                                                bu.ACCOUNTNAME
                                                                                from t_rs_bankcard c
left join ( select * from t_rs_bankcarduserinfo where id in (
																select SUBSTRING_INDEX(GROUP_CONCAT(id ORDER BY MODIFYTIME desc), ',', 1) from t_rs_bankcarduserinfo a
																	group by ACCOUNT) ) bu on bu.ACCOUNT=c.ACCOUNTNUMBER
                                                                                where c.taskid=@taskId and c.AccountNumber in @lst", new { taskId, lst = lst.ToArray() });
        }

        /// <summary>
        /// 根据task获取银行卡列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<BankCardDto> GetTaskBankCardList(string taskId)
        {
            // Person id and name come from the view v_t_rs_bankcardpersonid, matched on card
            // number and task; a card without a view row gets nulls.
            var list = DBContext.SqlDapper.GetModelList<BankCardDto>(@"select 
                                                                                c.Id,
                                                                                c.TaskId,
                                                                                c.ISFOLLOW,   
        v.`personid` AS PersonID,
                                                                                c.IsManual,
                                                                                c.Remark,
                                                                                c.AccountNumber,
        v.`name` AS BankCardUser,
                                                                                c.Icon
                                                                                from t_rs_bankcard c
        LEFT JOIN v_t_rs_bankcardpersonid v ON c.`ACCOUNTNUMBER`= v.`elementvalue` AND c.`TASKID` = v.`taskid`
      
                                                                                where c.taskid=@TaskId ", new { TaskId = taskId });

            // AccountName is filled from the holder cache with one lookup per card and stays null
            // when the cache has no holder.
            foreach (var bank in list)
            {
                bank.AccountName = cacheAccount.GetBankCardUserInfoDto(bank.AccountNumber, "")?.AccountName;
            }
            return list;
        }

        /// <summary>
        /// 根据银行账号得到银行卡列表
        /// </summary>
        /// <param name="accountList"></param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardByAccountNumber(List<string> accountList)
        {
            // Null or empty input returns null, not an empty list.
            if (accountList == null||!accountList.Any())
                return null;

            // Only the id, task id and number are selected, and cards from every task are
            // returned.
            string strSql = @"SELECT id,TASKID,ACCOUNTNUMBER from t_rs_bankcard where ACCOUNTNUMBER in @AccountNumber;";
            return DBContext.SqlDapper.GetModelList<BankCardDto>(strSql, new { AccountNumber = accountList });

        }

        /// <summary>
        /// 保存银行卡归属地
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string SaveBankAttribution(BankAttributionDto dto)
        {
            if (dto == null)
            {
                return string.Empty;
            }
            string id = dto.Id;
            // A blank id is replaced by a fresh Guid, but the Guid is stored on the dto only when
            // no row holds this attribution.
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
            }
            // Attribution acts as a unique key: a row holding it under another id is refused below.
            t_rs_bankcardattribution model = DBContext.SqlDapper.GetModel<t_rs_bankcardattribution>("SELECT * from t_rs_bankcardattribution s where s.Attribution = @Attribution ",new { dto.Attribution });
            bool isUpdate = true;

            if (model == null)
            {
                // A dto with an id edits its own row, even when its attribution changed.
                isUpdate = !string.IsNullOrEmpty(dto.Id);
                // Assigning the chosen id to the dto makes the mapping below carry it into the
                // entity.
                dto.Id = id;
            }
            // A new dto whose attribution is already taken has a null or empty id, which never
            // equals the stored id, so it is refused here as well.
            if (model != null && model.Id != dto.Id)
            {
                throw new Exception("号码已存在");
            }
            // The entity is rebuilt entirely from the dto, so an update overwrites every mapped
            // column with the dto's values; only the stored creation time is kept.
            model = AutoMapperHelper.MapTo<t_rs_bankcardattribution>(dto);

            if (!isUpdate)
            {
                // An insert sets both timestamps to the current time.
                model.CreateTime = DateTime.Now;
                model.ModifyTime = DateTime.Now;

                DBContext.Add(model);
            }
            else
            {
                // The creation time is read back from the stored row; if that id is not in the
                // table, the mapped entity's own value is used and the entity is still passed to
                // Update.
                model.CreateTime = (DBContext.FindByID<t_rs_bankcardattribution>(model.Id) ?? model).CreateTime;
                model.ModifyTime = DateTime.Now;


                DBContext.Update(model);
            }

            return model.Id;
        }

        /// <summary>
        /// 删除银行卡归属地
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteBankAttribution(string id)
        {
            string strSql = "DELETE from t_rs_bankcardattribution where id = @Id";

            // Returns whatever ExecuteCommand reports for the delete.
            return DBContext.SqlDapper.ExecuteCommand(strSql, new { Id = id });
        }

        /// <summary>
        /// 分页获取银行卡归属地列表
        /// </summary>
        /// <param name="key">默认查询属性:Attribution</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public BankAttriDto GetBankAttributionList(string key, int pageIndex, int pageSize)
        {
            BankAttriDto modelList = new BankAttriDto();
            if (pageSize <= 0)
            {
                return modelList;
            }

            int totalCount = 0;
            // The key is a prefix match, unlike the contains match of the holder list: 4401 finds
            // 440103 but not 14401.
            var p = new { Key = key + "%" };
            if (String.IsNullOrEmpty(key))
            {
                totalCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_bankcardattribution ");
            }
            else
            {
                totalCount = DBContext.SqlDapper.GetValue<int>("SELECT count(1) from t_rs_bankcardattribution s where s.Attribution like @Key ",p);
            }
            // TotalCount counts every match, not just the rows on this page.
            modelList.TotalCount = totalCount;
            modelList.bankAttrListDto = new List<BankAttributionDto>();
            string sqlWhere = string.Empty; ;
            if (!String.IsNullOrEmpty(key))
            { 
                    sqlWhere = " and (s.Attribution like @Key ) ";
            }
            // Rows run newest-modified first; page 0 with size 10 reads LIMIT 0,10.
            string strSql = $@"select * from t_rs_bankcardattribution s where 1=1 {sqlWhere}  order by ModifyTime desc  limit {pageIndex * pageSize},{pageSize}";
            List<t_rs_bankcardattribution> model = DBContext.SqlDapper.GetModelList<t_rs_bankcardattribution>(strSql, p);
            if (model != null && model.Count > 0)
            {
                modelList.bankAttrListDto.AddRange(model.Select(t => AutoMapperHelper.MapTo<BankAttributionDto>(t)));
            }
            return modelList;
        }

        /// <summary>
        /// 根据id获取银行卡归属地
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BankAttributionDto GetBankAttributionById(string id)
        {
            // Reads one attribution row by primary key and maps it straight to the dto that the
            // list and save methods also use.
            t_rs_bankcardattribution model = DBContext.FindByID<t_rs_bankcardattribution>(id);
            return AutoMapperHelper.MapTo<BankAttributionDto>(model);
        }

    }
}
