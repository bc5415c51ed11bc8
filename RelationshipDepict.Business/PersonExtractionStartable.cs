/*
 * Runs after a bank statement or call record import and turns a task's imported rows into people,
 * bank cards or phone numbers, plus the element rows that link a person to a number. Each public
 * handler reads task settings and the task's stored people, cards or phones and links. It then
 * passes its own lists or dictionaries into private helpers, which append an entity only when
 * neither this call nor the database already holds it. The collected entities are bulk-inserted,
 * and SQL updates then flag followed cards, phones or people. Start and Stop hold no logic.
 */
using Castle.Core;
using Castle.Windsor;
using Dapper;
using Dapper.Contrib.Extensions;
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IStartable))]  //程序启动就生成组件实例 
    public class PersonExtractionStartable : IStartable
    {
        /// <summary>
        /// Page size for the paged bulk inserts in the phone handler. For example, 120000 persons
        /// give Math.Ceiling(120000/50000.0)=3 inserts of 50000, 50000 and 20000 rows. The bank
        /// handler inserts each list in a single call without paging.
        /// </summary>
        private const int PAGESIZE = 50000;
        private RelationshipDepict.Data.IMysqlDb _dbContext;
        private CachePhoneUserInfo _cachePhoneUserInfo;
        /// <summary>
        /// Looked up by account number for the holder name. That name decides which person a card
        /// belongs to, both in the bank handler and in ExtractPerson.
        /// </summary>
        private CacheBankCardUserInfoStartable _cacheAccountUserInfo;
        private ICommonManager _commonManager;
        /// <summary>
        /// The Windsor container supplies all four dependencies, and they are kept for the life of
        /// the component.
        /// </summary>
        public PersonExtractionStartable(RelationshipDepict.Data.IMysqlDb dbContext, CachePhoneUserInfo cachePhoneUserInfo, CacheBankCardUserInfoStartable cacheAccountUserInfo,ICommonManager commonManager)
        {
            _dbContext = dbContext;
            _cachePhoneUserInfo = cachePhoneUserInfo;
            _cacheAccountUserInfo = cacheAccountUserInfo;
            _commonManager = commonManager;

        }
        public void Start()
        {
          
        }
        
        /// <summary>
        /// 关闭ioc组件
        /// </summary>
        public void Stop()
        {
            
        }
        #region 银行账单导入后处理
        /// <summary>
        /// 银行账单导入完后提取人员、目标账号、数据
        /// </summary>
        /// <param name="taskId">任务id</param>
        /// <param name="insertDic">导入成功字典数据</param>
        /// <param name="dtos">导入成功数据</param>
        /// <returns></returns>
        public List<string> BankBillExtractTargetInfoHandle(string taskId, Dictionary<int, List<string>> templateDic, Dictionary<string, string> insertDic, List<BankCardDetailsDto> dtos)
        {
            // Returns null without touching the database when nothing was imported. The method
            // also returns null when automatic target recognition is off, so null does not signal
            // failure.
            if (dtos == null || dtos.Count == 0)
            {
                return null;
            }
            //判断是否默认设置卡主为目标
            string setDefaultTargetSql = @"select `VALUE` from t_sys_setting where `KEY`='ISDEFAULTSETOWNERACCOUNTTOREALUSER'";
            // A missing row or an unparsable value leaves isDefaultTarget false, because
            // bool.TryParse sets its out value to false when it fails.
            string setDefaultTargetStr = _dbContext.SqlDapper.GetModelList<string>(setDefaultTargetSql).FirstOrDefault();
            bool isDefaultTarget = false;
            bool.TryParse(setDefaultTargetStr, out isDefaultTarget);
            //判断是否自动识别为卡主为目标
            string autoSetDefaultTargetSql = @"select `VALUE` from t_sys_setting where `KEY`='ISAUTODISTINGUISHTARGETCARD'";
            string autoSetDefaultTargetStr = _dbContext.SqlDapper.GetModelList<string>(autoSetDefaultTargetSql).FirstOrDefault();
            // Defaults to true only when the setting is absent or empty. A value that is present
            // but unparsable, such as "yes", makes TryParse write false, which turns automatic
            // follow marking off.
            bool isAutoTargetCard = true;
            if (!string.IsNullOrEmpty(autoSetDefaultTargetStr))
                bool.TryParse(autoSetDefaultTargetStr, out isAutoTargetCard);

            // plist gathers new persons, updatePersonList holds names of stored persons to flag,
            // pelist holds new person-account links, islist holds account numbers chosen as follow
            // targets, and banklist holds new cards. The helpers fill these and they are written
            // at the end.
            List<PersonDto> plist = new List<PersonDto>();
            List<string> updatePersonList = new List<string>();//用于判断是否需要更新
            List<PersonElementDto> pelist = new List<PersonElementDto>();
            List<string> islist = new List<string>();
            List<BankCardDto> banklist = new List<BankCardDto>();

            string personSql = "SELECT Id,Name from t_rs_person where TASKID = @TaskId;";
            var syspersonlist = _dbContext.SqlDapper.GetModelList<PersonSimpleDto>(personSql, new
            {
                TaskId = taskId
            });
            // Names of persons already stored for the task. ExtractPerson uses them to avoid
            // creating a stored person again and to queue that person for the follow update
            // instead.
            List<string> syspersonnamelist = syspersonlist.Select(t => t.Name).ToList();

            List<string> dynamicObj;
            // Each ImportNo batch is handled on its own, so target cards and persons are chosen
            // per batch from that batch's rows only.
            foreach (var obj in dtos.GroupBy(t => t.ImportNo).ToDictionary(T => T.Key, V => V).ToList())
            {
                //关注账号用于抽取人员
                Dictionary<string, string> followNamedic = new Dictionary<string, string>();
                //判断是否有关注账号
                templateDic.TryGetValue(1, out dynamicObj);
                // The values of template entry 1 are matched against the batch's ImportNo. A
                // missing or empty entry leaves followNamedic empty, so every batch takes the
                // first branch below.
                if (dynamicObj != null && dynamicObj.Any())
                {
                    followNamedic = dynamicObj.ToDictionary(K => K, V => V);
                }
                // Rows without a master account are left out. A batch whose rows all lack one
                // produces no person or target here, in either branch, though its rows still reach
                // the card loops further down.
                Dictionary<string, List<BankCardDetailsDto>> mastercardgroup = obj.Value.Where(t => !t.MasterAccount.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.MasterAccount)
                   .ToDictionary(K => K.Key, V => V.ToList());
                if (mastercardgroup != null && mastercardgroup.Count() > 0)
                {
                    //如果两个条件都不符合，那么将第一个卡为关注账号
                    if (dynamicObj == null || !followNamedic.ContainsKey(obj.Key))
                    {
                        // Every master account of the batch becomes a follow target, whether or
                        // not a person is created for it.
                        islist.AddRange(mastercardgroup.Keys);

                        #region 第一种设置方式，按卡的最后一笔交易时间，最后一笔交易时间的卡主名字为人员
                        // Applies only with the setting on. For each master account, the row with
                        // the latest TradeDate supplies the fallback name and the CardNo; of two
                        // rows, the later one is used.
                        if (isDefaultTarget)
                        {
                            foreach (var dtoitem in mastercardgroup)
                            {
                                var maxdto = dtoitem.Value.OrderByDescending(t => t.TradeDate).FirstOrDefault();
                                if (maxdto != null)
                                {
                                    ExtractPerson(taskId, plist, dtoitem.Key, syspersonnamelist, maxdto, updatePersonList);
                                }
                            }
                        }
                        #endregion
                    }
                    #region 第二种设置方式，按卡主中的名字出现最多的为卡主
                    else
                    {
                        //本方取得卡主户名出现最多的
                        var accountnamegroup = obj.Value.Where(t => !t.AccountName.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.AccountName).Select(t => new { n = t.Key, m = t.Count() });
                        //对方户名取得本方户名出现最多的
                        var otheraccountnamegroup = obj.Value.Where(t => !t.OtherAccountName.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.OtherAccountName).Select(t => new { n = t.Key, m = t.Count() });
                        //两个集合合并后对name再进行分组，count相加
                        var groupByCount = accountnamegroup.Concat(otheraccountnamegroup).GroupBy(t => t.n).Select(t => new { Key = t.Key, Number = t.Sum(p => p.m) }).OrderByDescending(t => t.Number).FirstOrDefault();

                        // Counts are summed per name across both sides. A name seen 3 times as
                        // AccountName and 2 times as OtherAccountName scores 5 and beats a name
                        // seen 4 times on one side. A batch with no names at all is skipped.
                        if (groupByCount == null)
                            continue;
                        string topname = groupByCount.Key;
                        // The top name's cards are its account numbers and bank card numbers on
                        // rows where it is AccountName, plus the counterpart account numbers on
                        // rows where it is OtherAccountName.
                        var bylist = obj.Value.Where(t => t.AccountName == topname);
                        var otherlist = obj.Value.Where(t => t.OtherAccountName == topname);

                        //取出两个账户拼接在一起去重过滤
                        var cardlist = bylist.Select(t => t.AccountNumber).Concat(otherlist.Select(t => t.OtherAccountNumber)).Concat(bylist.Select(t => t.BankCardNumber)).Where(t => !t.IsNullOrEmptyOrWhiteSpace()).Distinct();
                        // cardlist is a deferred query. It is enumerated here and again by
                        // FirstOrDefault below, and yields the same sequence each time.
                        islist.AddRange(cardlist);
                        //取出所有账号并取第一个抽取默认人员
                        string firstaccount = cardlist.FirstOrDefault();
                        // One person is extracted per batch, from the top name's first card and
                        // the first row that mentions that card on any side. topname is passed as
                        // the fallback name for when the cache has no holder name.
                        var firstdto = obj.Value.FirstOrDefault(t => t.AccountNumber == firstaccount || t.BankCardNumber == firstaccount || t.OtherAccountNumber == firstaccount);
                        if (firstdto != null)
                        {
                            ExtractPerson(taskId, plist, firstaccount, syspersonnamelist, firstdto, updatePersonList, topname);
                        }
                    }
                    #endregion

                }
            }
            //账号查询关联人员id
            string syscardSql = "SELECT Id,ACCOUNTNUMBER from t_rs_bankcard where TASKID = @TaskId;";
            // Cards and person-account links already stored for the task. The helper uses them to
            // reuse a stored card by its Id and to avoid adding a stored link again.
            var syscardlist = _dbContext.SqlDapper.GetModelList<BankCardSimpleDto>(syscardSql, new
            {
                TaskId = taskId
            });
            string syselementSql = "SELECT * from t_rs_person_element  where TASKID = @TaskId;";
            var syselementlist = _dbContext.SqlDapper.GetModelList<PersonElementDto>(syselementSql, new
            {
                TaskId = taskId
            });



            // Only rows whose Id is a key in insertDic produce cards and links, whereas the person
            // step above used all rows.
            List<BankCardDetailsDto> tempdtos = dtos.Where(t => insertDic.ContainsKey(t.Id)).ToList();

            //对卡主账号抽取人员
            foreach (var group in tempdtos.GroupBy(t => t.MasterAccount).ToDictionary(T => T, V => V).ToList())
            {
                // For each distinct master account, the person is found by the cached holder name.
                // When nothing matches, personId stays null and only the card is created.
                string personId = string.Empty;
                //查询是否已经存在该人员
                var onedto = group.Value.FirstOrDefault();
                //先校验卡的账户名称是否有缓存
                var cardname = _cacheAccountUserInfo.GetBankCardUserInfoDto(onedto.MasterAccount,"")?.AccountName;
                // Persons created in this call are searched before stored ones, because new
                // persons reach the database only at the bulk insert below.
                personId = plist.Where(t => t.Name == cardname).FirstOrDefault()?.Id;
                if (string.IsNullOrWhiteSpace(personId))
                {
                    personId = syspersonlist.Where(t => t.Name == cardname).FirstOrDefault()?.Id;
                }
                List<string> tlist = new List<string>();
                // A blank master account leaves tlist empty, so the helper call does nothing for
                // that group.
                if (!onedto.MasterAccount.IsNullOrEmptyOrWhiteSpace())
                {
                    tlist.Add(onedto.MasterAccount);
                }
                // The helper reads islist to set IsMaster, so the person step above must have
                // filled islist before this loop runs.
                ExtractBankCardAndElement(taskId, pelist, islist, banklist, personId, tlist, syscardlist, syselementlist);
            }
            //对对方账号抽取人员
            foreach (var otherGroup in tempdtos.GroupBy(t => t.OtherAccountNumber).ToDictionary(T => T, V => V).ToList())
            {
                // Counterpart accounts are resolved the same way. A counterpart is linked to a
                // person only when the cache knows its holder and that name matches a person.
                string personId = string.Empty;
                //查询是否已经存在该人员
                var onedto = otherGroup.Value.FirstOrDefault();
                //先校验卡的账户名称是否有缓存
                var cardname = _cacheAccountUserInfo.GetBankCardUserInfoDto(onedto.OtherAccountNumber, "")?.AccountName;
                personId = plist.Where(t => t.Name == cardname).FirstOrDefault()?.Id;
                if (string.IsNullOrWhiteSpace(personId))
                {
                    personId = syspersonlist.Where(t => t.Name == cardname).FirstOrDefault()?.Id;
                }
                List<string> tlist = new List<string>();
                if (!onedto.OtherAccountNumber.IsNullOrEmptyOrWhiteSpace())
                {
                    tlist.Add(onedto.OtherAccountNumber);
                }
                //根据账号查询关联关系
                ExtractBankCardAndElement(taskId, pelist, islist, banklist, personId, tlist, syscardlist, syselementlist);
            }

            //大批量数据插入mysql处理
            _dbContext.BulkInsert<t_rs_person>(AutoMapperHelper.MapToList<t_rs_person>(plist), typeof(t_rs_person).GetCustomAttributes(typeof(TableAttribute), false)[0] is TableAttribute ta ? ta.Name : null);

            // Table names are read from each entity's TableAttribute by reflection. Persons and
            // cards are inserted before the follow updates below, so those updates also reach rows
            // created in this call.
            _dbContext.BulkInsert<t_rs_bankcard>(AutoMapperHelper.MapToList<t_rs_bankcard>(banklist), typeof(t_rs_bankcard).GetCustomAttributes(typeof(TableAttribute), false)[0] is TableAttribute ta1 ? ta1.Name : null);

            //人员在抽取数据列表中可能存在重名，重复数据需要过滤，根据人员Id和唯一编码去重就可以了
            pelist = pelist.GroupBy(p => new { p.PersonId, p.ElementValue })
                .Select(C => C.First())
                .ToList();
            // Each link's ElementId points either to a card in banklist, inserted just above, or
            // to a stored card.
            _dbContext.BulkInsert<t_rs_person_element>(AutoMapperHelper.MapToList<t_rs_person_element>(pelist), typeof(t_rs_person_element).GetCustomAttributes(typeof(TableAttribute), false)[0] is TableAttribute ta2 ? ta2.Name : null);


            if (isAutoTargetCard)
            {
                // The joined string only tests whether islist has any entry. Dapper receives the
                // list itself and expands IN @Accounts into one parameter per account.
                string islistArr = string.Join("','", islist);
                if (!islistArr.IsNullOrEmpty())
                {
                    // Only cards of this task still at ISFOLLOW 0 change, so cards already at 1
                    // keep their MODIFYTIME.
                    _dbContext.SqlDapper.ExecuteCommand(@"update t_rs_bankcard set ISFOLLOW=1 ,MODIFYTIME=now() 
                                                        where ACCOUNTNUMBER in @Accounts
                                                        and ISFOLLOW = 0
                                                        and taskid=@TaskId ", new { Accounts = islist, TaskId = taskId });
                }
            }

            string updatePersonListArr = string.Join("','", updatePersonList);
            // updatePersonList holds names of stored persons met during extraction. They are
            // matched against PKEY, which ExtractPerson also sets to the name for new persons.
            if (!updatePersonListArr.IsNullOrEmpty())
            {
                _dbContext.SqlDapper.ExecuteCommand(@"update t_rs_person set ISFOLLOW=1 ,MODIFYTIME=now() 
                                                        where PKEY in @Pkeys
                                                        and ISFOLLOW = 0
                                                        and taskid=@TaskId ", new { Pkeys = updatePersonList, TaskId = taskId });
            }

            //抽取完人员以后，用卡查询户主名字，然后在关联关系里面搜索人员名称在bankcarduserinfo表查询卡号，把这个卡号设置给该人员的证件号
            string sql = @"UPDATE t_rs_person a , t_rs_bankcarduserinfo b set a.IDCARD = b.CARDNO  where  a.`NAME` = b.ACCOUNTNAME  and   IFNULL(a.IDCARD,'') ='' and b.CARDNO <>'';";
            // Copies CARDNO onto every person row whose IDCARD is null or empty and whose NAME
            // equals a card user's ACCOUNTNAME. The join is on name alone, and the statement has
            // no task condition.
            _dbContext.SqlDapper.ExecuteCommand(sql);


            // Accounts can repeat across batches. Repeats are removed only from the returned list;
            // the update above used islist as it was.
            return isAutoTargetCard ? islist.Distinct().ToList() : null;
        }

        /// <summary>
        /// 抽取账户与人员的信息,并把数据放置到list传出
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="personElementList">出参，人员与账户的要素</param>
        /// <param name="isfollowBankCardList">出参，关注账户的列表</param>
        /// <param name="bankCardList">出参，账户实体</param>
        /// <param name="personId">当前数据人员id</param>
        /// <param name="templist">要过滤的账号列表</param>
        /// <param name="simpleBankcardlist">缓存账户信息</param>
        /// <param name="syselementlist">人员要素表信息</param>
        private void ExtractBankCardAndElement(string TaskId, List<PersonElementDto> personElementList, List<string> isfollowBankCardList, List<BankCardDto> bankCardList, string personId,
            List<string> templist, List<BankCardSimpleDto> simpleBankcardlist, List<PersonElementDto> syselementlist)
        {

            // Each account is looked up first among cards created in this call, then among stored
            // cards. The branches below leave bcdto as the card from this call, a new card, or a
            // temporary object carrying the stored Id.
            foreach (var temp in templist)
            {
                BankCardDto bcdto = bankCardList.FirstOrDefault(p => p.TaskId == TaskId && p.AccountNumber == temp);
                var dto = simpleBankcardlist.Where(t => t.AccountNumber == temp)
                    .FirstOrDefault();

                // A new card is built only for a nonblank account found in neither place. IsMaster
                // is 1 when the account is already a follow target in islist.
                if (bcdto == null && !string.IsNullOrWhiteSpace(temp) && dto == null)
                {
                    bcdto = new BankCardDto();
                    bcdto.Id = Guid.NewGuid().ToString();
                    bcdto.TaskId = TaskId;
                    bcdto.IsFollow = 0;
                    bcdto.FollowTime = DateTime.Now;
                    bcdto.IsMaster = isfollowBankCardList.Contains(temp) ? 1 : 0;
                    bcdto.IsManual = 0;
                    bcdto.AccountNumber = temp;
                    bcdto.Createtime = DateTime.Now;
                    bcdto.Modifytime = DateTime.Now;
                    bankCardList.Add(bcdto);
                }
                else if (dto != null)
                {
                    // For a stored card, a temporary object holds only the stored Id and number so
                    // that a link can point at it. It is not added to bankCardList, so the card is
                    // not inserted again.
                    bcdto = new BankCardDto();
                    bcdto.Id = dto?.Id;
                    bcdto.AccountNumber = temp;
                }

                // The in-call check matches on the account value alone, so within one call an
                // account is linked to at most one person. The stored check also requires the same
                // person.
                PersonElementDto pedto = personElementList.FirstOrDefault(p => p.TaskId == TaskId && p.ElementValue == temp);

                PersonElementDto pedto2 = syselementlist.FirstOrDefault(t => t.TaskId == TaskId && t.PersonId == personId && t.ElementValue == temp);
                //判断人员是否存在卡的要素表中
                if (!string.IsNullOrWhiteSpace(personId))
                {
                    // A link is added only when both a person and a card Id are known. A blank
                    // account with no card leaves bcdto null, and nothing is added.
                    if (!string.IsNullOrWhiteSpace(bcdto?.Id) && pedto == null && pedto2 == null)
                    {
                        personElementList.Add(
                                    new PersonElementDto
                                    {
                                        Id = Guid.NewGuid().ToString(),
                                        TaskId = TaskId,
                                        PersonId = personId,
                                        ElementType = ElementTypeEnum.ACCOUNT.ToString(),
                                        IsArchives = 1,
                                        ElementTypeId = "7e1a06c3-30a7-11eb-bb11-309c236fc0be",
                                        ElementId = bcdto.Id,
                                        ElementValue = bcdto.AccountNumber,
                                        CreateTime = DateTime.Now,
                                        ModifyTime = DateTime.Now
                                    }
                                    );
                    }
                }
            }

        }

        /// <summary>
        /// 处理extractType抽取类型人员的信息
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="list">入参,实体集合</param>
        /// <param name="namelist">入参，源数据人员名称集合</param>
        /// <param name="model">导入成功的模型</param>
        private void ExtractPerson(string TaskId, List<PersonDto> list, string followBankCard, List<string> namelist, BankCardDetailsDto model, List<string> updatelist, string fxqName = "")
        {
            // The name is chosen in this order: the cached holder name of followBankCard, then
            // fxqName, then the row's AccountName. For example, no cache entry and fxqName "A"
            // give "A". Because list is searched by that name first, one call creates at most one
            // person per name.
            PersonDto dto = null;
            //先校验卡的账户名称是否有缓存
            var cardname = _cacheAccountUserInfo.GetBankCardUserInfoDto(followBankCard, "")?.AccountName;
            //发卷取卖卷人
            string checkname = cardname.IsNullOrEmptyOrWhiteSpace()? fxqName.IsNullOrEmptyOrWhiteSpace() ? model.AccountName : fxqName:cardname;
            dto = list.Where(t => t.Name == checkname).FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(followBankCard) && !checkname.IsNullOrEmptyOrWhiteSpace() && dto == null)
            {
                // A person is created only when the name is not among the stored persons. It takes
                // the row's CardNo as IDCard and its name as Pkey, and the return keeps it off
                // updatelist.
                if (namelist == null || namelist.Count() == 0 || !namelist.Contains(checkname))
                {
                    dto = new PersonDto();
                    dto.Id = Guid.NewGuid().ToString();
                    dto.TaskId = TaskId;
                    dto.IsFollow = (int)IsFollow.Follow;
                    dto.FollowTime = DateTime.Now;
                    dto.Gender = (int)GenderEnum.NotKnown;
                    dto.Name = checkname;
                    dto.Source = (int)EnExtractionSourceTypes.BankData;
                    dto.Pkey = dto.Name;
                    dto.IDCard = model.CardNo;
                    dto.Createtime = DateTime.Now;
                    dto.Modifytime = DateTime.Now;
                    list.Add(dto);
                    return;
                }
            }
            // A stored name is queued for the later PKEY follow update instead of being created. A
            // name created earlier in this call is not in namelist, so it is never queued.
            if (namelist.Contains(checkname) && updatelist != null)
            {
                updatelist.Add(checkname);
            }
        }


        #endregion

        #region 话单导入后处理

        /// <summary>
        /// 话单导入完后提取人员目标手机号数据
        /// </summary>
        /// <param name="taskId">任务id</param>
        /// <param name="inserDic">导入成功字典数据</param>
        /// <param name="dtos">导入成功数据</param>
        /// <returns></returns>
        public List<string> PhoneBillExtractTargetHandle(string taskId, Dictionary<string, string> inserDic, List<PhoneDetailsDto> dtos)
        {
            // Returns null for empty input. Otherwise it returns the distinct nonblank numbers of
            // all rows, even when person creation is off and nothing is written.
            if (dtos == null || dtos.Count == 0)
            {
                return null;
            }
            //根据配置是否生成人员
            string createPersonSql = @"select `VALUE` from t_sys_setting where `KEY`='IMPORTCREATEPERSONBYPHONE'";
            string createPersonStr = _dbContext.SqlDapper.GetModelList<string>(createPersonSql).FirstOrDefault();
            // An absent or empty setting keeps person creation on. An unparsable value turns it
            // off, since TryParse writes false when it fails. When creation is off, the method
            // only reads this setting and returns the numbers.
            bool isCreatePerson = true;
            if (!string.IsNullOrEmpty(createPersonStr))
                bool.TryParse(createPersonStr, out isCreatePerson);



            //字典存储对应的人员 避免重复
            Dictionary<string, PersonDto> personDic = new Dictionary<string, PersonDto>();
            //字典存储对应的导入数据要素关系 避免重复
            Dictionary<string, PersonElementDto> personelementDic = new Dictionary<string, PersonElementDto>();
            //存储提取到的号码
            List<string> findPhoneList = new List<string>();//用于判断是否需要更新
            //列表存储对应要插入的手机号实体 
            Dictionary<string, t_rs_phone> phonelist = new Dictionary<string, t_rs_phone>();
            // Collects person Ids resolved for own-side numbers. These persons are flagged as
            // followed after the inserts.
            List<string> followPhone = new List<string>();
            // The grouping covers all rows, not only inserted ones, and drops blank numbers, so
            // each key is a distinct number. findPhoneList and onlytPhoneList hold these keys.
            List<KeyValuePair<string, IGrouping<string, PhoneDetailsDto>>> group = dtos.Where(t => !t.PhoneNO.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.PhoneNO)
                .ToDictionary(T => T.Key, V => V).ToList();
            //对手机号进行分组抽取人员
            var dictphone = group.Select(t => t.Key);
            findPhoneList.AddRange(dictphone);
            // This set of own-side numbers is passed to the helper as the follow set.
            var onlytPhoneList = findPhoneList.ToDictionary(T => T, V => V);
            if (isCreatePerson)
            {
                //查询所有创建的人员
                string personSql = "SELECT Id, NAME from t_rs_person where TASKID = @TaskId;";
                var personlist = _dbContext.SqlDapper.GetModelList<PersonSimpleDto>(personSql, new
                {
                    TaskId = taskId
                });
                // Both dictionaries are keyed by name. The task's stored names must be distinct,
                // and for dictPersonList also non-null, or ToDictionary throws.
                var dictPersonList = personlist.ToDictionary(T => T.Name, V => V);
                var onlytPersonList = personlist.Where(t => !t.Name.IsNullOrEmptyOrWhiteSpace()).Select(t => t.Name).ToList().ToDictionary(T => T, V => V);

                foreach (var obj in group)
                {
                    //先获取手机号第一条数据 作为抽取基础数据
                    var first = obj.Value.FirstOrDefault();
                    //获取起始地基本信息
                    PersonDto dto = null;
                    //先校验手机号用户信息缓存
                    var rddto = _cachePhoneUserInfo.GetPhoneUserInfoDto(first.PhoneNO);
                    // A number with no cache entry or no cached name gives a null key, and
                    // Dictionary.TryGetValue throws on a null key. The catch logs the error and
                    // leaves dto null, and the name checks below then skip that number.
                    try
                    {
                        personDic.TryGetValue(rddto?.Name,out dto);
                    }
                    catch (Exception ex)
                    {

                        LogLocalFactory.LogError("数据入库后查询手机用户资料报错",ex);
                    }
                   
                    if (dto == null && onlytPhoneList.ContainsKey(first.PhoneNO))
                    {
                        if (rddto != null && !rddto.Name.IsNullOrEmptyOrWhiteSpace())
                        {
                            // A person is created only for a nonblank cached name that is not
                            // already stored. Because personDic is keyed by name, two numbers with
                            // the same owner share one new person: the second lookup finds it.
                            if (onlytPersonList==null|| onlytPersonList.Count() == 0 || !onlytPersonList.ContainsKey(rddto.Name))
                            {
                                dto = new PersonDto();
                                dto.Id = Guid.NewGuid().ToString();
                                dto.IsFollow = (int)IsFollow.Follow;
                                dto.FollowTime = DateTime.Now;
                                dto.TaskId = taskId;
                                dto.Gender = (int)GenderEnum.NotKnown;
                                dto.Name = rddto.Name;
                                dto.Source = (int)EnExtractionSourceTypes.PhoneData;
                                dto.Pkey = dto.Name;
                                dto.Createtime = DateTime.Now;
                                dto.Modifytime = DateTime.Now;
                                personDic.Add(dto.Name, dto);
                            }
                        }
                    }
                }

                //查找对应的手机号依次对手机号进行编辑等

                string syselementSql = "SELECT Id,Hm from t_rs_phone where TASKID = @TaskId;";
                var syselementlist = _dbContext.SqlDapper.GetModelList<PhoneSimpleDto>(syselementSql, new
                {
                    TaskId = taskId
                });
                // Stored numbers are keyed by Hm, so that a number already in the table is reused
                // by its Id instead of being inserted again.
                var dictElementList = syselementlist.ToDictionary(T => T.Hm, V => V);
                string phoneSql = "SELECT * from t_rs_person_element  where TASKID = @TaskId;";
                var syspersonelementlist = _dbContext.SqlDapper.GetModelList<PersonElementDto>(phoneSql, new
                {
                    TaskId = taskId
                });
                // Stored links are keyed by PersonId followed by ElementValue, so person "p1" and
                // number "138" give "p1138". Grouping first keeps ToDictionary from throwing on
                // duplicate stored links.
                var dictpersonElementList = syspersonelementlist.GroupBy(t => new { t.PersonId, t.ElementValue })
                    .ToDictionary(T => T.Key.PersonId + T.Key.ElementValue, V => V.FirstOrDefault());

                // Numbers and links are built only from inserted rows, whereas the persons above
                // came from all rows.
                List<PhoneDetailsDto> tempdtos = dtos.Where(t => inserDic.ContainsKey(t.Id)).ToList();
                //对起始地抽取人员
                var firstGroups = tempdtos.Where(t => !t.PhoneNO.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.PhoneNO).ToDictionary(T => T.Key, V => V);
                PersonDto syspersondto = null;
                PersonSimpleDto syspersonsame = null;
                foreach (var obj in firstGroups)
                {
                    string personId = string.Empty;
                    // The owner is found by cached name, first among persons created in this call,
                    // then among stored persons. Without a cached name both lookups are skipped,
                    // personId stays null, and only the number is recorded.
                    var linkname = _cachePhoneUserInfo.GetPhoneUserInfoDto(obj.Key)?.Name;
                    
                    syspersondto = null;
                    if (linkname != null)
                        personDic.TryGetValue(linkname, out syspersondto);
                    personId = syspersondto?.Id;
                    if (string.IsNullOrWhiteSpace(personId))
                    {
                        syspersonsame = null;
                        if (linkname != null)
                            dictPersonList.TryGetValue(linkname, out syspersonsame);
                        personId = syspersonsame?.Id;
                    }

                    //抽取关系
                    PhoneExtractionPersonAndElement(taskId, personelementDic, isfollowPhoneDic: onlytPhoneList, phonelist, simplephoneDic: dictElementList, phoneNum: obj.Key, personId: personId, dictpersonElementList);
                    // Only own-side numbers mark their person for following. Counterpart numbers
                    // below add numbers and links but never flag a person.
                    if(!personId.IsNullOrEmptyOrWhiteSpace())
                        followPhone.Add(personId);
                }

                //对对方号进行抽取人员
                var otherFirstGroups = tempdtos.Where(t => !t.OtherPhoneNO.IsNullOrEmptyOrWhiteSpace()).GroupBy(t => t.OtherPhoneNO).ToDictionary(T => T.Key, V => V);
                foreach (var otherObj in otherFirstGroups)
                {
                    string personId = string.Empty;
                    var linkname = _cachePhoneUserInfo.GetPhoneUserInfoDto(otherObj.Key)?.Name;
                    syspersondto = null;
                    if (linkname != null)
                        personDic.TryGetValue(linkname, out syspersondto);
                    personId = syspersondto?.Id;
                    if (string.IsNullOrWhiteSpace(personId))
                    {
                        syspersonsame = null;
                        if (linkname != null)
                            dictPersonList.TryGetValue(linkname, out syspersonsame);
                        personId = syspersonsame?.Id;
                    }
                    //抽取关系
                    PhoneExtractionPersonAndElement(taskId, personelementDic, isfollowPhoneDic: onlytPhoneList,
                        phonelist,simplephoneDic: dictElementList, phoneNum: otherObj.Key, personId: personId, dictpersonElementList);

                }

                //插入人员处理
                int personpage = (int)Math.Ceiling(personDic.Count / (PAGESIZE * 1.0));
                // Persons, then numbers, then links are written in pages of PAGESIZE. An empty
                // collection gives zero pages and no insert.
                var persontablename = _dbContext.GetTableName<t_rs_person>();
                for (int i = 0; i < personpage; i++)
                {
                    var personInsert = personDic.Values.Skip(i * PAGESIZE).Take(PAGESIZE).ToList();
                    var persondataTable = AutoMapperHelper.MapToList<t_rs_person>(personInsert);
                    _dbContext.BulkInsert<t_rs_person>(persondataTable, persontablename);
                }
                //插入手机号
                int phonepage = (int)Math.Ceiling(phonelist.Count / (PAGESIZE * 1.0));
                var phonetablename = _dbContext.GetTableName<t_rs_phone>();
                for (int i = 0; i < phonepage; i++)
                {
                    var phoneInsert = phonelist.Values.Skip(i * PAGESIZE).Take(PAGESIZE).ToList();
                    var phonedataTable = AutoMapperHelper.MapToList<t_rs_phone>(phoneInsert);
                    _dbContext.BulkInsert<t_rs_phone>(phonedataTable, phonetablename);
                }
                //插入人员要素关系
                int pelepage = (int)Math.Ceiling(personelementDic.Count / (PAGESIZE * 1.0));
                var peletablename = _dbContext.GetTableName<t_rs_person_element>();
                for (int i = 0; i < pelepage; i++)
                {
                    var peleInsert = personelementDic.Values.Skip(i * PAGESIZE).Take(PAGESIZE).ToList();
                    var peledataTable = AutoMapperHelper.MapToList<t_rs_person_element>(peleInsert);
                    _dbContext.BulkInsert<t_rs_person_element>(peledataTable, peletablename);
                }
                // Numbers are flagged in chunks of 2000, so 4500 numbers give 3 updates of 2000,
                // 2000 and 500. Only rows of this task still at ISFOLLOW 0 change.
                int findphonepage = (int)Math.Ceiling(findPhoneList.Count / (2000 * 1.0));
                for (int i = 0; i < findphonepage; i++)
                {
                    var findPhoneInsert = findPhoneList.Skip(i * 2000).Take(2000).ToList();
                    var findPhoneTemp = string.Join("','", findPhoneInsert);
                    if (!findPhoneTemp.IsNullOrEmpty())
                    {
                        _dbContext.SqlDapper.ExecuteCommand(@"update t_rs_phone set ISFOLLOW=1 ,MODIFYTIME=now() 
                                                        where hm in @Phones
                                                        and ISFOLLOW = 0
                                                        and taskid=@TaskId  ", new { Phones = findPhoneInsert, TaskId = taskId });
                    }
                }
                // The person Ids use the same chunking. Ids may repeat when several numbers share
                // an owner, and repeats in an IN list do not change the result. This update sets
                // FOLLOWTIME rather than MODIFYTIME.
                int followpage = (int)Math.Ceiling(followPhone.Count / (2000 * 1.0));
                for (int i = 0; i < followpage; i++)
                {
                    var followPlist = followPhone.Skip(i * 2000).Take(2000).ToList();
                    var plistTemp = string.Join("','", followPlist);
                    if (!plistTemp.IsNullOrEmpty())
                    {
                        _dbContext.SqlDapper.ExecuteCommand(@"update t_rs_person set ISFOLLOW=1 ,FOLLOWTIME=now() 
                                                        where id in @Ids
                                                        and ISFOLLOW = 0
                                                        and taskid=@TaskId  ", new { Ids = followPlist, TaskId = taskId });
                    }
                }
                // Numbers of this task whose ICON is the empty string get HMTYPE and ICON from the
                // database functions PHONETYPE and PHONEICON. Rows whose ICON is NULL do not match
                // ICON=''.
                _dbContext.SqlDapper.ExecuteCommand(@"update t_rs_phone a set
                                                             a.HMTYPE=PHONETYPE(a.HM),a.ICON=PHONEICON(a.HM)
                                                            where  a.taskid=@TaskId and   a.ICON='' ", new { TaskId = taskId });
            }
            return findPhoneList;
        }
        /// <summary>
        /// 抽取人员与电话的信息
        /// </summary>
        /// <param name="TaskId"></param>
        /// <param name="personElementDic">人员与手机号码要素集合</param>
        /// <param name="isfollowPhoneDic">要过滤的手机号列表</param>
        /// <param name="phoneDic">手机号码实体集合</param>
        /// <param name="simplephoneDic">系统已有手机号列表</param>
        /// <param name="phoneNum">要抽取的手机号</param>
        /// <param name="personId">抽取的人员id</param>
        /// <param name="syselementDic">系统人员与手机关系列表</param>
        private void PhoneExtractionPersonAndElement(string TaskId, Dictionary<string, PersonElementDto> personElementDic, Dictionary<string, string> isfollowPhoneDic, Dictionary<string, t_rs_phone> phoneDic,
            Dictionary<string, PhoneSimpleDto> simplephoneDic, string phoneNum, string personId, Dictionary<string, PersonElementDto> syselementDic)
        {

            // The number is looked up first among numbers created in this call, then among stored
            // numbers. Callers pass only nonblank numbers, so one of the branches below always
            // leaves editphone set.
            t_rs_phone editphone = null;
            phoneDic.TryGetValue(phoneNum, out editphone);
            PhoneSimpleDto simplephonedto = null;
            simplephoneDic.TryGetValue(phoneNum, out simplephonedto);
            //判断是否存在该手机号加入电话列表
            if (editphone == null && !string.IsNullOrWhiteSpace(phoneNum)
                && simplephonedto == null)
            {
                editphone = new t_rs_phone();
                editphone.Taskid = TaskId;
                // Isfollow is 1 when the number appears as an own-side number, so a counterpart
                // number that is also someone's own number is created as followed.
                editphone.Isfollow = isfollowPhoneDic.ContainsKey(phoneNum) ? (byte)1 : (byte)0;
                editphone.Createtime = DateTime.Now;
                editphone.Modifytime = DateTime.Now;
                editphone.Hm = phoneNum;
                phoneDic.Add(phoneNum, editphone);
            }
            //如果手机号和人员已存在要素表中则不添加热至要素表中
            else if (simplephonedto != null)
            {
                // For a stored number, a temporary object holds its stored Id so that a link can
                // reference it. It is not put into phoneDic, so it is not inserted again.
                editphone = new t_rs_phone();
                editphone.Id = simplephonedto?.Id;
                editphone.Hm = phoneNum;
            }

            PersonElementDto pedto = null;
            personElementDic.TryGetValue(phoneNum, out pedto);
            PersonElementDto pedto2 = null;
            // temppe is the link key, made of the person Id followed by the number. It matches the
            // keys of syselementDic and of the entries added to personElementDic.
            string temppe = personId+phoneNum;
            syselementDic.TryGetValue(temppe, out pedto2);
            //判断人员是否存在手机的要素表中
            if (!string.IsNullOrWhiteSpace(personId))
            {
                // New numbers built above carry the Id their constructor (BaseInfo) gives them, so
                // they are linked as stored numbers are.
                if (!string.IsNullOrWhiteSpace(editphone.Id))
                {
                    // The ContainsKey check keeps Add from throwing when the same person and
                    // number appear on both the own side and the counterpart side within one call.
                    if (pedto == null && pedto2 == null && !personElementDic.ContainsKey(temppe))
                    {
                        personElementDic.Add(temppe, new PersonElementDto
                        {
                            Id = Guid.NewGuid().ToString(),
                            TaskId = TaskId,
                            PersonId = personId,
                            ElementType = ElementTypeEnum.PHONE.ToString(),
                            IsArchives = 1,
                            ElementTypeId = "795e40e0-30a7-11eb-bb11-309c236fc0be",
                            ElementId = editphone.Id,
                            ElementValue = editphone.Hm,
                            CreateTime = DateTime.Now,
                            ModifyTime = DateTime.Now
                        });
                    }
                }
            }
        }
        #endregion
    }

}
