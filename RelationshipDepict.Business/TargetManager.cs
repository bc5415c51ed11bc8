/*
 * Answers relationship and follow queries for one task over MySQL tables of persons, bank cards,
 * phones and WeChat accounts, and switches their follow flags on and off. The counterparty queries
 * build SQL text, optionally splice in filter fragments chosen from sentinel-valued arguments, and
 * pass it with bound task and number parameters to DBContext.SqlDapper.GetModelList, which maps
 * the rows onto DTOs. The user summaries first query followed numbers together with the person
 * keys linked to them. GroupByUser then folds those rows into one entry per person or likely user.
 * GetTargetObject gathers followed persons, companies, phones and cards from the data managers and
 * orders them by the t_rs_followsort rows that UpdateFollowSort rewrites, while the SetToTarget
 * methods also follow every person holding the number inside one BeginTransaction call.
 */
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 目标管理器
    /// </summary>
    [IocRegister(typeof(ITargetManager))]
    public class TargetManager : ITargetManager
    {
        /// <summary>
        /// The one database handle used everywhere here: SqlDapper runs the raw SQL strings and
        /// maps result columns to DTO properties by name, while FindAll and Add read and insert
        /// entity rows directly.
        /// </summary>
        IMysqlDb DBContext;
        IChartManager chartManager;
        /// <summary>
        /// Supplies the task's persons to GetTargetObject, which keeps only those whose IsFollow
        /// equals IsFollow.Follow before ordering them.
        /// </summary>
        IPersonManager personManager;
        /// <summary>
        /// Supplies the task's companies to GetTargetObject, filtered and ordered the same way as
        /// persons.
        /// </summary>
        ICompanyManager companyManager;
        /// <summary>
        /// Turns a list of followed phone row ids into PhoneDto details for GetTargetObject; it
        /// receives ids, not phone numbers.
        /// </summary>
        IPhoneDataManager phoneDataManager;
        /// <summary>
        /// Turns a list of followed bank card row ids into BankCardDto details; only the ids are
        /// passed, with no task id.
        /// </summary>
        IBankDataManager bankDataManager;
        /// <summary>
        /// Provides all bank and phone bill rows of a task as in-memory lists; the bank and phone
        /// user summaries use them to drop followed numbers that have no bill at all.
        /// </summary>
        CacheBillStartable cacheBill;

        /// <summary>
        /// The constructor only stores the injected collaborators and runs no query, so building
        /// the manager has no database cost.
        /// </summary>
        public TargetManager(IMysqlDb dbContext, IChartManager chartManager, IPersonManager personManager, ICompanyManager companyManager,
                             IPhoneDataManager phoneDataManager, IBankDataManager bankDataManager, CacheBillStartable cacheBill)
        {
            // The references are stored without null checks, so a missing dependency surfaces as a
            // NullReferenceException only when a method first uses it.
            this.DBContext = dbContext;
            this.chartManager = chartManager;
            this.personManager = personManager;
            this.companyManager = companyManager;
            this.phoneDataManager = phoneDataManager;
            this.bankDataManager = bankDataManager;
            this.cacheBill = cacheBill;
        }

        /// <summary>
        /// 获取银行卡用户小结吧
        /// </summary>
        /// <returns></returns>
        public List<AnalyCardUserDto> GetBankCardUsers(string taskId)
        {
            //查询关注的案化银行卡信息
            string searchsql = $@"select
                        t1.ACCOUNTNUMBER as BankCardNO,
                        group_concat( distinct t3.pkey) as PersonNameList  ,
                        t4.ACCOUNTNAME as MaybeUser
                        from t_rs_bankcard t1                        
                        left join t_rs_person_element t2 on t2.TASKID=t1.TASKID and t1.ACCOUNTNUMBER=t2.ELEMENTVALUE and t2.ELEMENTTYPE='ACCOUNT'  
                        left join t_rs_person t3 on t3.TASKID=t1.TASKID and t2.PERSONID=t3.Id 
                        left join (select ACCOUNT,bankcardnumber,SUBSTRING_INDEX(GROUP_CONCAT(ACCOUNTNAME ORDER BY MODIFYTIME desc), ',', 1) ACCOUNTNAME from t_rs_bankcarduserinfo a where ACCOUNTNAME <>''group by ACCOUNT,bankcardnumber) t4 on 
                        (t4.account=t1.ACCOUNTNUMBER or t4.bankcardnumber=t1.ACCOUNTNUMBER )
                        where t1.TASKID=@TaskId and t1.ISFOLLOW=1 
                        group by  t1.ACCOUNTNUMBER ";

            // Each row is one followed card of the task: its number, the comma-joined distinct
            // person keys linked through ACCOUNT elements (null when none), and as MaybeUser the
            // newest non-empty account name recorded for that number either as account or as card
            // number. The grouping by ACCOUNTNUMBER keeps one row per card even when several
            // persons or user-info rows match.
            List<BankCardUserDto> result = DBContext.SqlDapper.GetModelList<BankCardUserDto>(searchsql, new { TaskId = taskId }, true);

            // All bills of the task, read once and then indexed three ways below so that each
            // followed card needs only dictionary lookups instead of scanning the list.
            List<BankCardDetailsDto> bankcardDetails = cacheBill.GetTaskAllBANKBills(taskId);

            // Keyed by the bill's own account number; each value is the group of bills for that
            // key, though only the presence of the key is used below.
            Dictionary<string, IGrouping<string, BankCardDetailsDto>> accountNumberDictionary = bankcardDetails.GroupBy(t => t.AccountNumber).ToDictionary(T => T.Key, V => V);

            // Bills with a null BankCardNumber are skipped before grouping because ToDictionary
            // cannot take a null key.
            Dictionary<string, IGrouping<string, BankCardDetailsDto>> cardNumberDictionary = bankcardDetails.Where(t => t.BankCardNumber != null).GroupBy(t => t.BankCardNumber).ToDictionary(T => T.Key, V => V);

            // The counterpart side is indexed too, so a followed card counts as active even when
            // it only ever appears as the other party of a bill.
            Dictionary<string, IGrouping<string, BankCardDetailsDto>> otherNumberDictionary = bankcardDetails.Where(t => t.OtherAccountNumber != null).GroupBy(t => t.OtherAccountNumber).ToDictionary(T => T.Key, V => V);

            // Collects the followed cards that pass the bill check, in the order the query
            // returned them.
            List<BankCardUserDto> tempUsererList = new List<BankCardUserDto>();

            //过滤出查询有联单的用户
            foreach (var user in result)
            {
                // A card is kept when its number matches any of the three keys. For example, card
                // A that never has its own bill but appears as OtherAccountNumber in someone
                // else's bill still passes through otherNumberDictionary.
                if (accountNumberDictionary.ContainsKey(user.BankCardNO) || cardNumberDictionary.ContainsKey(user.BankCardNO) || otherNumberDictionary.ContainsKey(user.BankCardNO))
                {
                    // Kept rows keep all three query columns so GroupByUser can still choose
                    // between linked persons and the likely user.
                    tempUsererList.Add(user);
                }
            }


            // Special case: when exactly one card survives and its number is null, the caller gets
            // null instead of a list. Zero survivors do not take this branch and come back from
            // GroupByUser as an empty list.
            if (tempUsererList.Count == 1 && tempUsererList[0].BankCardNO == null)
            {
                return null;
            }

            // Each survivor becomes a (number, person key list, likely user) tuple, the common
            // shape that GroupByUser shares with the phone and WeChat summaries.
            return GroupByUser(taskId, tempUsererList.Select(t => Tuple.Create(t.BankCardNO, t.PersonNameList, t.MaybeUser)));

        }

        /// <summary>
        /// 获取某个银行卡的交易单数量
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="bankCardNO"></param>
        /// <returns></returns>
        public int GetBankCardDetailsCount(string taskID, string bankCardNO)
        {
            // Counts raw detail rows of the task where the card is either the master account or
            // the counterpart. No ISREPEAT condition is applied here, unlike the relation queries
            // below.
            string sql = "SELECT count(1) from t_rs_bankcarddetails t where t.TASKID=@TASKID and( t.MASTERACCOUNT=@ACCOUNTNUMBER or t.OTHERACCOUNTNUMBER=@OTHERACCOUNTNUMBER)";
            // The same number is bound to both parameters. A bill where both columns hold that
            // number is still counted once, because the OR matches a row at most once.
            var count = DBContext.SqlDapper.GetValue<int>(sql, new { TASKID = taskID, ACCOUNTNUMBER = bankCardNO, OTHERACCOUNTNUMBER = bankCardNO });
            return count;
        }

        /// <summary>
        /// 某个银行卡的交易人
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bankCardNO">银行卡账号</param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardListByBankCardRelation(string taskId, string bankCardNO)
        {
            // One row per counterpart of the card. The inner UNION ALL restates each non-repeat
            // bill from the card's side: as MASTERACCOUNT, direction 0 counts as incoming and 1 as
            // outgoing; as counterpart the two are swapped. So a bill from A with direction 1 to B
            // counts as outgoing for A and incoming for B. Bills whose two sides are equal come
            // only from the first branch. The counterpart card, its person keys, its newest
            // user-info row and its tag title are left-joined, so a row repeats once per matching
            // person or tag. TrandBalance keeps its sign.
            return DBContext.SqlDapper.GetModelList<BankCardDto>($@"
                            select 
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            -- IFNULL(bu.BANKCARDTYPE,4)  AS BANKCARDTYPE,
                            IFNULL(tag.TITLE,'空')  AS BankCardTagType,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            (tc.TrandInMoney-tc.TrandOutMoney) AS TrandBalance
                            from 
                            (
	                            select  ThisNO,OtherNO,COUNT(1) AS TradeNumber,
					                    MAX(TRADEDATE) AS LastTradeDate ,
					                    MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
					                    SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney 	                            
	                              FROM
                                (
		                                select MASTERACCOUNT AS ThisNO,OTHERACCOUNTNUMBER AS OtherNO,TRADEDIRECTION , TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney
                                        from t_rs_bankcarddetails 
		                                where MASTERACCOUNT=@BankCardNO and  TASKID=@TaskId and ISREPEAT=0
		                                UNION ALL
		                                select OTHERACCOUNTNUMBER AS ThisNO,MASTERACCOUNT AS OtherNO,TRADEDIRECTION,TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney		                                
		                                from t_rs_bankcarddetails 
		                                where OTHERACCOUNTNUMBER=@BankCardNO and  TASKID=@TaskId and ISREPEAT=0
                                            and OTHERACCOUNTNUMBER<>MASTERACCOUNT ##为了解决本端对端银行卡一致的问题
                                ) t 
                                group by ThisNO,OtherNO
                            ) tc
                            left join  (SELECT * FROM  t_rs_bankcard WHERE taskid=@TaskId )  b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE  AND  IFNULL(el.`ELEMENTID`,'') <>''
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join ( select * from t_rs_bankcarduserinfo where id in (
																select SUBSTRING_INDEX(GROUP_CONCAT(id ORDER BY MODIFYTIME desc), ',', 1) from t_rs_bankcarduserinfo a
																	group by ACCOUNT) ) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                             LEFT JOIN (SELECT a.TAGVALUE,B.TITLE FROM  t_rs_tag_aply a
		                    LEFT JOIN t_rs_tag_tile b ON a.TITLEID=b.ID AND a.TASKID=@TaskId WHERE IFNULL(b.`TITLE`,'') <>''
		                    ) tag ON b.`ACCOUNTNUMBER` = tag.TAGVALUE
                           -- where b.taskid=@TaskId 
                            order by tc.TradeNumber desc", new { TaskId = taskId, BankCardNO = bankCardNO }, true);
        }

        /// <summary>
        /// 某几个银行卡的交易人
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bankCardNOs"></param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardListByBankCardRelations(string taskId, List<string> bankCardNOs)
        {
            // The same aggregation for a list of cards. The interpolation inserts the literal text
            // @BankCardNOs, so both IN clauses refer to the BankCardNOs parameter that carries the
            // list. tc.ThisNO is returned so that callers can tell which listed card each row was
            // computed for. A bill between two listed cards appears under both of them, once from
            // each side. A counterpart absent from the task's t_rs_bankcard still yields a row,
            // with null card columns and the fixed placeholder tag title.
            return DBContext.SqlDapper.GetModelList<BankCardDto>($@"
                            select 
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            -- IFNULL(bu.BANKCARDTYPE,4)  AS BANKCARDTYPE,
                            IFNULL(tag.TITLE,'空')  AS BankCardTagType,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            tc.ThisNO,
                            (tc.TrandInMoney-tc.TrandOutMoney) AS TrandBalance
                            from 
                            (
	                            select  ThisNO,OtherNO,COUNT(1) AS TradeNumber,
					                    MAX(TRADEDATE) AS LastTradeDate ,
					                    MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
					                    SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney 	                            
	                              FROM
                                (
		                                select MASTERACCOUNT AS ThisNO,OTHERACCOUNTNUMBER AS OtherNO,TRADEDIRECTION , TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney
                                        from t_rs_bankcarddetails 
		                                where MASTERACCOUNT in {"@BankCardNOs"} and  TASKID = @TaskID and ISREPEAT=0
		                                UNION ALL
		                                select OTHERACCOUNTNUMBER AS ThisNO,MASTERACCOUNT AS OtherNO,TRADEDIRECTION,TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney		                                
		                                from t_rs_bankcarddetails 
		                                where OTHERACCOUNTNUMBER in {"@BankCardNOs"} and  TASKID= @TaskID and ISREPEAT=0
                                            and OTHERACCOUNTNUMBER<>MASTERACCOUNT ##为了解决本端对端银行卡一致的问题
                                ) t 
                                group by ThisNO,OtherNO
                            ) tc
                            left join  (SELECT * FROM  t_rs_bankcard WHERE taskid= @TaskID )  b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE  AND  IFNULL(el.`ELEMENTID`,'') <>''
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join ( select * from t_rs_bankcarduserinfo where id in (
																select SUBSTRING_INDEX(GROUP_CONCAT(id ORDER BY MODIFYTIME desc), ',', 1) from t_rs_bankcarduserinfo a
																	group by ACCOUNT) ) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                             LEFT JOIN (SELECT a.TAGVALUE,B.TITLE FROM  t_rs_tag_aply a
		                    LEFT JOIN t_rs_tag_tile b ON a.TITLEID=b.ID AND a.TASKID= @TaskID WHERE IFNULL(b.`TITLE`,'') <>''
		                    ) tag ON b.`ACCOUNTNUMBER` = tag.TAGVALUE
                           -- where b.taskid = @TaskID 
                            order by tc.TradeNumber desc", new { BankCardNOs = bankCardNOs, TaskID = taskId });
        }

        /// <summary>
        /// 某个银行卡的交易人,带上条件过滤
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bankCardNO"></param>
        /// <param name="beingDate"></param>
        /// <param name="endDate"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardListByBankCardRelationWithFilter(string taskId, string bankCardNO, 
                                                        DateTime beingDate, DateTime endDate,
                                                        decimal startCount, decimal endCount, int direction)
        {
            // Empty fragments add no condition. Each fragment below is appended only when its
            // argument differs from its sentinel value, and it is spliced into both UNION
            // branches.
            string inDateFilter = "";
            string inCountFilter = "";
            string directionFilter1 = "";
            string directionFilter2 = "";
            // DateTime.MinValue means no lower bound. Any other value is written into the SQL as a
            // quoted literal using DateTime's default ToString formatting.
            if (beingDate != DateTime.MinValue)
            {
                inDateFilter += $" and TRADEDATE>='{beingDate}'";
            }
            // The upper bound is inclusive and is compared against the full TRADEDATE value, time
            // of day included.
            if (endDate != DateTime.MinValue)
            {
                inDateFilter += $" and TRADEDATE<='{endDate}'";
            }
            // A startCount of zero or below means no minimum. Amount bounds are checked on each
            // single bill before aggregation, not on the summed totals.
            if (startCount > 0)
            {
                inCountFilter += $" and TRADEMONEY>={startCount}";
            }
            // The same rule applies to the maximum: zero or below disables it, so there is no way
            // to ask for bills of at most zero.
            if (endCount > 0)
            {
                inCountFilter += $" and TRADEMONEY<={endCount}";
            }
            // A direction of -1 or below keeps both directions. For 0 or 1, the first branch
            // filters on the value as given and the second on its flip, because the second branch
            // sees the bill from the counterpart's side. Direction 0 gives 1 in the second branch,
            // and direction 1 gives Math.Abs(0)=0. The effect is that 0 keeps money received by
            // the queried card and 1 keeps money it paid out.
            if (direction > -1)
            {
                directionFilter1 = $" AND TRADEDIRECTION={direction}";
                directionFilter2 = $" AND TRADEDIRECTION={Math.Abs(direction - 1)}";
            }

            // Differs from the unfiltered single-card query in three ways: the fragments are
            // spliced into both branches, TrandBalance is the absolute difference and so loses its
            // sign, and the queried number is echoed back as ThisNo through the bound parameter.
            string sql = $@"
                            select 
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            -- IFNULL(bu.BANKCARDTYPE,4)  AS BankCardTagType,
                            IFNULL(tag.TITLE,'空') AS BankCardTagType,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            ABS(tc.TrandInMoney-tc.TrandOutMoney)AS TrandBalance,@BankCardNO as ThisNo
                            from 
                            (
	                            select  ThisNO,OtherNO,COUNT(1) AS TradeNumber,
					                    MAX(TRADEDATE) AS LastTradeDate ,
					                    MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
					                    SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney 	                            
	                              FROM
                                (
		                                select MASTERACCOUNT AS ThisNO,OTHERACCOUNTNUMBER AS OtherNO,TRADEDIRECTION , TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney
                                        from t_rs_bankcarddetails 
		                                where MASTERACCOUNT=@BankCardNO and  TASKID=@TaskId and ISREPEAT=0 {inDateFilter} {inCountFilter} {directionFilter1}
		                                UNION ALL
		                                select OTHERACCOUNTNUMBER AS ThisNO,MASTERACCOUNT AS OtherNO,TRADEDIRECTION,TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney	                              
		                                from t_rs_bankcarddetails 
		                                where OTHERACCOUNTNUMBER=@BankCardNO and  TASKID=@TaskId and ISREPEAT=0 {inDateFilter} {inCountFilter} {directionFilter2}	  
                                            and OTHERACCOUNTNUMBER<>MASTERACCOUNT ##为了解决本端对端银行卡一致的问题
                                ) t
                                group by ThisNO,OtherNO
                            ) tc
                            left join  (SELECT * FROM  t_rs_bankcard WHERE taskid=@TaskId ) b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE  AND  IFNULL(el.`ELEMENTID`,'') <>''
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join ( select * from t_rs_bankcarduserinfo where id in (
																select SUBSTRING_INDEX(GROUP_CONCAT(id ORDER BY MODIFYTIME desc), ',', 1) from t_rs_bankcarduserinfo a
																	group by ACCOUNT) ) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                             LEFT JOIN (SELECT a.TAGVALUE,B.TITLE FROM  t_rs_tag_aply a
		                        LEFT JOIN t_rs_tag_tile b ON a.TITLEID=b.ID AND a.TASKID=@TaskId WHERE IFNULL(b.`TITLE`,'') <>''
		                    ) tag ON b.`ACCOUNTNUMBER` = tag.TAGVALUE
                            -- where b.taskid=@TaskId 
                            order by tc.TradeNumber desc";

            // Only TaskId and BankCardNO are bound parameters. The date, amount and direction
            // values travel inside the SQL text built above.
            return DBContext.SqlDapper.GetModelList<BankCardDto>(sql, new { TaskId = taskId, BankCardNO = bankCardNO }, true);
        }

        /// <summary>
        /// 某几个银行卡的交易人,带上条件过滤
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bankCardNOs"></param>
        /// <param name="beingDate"></param>
        /// <param name="endDate"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public List<BankCardDto> GetBankCardListByBankCardRelationsWithFilter(string taskId, List<string> bankCardNOs,
                                                        DateTime beingDate, DateTime endDate,
                                                        decimal startCount, decimal endCount, int direction)
        {
            // The filter fragments are built exactly as in the single-card filtered variant and
            // apply to every listed card alike.
            string inDateFilter = "";
            string inCountFilter = "";
            string directionFilter1 = "";
            string directionFilter2 = "";
            // A zero DateTime, the default for an unset value, counts as no bound.
            if (beingDate != DateTime.MinValue)
            {
                inDateFilter += $" and TRADEDATE>='{beingDate}'";
            }
            if (endDate != DateTime.MinValue)
            {
                inDateFilter += $" and TRADEDATE<='{endDate}'";
            }
            // Amount bounds again restrict single bills, so a counterpart with many small bills
            // can still show a large total.
            if (startCount > 0)
            {
                inCountFilter += $" and TRADEMONEY>={startCount}";
            }
            if (endCount > 0)
            {
                inCountFilter += $" and TRADEMONEY<={endCount}";
            }
            // The same flip is used for the second branch. With direction 0, a bill from listed
            // card A with direction 0 to listed card B passes as incoming under A but fails the
            // flipped test under B, so it is counted on one side only.
            if (direction > -1)
            {
                directionFilter1 = $" AND TRADEDIRECTION={direction}";
                directionFilter2 = $" AND TRADEDIRECTION={Math.Abs(direction - 1)}";
            }

            // ThisNO is taken from the aggregate itself here, so each row names the listed card it
            // belongs to rather than echoing a single parameter.
            string sql = $@"
                            select 
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            -- IFNULL(bu.BANKCARDTYPE,4)  AS BankCardTagType,
                            IFNULL(tag.TITLE,'空') AS BankCardTagType,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            ABS(tc.TrandInMoney-tc.TrandOutMoney)AS TrandBalance,ThisNO as ThisNo
                            from 
                            (
	                            select  ThisNO,OtherNO,COUNT(1) AS TradeNumber,
					                    MAX(TRADEDATE) AS LastTradeDate ,
					                    MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
					                    SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney 	                            
	                              FROM
                                (
		                                select MASTERACCOUNT AS ThisNO,OTHERACCOUNTNUMBER AS OtherNO,TRADEDIRECTION , TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney
                                        from t_rs_bankcarddetails 
		                                where MASTERACCOUNT in {"@BankCardNOs"} and  TASKID=@TaskID and ISREPEAT=0 {inDateFilter} {inCountFilter} {directionFilter1}
		                                UNION ALL
		                                select OTHERACCOUNTNUMBER AS ThisNO,MASTERACCOUNT AS OtherNO,TRADEDIRECTION,TRADEDATE,TRADEMONEY,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN 1 ELSE 0 END AS TrandInCount,
							                    CASE WHEN  TRADEDIRECTION = 1 THEN TRADEMONEY ELSE 0 END AS TrandInMoney,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN 1 ELSE 0 END AS TrandOutCount,
							                    CASE WHEN  TRADEDIRECTION = 0 THEN TRADEMONEY ELSE 0 END AS TrandOutMoney	                              
		                                from t_rs_bankcarddetails 
		                                where OTHERACCOUNTNUMBER in {"@BankCardNOs"} and  TASKID=@TaskID and ISREPEAT=0 {inDateFilter} {inCountFilter} {directionFilter2}	  
                                            and OTHERACCOUNTNUMBER<>MASTERACCOUNT ##为了解决本端对端银行卡一致的问题
                                ) t
                                group by ThisNO,OtherNO
                            ) tc
                            left join  (SELECT * FROM  t_rs_bankcard WHERE taskid=@TaskID ) b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE  AND  IFNULL(el.`ELEMENTID`,'') <>''
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join ( select * from t_rs_bankcarduserinfo where id in (
																select SUBSTRING_INDEX(GROUP_CONCAT(id ORDER BY MODIFYTIME desc), ',', 1) from t_rs_bankcarduserinfo a
																	group by ACCOUNT) ) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                             LEFT JOIN (SELECT a.TAGVALUE,B.TITLE FROM  t_rs_tag_aply a
		                        LEFT JOIN t_rs_tag_tile b ON a.TITLEID=b.ID AND a.TASKID=@TaskID WHERE IFNULL(b.`TITLE`,'') <>''
		                    ) tag ON b.`ACCOUNTNUMBER` = tag.TAGVALUE
                            -- where b.taskid=@TaskID 
                            order by tc.TradeNumber desc";

            // The list is bound as BankCardNOs, the parameter name written into both IN clauses,
            // alongside TaskID.
            return DBContext.SqlDapper.GetModelList<BankCardDto>(sql, new { BankCardNOs = bankCardNOs, TaskID = taskId }, true);
        }

        /// <summary>
        /// Lists the counterparts of every ACCOUNT element of one person. Each bill is joined to
        /// the person's account elements it touches; ThisNO is the person's account and OtherNO is
        /// the other side. Direction is read relative to the column that holds the person's
        /// account: ACCOUNTNUMBER with direction 0, or OTHERACCOUNTNUMBER with direction 1, counts
        /// as incoming, and the reverse cases count as outgoing. Bills with an empty counterpart or
        /// marked as repeats are dropped.
        /// </summary>
        public List<BankCardDto> GetBankCardListByPersonRelation(string taskId, string personId)
        {
            // Counterparts must exist in t_rs_bankcard (inner join), and the final WHERE keeps
            // only this task's cards. BANKCARDTYPE falls back to 4 without user info. Tags are
            // comma-joined content per card id. User info is the row at the newest MODIFYTIME per
            // ACCOUNT, and rows tied at that time are all joined. A bill between two accounts of
            // the same person matches once per element, so it is counted from both sides.
            return DBContext.SqlDapper.GetModelList<BankCardDto>($@"
                            select 
                            tc.thisno,        
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            IFNULL(bu.BANKCARDTYPE,4)  AS BANKCARDTYPE,
                            tag.TagString,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            ABS(tc.TrandInMoney-tc.TrandOutMoney)AS TrandBalance
                            from 
                            (
	                            select ThisNO,OtherNO,count(1) as TradeNumber,
                                MAX(TRADEDATE) AS LastTradeDate ,
                                MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
                                SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney FROM
                               (
		                            select case when ACCOUNTNUMBER=t3.ELEMENTVALUE then ACCOUNTNUMBER else OTHERACCOUNTNUMBER end as ThisNO, 
		                            case when OTHERACCOUNTNUMBER=t3.ELEMENTVALUE then ACCOUNTNUMBER else OTHERACCOUNTNUMBER end as OtherNO,
                                    t2.TRADEDATE,
		                            t2.TRADEDIRECTION,
		                            t2.TRADEMONEY,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN 1 ELSE 0 END AS TrandOutCount   ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN TRADEMONEY ELSE 0 END AS TrandOutMoney  ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0 ) THEN 1 ELSE 0 END AS TrandInCount ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0 ) THEN TRADEMONEY ELSE 0 END AS TrandInMoney
		                           from t_rs_bankcarddetails t2
		                            join t_rs_person_element t3 on t2.taskid=t3.taskid and (t2.ACCOUNTNUMBER=t3.ELEMENTVALUE or t2.OTHERACCOUNTNUMBER=t3.ELEMENTVALUE)
		                            where t2.TASKID=@TaskId and t2.OTHERACCOUNTNUMBER!='' and t2.ISREPEAT =0
		                            and t3.personid=@PersonId and t3.ELEMENTTYPE='ACCOUNT'
	                            ) t 
	                            group by ThisNO,OtherNO
                            ) tc
                            join t_rs_bankcard b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join (select t1.* from t_rs_bankcarduserinfo t1
                                JOIN(
                                select ACCOUNT,max(MODIFYTIME) as MODIFYTIME  from t_rs_bankcarduserinfo 
                                group by ACCOUNT
                                )t2 on t1.ACCOUNT=t2.ACCOUNT and t1.MODIFYTIME=t2.MODIFYTIME) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                            left join 
                            ( 
		                            select objectid , group_concat(content) as TagString from t_rs_objecttag where taskid=@TaskId
		                            group by objectid
                            ) tag on b.id=tag.objectid
                            where b.taskid=@TaskId 
                            order by tc.TradeNumber desc", new { TaskId = taskId, PersonId = personId }, true);
        }

        /// <summary>
        /// The same person view as GetBankCardListByPersonRelation, with date and amount bounds
        /// applied to each bill before grouping. It takes no direction and does not return thisno.
        /// </summary>
        public List<BankCardDto> GetBankCardListByPersonRelationWithFilter(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount)
        {
            // Both fragments stay empty unless a bound is given and are then appended to the inner
            // bill query.
            string inDateFilter = "";
            string inCountFilter = "";
            if (beingDate != DateTime.MinValue)
            {
                // Columns are prefixed with t2 because the fragment lands in the inner query,
                // where both the bill table t2 and the element table t3 are in scope.
                inDateFilter += $" and t2.TRADEDATE>='{beingDate}'";
            }
            if (endDate != DateTime.MinValue)
            {
                // An inclusive upper bound on the bill date; DateTime.MinValue leaves it out.
                inDateFilter += $" and t2.TRADEDATE<='{endDate}'";
            }
            if (startCount > 0)
            {
                // The minimum amount bounds single bills, not the per-counterpart sums.
                inCountFilter += $" and t2.TRADEMONEY>={startCount}";
            }
            if (endCount > 0)
            {
                // A maximum of zero or below leaves the amount unbounded from above.
                inCountFilter += $" and t2.TRADEMONEY<={endCount}";
            }
            // The fragments are appended after the element-type condition. As in the other
            // variants, only TaskId and PersonId are bound parameters.
            return DBContext.SqlDapper.GetModelList<BankCardDto>($@"
                            select 
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            IFNULL(bu.BANKCARDTYPE,4)  AS BANKCARDTYPE,
                            tag.TagString,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            ABS(tc.TrandInMoney-tc.TrandOutMoney)AS TrandBalance
                            from 
                            (
	                            select ThisNO,OtherNO,count(1) as TradeNumber,
                                MAX(TRADEDATE) AS LastTradeDate ,
                                MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
                                SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney FROM
                               (
		                            select case when ACCOUNTNUMBER=t3.ELEMENTVALUE then ACCOUNTNUMBER else OTHERACCOUNTNUMBER end as ThisNO, 
		                            case when OTHERACCOUNTNUMBER=t3.ELEMENTVALUE then ACCOUNTNUMBER else OTHERACCOUNTNUMBER end as OtherNO,
                                    t2.TRADEDATE,
		                            t2.TRADEDIRECTION,
		                            t2.TRADEMONEY,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN 1 ELSE 0 END AS TrandOutCount   ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN TRADEMONEY ELSE 0 END AS TrandOutMoney  ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0 ) THEN 1 ELSE 0 END AS TrandInCount ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0 ) THEN TRADEMONEY ELSE 0 END AS TrandInMoney
		   
		                            from t_rs_bankcarddetails t2
		                            join t_rs_person_element t3 on t2.taskid=t3.taskid and (t2.ACCOUNTNUMBER=t3.ELEMENTVALUE or t2.OTHERACCOUNTNUMBER=t3.ELEMENTVALUE)
		                            where t2.TASKID=@TaskId and t2.OTHERACCOUNTNUMBER!='' and t2.ISREPEAT =0
		                            and t3.personid=@PersonId and t3.ELEMENTTYPE='ACCOUNT' {inDateFilter} {inCountFilter}
	                            ) t 
	                            group by ThisNO,OtherNO
                            ) tc
                            join t_rs_bankcard b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join (select t1.* from t_rs_bankcarduserinfo t1
                                JOIN(
                                select ACCOUNT,max(MODIFYTIME) as MODIFYTIME  from t_rs_bankcarduserinfo 
                                group by ACCOUNT
                                )t2 on t1.ACCOUNT=t2.ACCOUNT and t1.MODIFYTIME=t2.MODIFYTIME) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                            left join 
                            ( 
		                            select objectid , group_concat(content) as TagString from t_rs_objecttag where taskid=@TaskId
		                            group by objectid
                            ) tag on b.id=tag.objectid
                            where b.taskid=@TaskId 
                            order by tc.TradeNumber desc", new { TaskId = taskId, PersonId = personId }, true);
        }

        /// <summary>
        /// A variant with direction. The inner select recomputes TRADEDIRECTION relative to the
        /// person: 1 when the person's account paid out and 0 when it received. It is wrapped in
        /// subquery A so that the recomputed column can be filtered before grouping.
        /// </summary>
        public List<BankCardDto> GetBankCardListByPersonRelationWithFilter2(string taskId, string personId, DateTime beingDate, DateTime endDate, decimal startCount, decimal endCount, int direction)
        {
            string inDateFilter = "";
            string inCountFilter = "";
            // Stays empty for direction -1 or below, which keeps bills in both directions.
            string directionFilter = "";
            if (beingDate != DateTime.MinValue)
            {
                // Date and amount fragments go into the innermost select on the raw t2 columns, as
                // in the filter without direction.
                inDateFilter += $" and t2.TRADEDATE>='{beingDate}'";
            }
            if (endDate != DateTime.MinValue)
            {
                inDateFilter += $" and t2.TRADEDATE<='{endDate}'";
            }
            if (startCount > 0)
            {
                inCountFilter += $" and t2.TRADEMONEY>={startCount}";
            }
            if (endCount > 0)
            {
                inCountFilter += $" and t2.TRADEMONEY<={endCount}";
            }
            // Direction 0 keeps bills received by the person's accounts, direction 1 keeps bills
            // they paid. The filter targets A.TRADEDIRECTION, the recomputed value, not the raw
            // bill column.
            if (direction > -1)
            {
                directionFilter = $" AND A.TRADEDIRECTION={direction}";
            }
            // WHERE 1=1 lets the direction fragment, which starts with AND, be appended whether or
            // not it is empty.
            string sql = $@"
                            select 
                            b.*,
                            p.pkey as BankCardUser,
                            p.Id as PersonID,
                            bu.ACCOUNTNAME,
                            tc.TradeNumber,
                            bu.BANKNAME,
                            IFNULL(bu.BANKCARDTYPE,4)  AS BANKCARDTYPE,
                            tag.TagString,
                            tc.LastTradeDate,
                            tc.FirstTradeDate,
                            tc.TrandInCount,
                            tc.TrandOutCount,
                            tc.TrandInMoney,
                            tc.TrandOutMoney,
                            ABS(tc.TrandInMoney-tc.TrandOutMoney)AS TrandBalance
                            from 
                            (
	                            select ThisNO,OtherNO,count(1) as TradeNumber,
                                MAX(TRADEDATE) AS LastTradeDate ,
                                MIN(TRADEDATE) AS FirstTradeDate,SUM(TrandInCount) AS TrandInCount,SUM(TrandOutCount) AS TrandOutCount,
                                SUM(TrandInMoney) AS TrandInMoney,SUM(TrandOutMoney)  AS TrandOutMoney FROM
                               (    SELECT * FROM (
		                            select case when ACCOUNTNUMBER=t3.ELEMENTVALUE then ACCOUNTNUMBER else OTHERACCOUNTNUMBER end as ThisNO, 
		                            case when OTHERACCOUNTNUMBER=t3.ELEMENTVALUE then ACCOUNTNUMBER else OTHERACCOUNTNUMBER end as OtherNO,
                                    t2.TRADEDATE,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN 1 ELSE 0 END  AS TRADEDIRECTION,
		                            t2.TRADEMONEY,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN 1 ELSE 0 END AS TrandOutCount   ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1 ) THEN TRADEMONEY ELSE 0 END AS TrandOutMoney  ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0 ) THEN 1 ELSE 0 END AS TrandInCount ,
		                            CASE WHEN (OTHERACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 1) OR (ACCOUNTNUMBER=t3.ELEMENTVALUE AND t2.TRADEDIRECTION = 0 ) THEN TRADEMONEY ELSE 0 END AS TrandInMoney
		   
		                            from t_rs_bankcarddetails t2
		                            join t_rs_person_element t3 on t2.taskid=t3.taskid and (t2.ACCOUNTNUMBER=t3.ELEMENTVALUE or t2.OTHERACCOUNTNUMBER=t3.ELEMENTVALUE)
		                            where t2.TASKID=@TaskId and t2.OTHERACCOUNTNUMBER!='' and t2.ISREPEAT =0
		                            and t3.personid=@PersonId and t3.ELEMENTTYPE='ACCOUNT' {inDateFilter} {inCountFilter}
	                             ) A WHERE 1=1  {directionFilter}	) t 
	                            group by ThisNO,OtherNO
                            ) tc
                            join t_rs_bankcard b on b.ACCOUNTNUMBER=tc.OtherNO
                            left join t_rs_person_element el on b.taskid=el.taskid and b.ACCOUNTNUMBER=el.ELEMENTVALUE
                            left join t_rs_person p on p.taskid=el.taskid and el.personid=p.id
                            left join (select t1.* from t_rs_bankcarduserinfo t1
                                JOIN(
                                select ACCOUNT,max(MODIFYTIME) as MODIFYTIME  from t_rs_bankcarduserinfo 
                                group by ACCOUNT
                                )t2 on t1.ACCOUNT=t2.ACCOUNT and t1.MODIFYTIME=t2.MODIFYTIME) bu on bu.ACCOUNT=b.ACCOUNTNUMBER
                            left join 
                            ( 
		                            select objectid , group_concat(content) as TagString from t_rs_objecttag where taskid=@TaskId
		                            group by objectid
                            ) tag on b.id=tag.objectid
                            where b.taskid=@TaskId 
                            order by tc.TradeNumber desc";
            // The result has the same columns as GetBankCardListByPersonRelationWithFilter, so
            // callers can switch between the two without changing their mapping.
            return DBContext.SqlDapper.GetModelList<BankCardDto>(sql, new { TaskId = taskId, PersonId = personId }, true);
        }

        /// <summary>
        /// 获取手机用户小结吧
        /// </summary>
        /// <returns></returns>
        public List<AnalyCardUserDto> GetPhoneUsers(string taskId)
        {
            //查询关注的手机信息
            string searchsql = $@"  select 
                                      t1.HM as Phone,
                                      group_concat( distinct t3.pkey) as PersonNameList  ,
                                      phonename as MaybeUser
                                      from t_rs_phone t1 
                                      left join t_rs_person_element t2 on t2.TASKID=t1.TASKID and t1.HM=t2.ELEMENTVALUE and t2.ELEMENTTYPE='PHONE'
                                      left join t_rs_person t3 on t3.TASKID=t1.TASKID and t2.PERSONID=t3.Id  
left join (select phone,SUBSTRING_INDEX(GROUP_CONCAT(name ORDER BY MODIFYTIME desc), ',', 1) phonename 
from t_rs_phoneuserinfo a where name <>''group by phone) t4 on 
( t4.phone=t1.hm )

                                      where t1.TASKID=@TaskId and t1.ISFOLLOW=1 
                                            group by  t1.HM";

            // One row per followed phone: its number, the comma-joined distinct person keys linked
            // by PHONE elements, and the newest non-empty name stored for that number as the
            // likely user.
            List<PhoneUserDto> result = DBContext.SqlDapper.GetModelList<PhoneUserDto>(searchsql, new { TaskId = taskId }, true);

            // All phone bills of the task. Both the calling number and the other number are
            // indexed below, so either side of a call counts as activity.
            List<PhoneDetailsDto> phoneDetails = cacheBill.GetTaskAllPhonBills(taskId);

            // Bills with a null PhoneNO are skipped because a dictionary key cannot be null.
            Dictionary<string, IGrouping<string, PhoneDetailsDto>> phoneNumberDictionary = phoneDetails.Where(t => t.PhoneNO != null).GroupBy(t => t.PhoneNO).ToDictionary(T => T.Key, V => V);

            // Counterpart numbers are indexed the same way, so a phone that was only ever called
            // still passes the check.
            Dictionary<string, IGrouping<string, PhoneDetailsDto>> otherNumberDictionary = phoneDetails.Where(t => t.OtherPhoneNO != null).GroupBy(t => t.OtherPhoneNO).ToDictionary(T => T.Key, V => V);

            // Collects the followed phones that appear in at least one bill, in query order.
            List<PhoneUserDto> tempUsererList = new List<PhoneUserDto>();

            //过滤出查询有联单的用户
            foreach (var user in result)
            {
                // The same keep rule as the bank summary: the number must be present as either
                // party of at least one bill.
                if (phoneNumberDictionary.ContainsKey(user.Phone) || otherNumberDictionary.ContainsKey(user.Phone))
                {
                    tempUsererList.Add(user);
                }
            }

            // Mirrors the bank summary: a lone survivor with a null phone yields null rather than
            // a list.
            if (tempUsererList.Count == 1 && tempUsererList[0].Phone == null)
            {
                return null;
            }

            // Phones go through the same grouping as bank cards, so both summaries return entries
            // of one shape.
            return GroupByUser(taskId, tempUsererList.Select(t => Tuple.Create(t.Phone, t.PersonNameList, t.MaybeUser)));
        }

        /// <summary>
        /// 按使用人归并号码(号码, 关联人员名列表, 可能使用人)：号码归到与其关联的每个人员名下(实际使用人)；
        /// 无关联人员的归到其可能使用人名下(非实际使用人)；两者都没有的归到无名一项(PersonName为空)
        /// </summary>
        private List<AnalyCardUserDto> GroupByUser(string taskId, IEnumerable<Tuple<string, string, string>> numbers)
        {
            // Every person of the task is loaded once, so names can be resolved to id, icon and
            // photo without a query per number.
            var persons = DBContext.SqlDapper.GetModelList<PersonDto>("select ID as Id, PKEY as Pkey, ICON as Icon, PHOTO as Photo from t_rs_person where TASKID=@TaskId", new { TaskId = taskId });
            // Entries are created only when a name is first seen, so the list ends up with one
            // entry per distinct name, including at most one nameless entry.
            var users = new List<AnalyCardUserDto>();
            // Each tuple holds the number as Item1, the comma-joined person keys as Item2 and the
            // likely user as Item3.
            foreach (var number in numbers)
            {
                // A null person list becomes empty and empty pieces are dropped, so "a,,b" gives
                // [a, b] and "" gives no names.
                var names = (number.Item2 ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // A number counts as used by its actual user only when at least one linked person
                // key exists.
                bool isActualUser = names.Count > 0;
                if (!isActualUser)
                {
                    // Without linked persons, the number falls back to the likely user. An empty
                    // or null likely user becomes a null name, which gathers all such numbers into
                    // one nameless entry.
                    names.Add(string.IsNullOrEmpty(number.Item3) ? null : number.Item3);
                }
                // A number with several linked persons is added to each of their entries, so it
                // can appear in more than one CardList.
                foreach (var name in names)
                {
                    // The lookup is linear over the entries built so far and compares names
                    // exactly, and null equals null for the nameless entry.
                    var user = users.FirstOrDefault(t => t.PersonName == name);
                    if (user == null)
                    {
                        // A new name is matched to a person by Pkey, taking the first match. A
                        // likely-user name that is not a person key leaves PersonId, icon and
                        // photo null.
                        var person = name == null ? null : persons.FirstOrDefault(t => t.Pkey == name);
                        // CardList starts empty and only grows; each card added records whether
                        // the name came from a linked person.
                        user = new AnalyCardUserDto { PersonName = name, PersonId = person?.Id, PersonIcon = person?.Icon, PersonPhoto = person?.Photo, CardList = new List<AnalyCardDto>() };
                        users.Add(user);
                    }
                    // Worked example: (N1, "A,B", X) adds N1 to A and to B as actual; (N2, null,
                    // "Y") adds N2 to Y as not actual; (N3, null, "") adds N3 to the null-named
                    // entry.
                    user.CardList.Add(new AnalyCardDto { Number = number.Item1, IsActualUser = isActualUser });
                }
            }
            // Entries keep the order in which their names were first met.
            return users;
        }

        /// <summary>
        /// 根据人员搜索手机
        /// </summary>
        /// <param name="personId"></param>
        /// <returns></returns>
        public List<PhoneDto> GetPhoneListByPersonRelation(string TaskId, string personId)
        {
            // Lists the counterparts of the enabled phones linked to the person by PHONE elements.
            // Each bill becomes a (counterpart, key, call date) row, where the key joins the
            // larger number, the smaller number and the call date. A call between A and B at time
            // T, recorded in both A's and B's bills, gives one key, and DISTINCT keeps a single
            // row. Calls are counted per counterpart with their first and last dates. Only
            // counterparts present in the task's t_rs_phone are returned, busiest first.
            return DBContext.SqlDapper.GetModelList<PhoneDto>($@"
                            select 
                                    t.Id,
                                    t.TaskId,
                                    t2.PersonID, -- 对端人员档案Id 有可能有多个会用逗号隔开 
                                    t.HM as PhoneNO,
                                    t2.Name as PhoneUser, -- 对端人员档案姓名 有可能有多个会用逗号隔开 
                                    -- t.OWNERSHIPPLACE as OwnershipPlace, -- 运营商
                                    t4.CallsNumber, -- 通话次数
                                    tag.TagString, -- 手机标签 
                                    po.PhoneOwnerString ,-- 可能使用人 有可能有多个会用逗号隔开 
                                    t.REMARK,
                                    t.IsFollow,
                                    t.HMTYPE,
                                    t.SF,
                                    t.CS,
                                    t4.lastcalldate,
                                    t4.firstcalldate,
                                    t.Icon
                                    from t_rs_phone t
                                    join
                                    (
                                      select PhoneNO,count(1) as CallsNumber,MAX(calldate) lastcalldate ,MIN(calldate) AS firstcalldate  from 
                                      (
                                          select distinct case when pd.PHONENO=p.hm then pd.OTHERPHONENO else pd.PHONENO end as PhoneNO
                                           ,CONCAT(greatest(pd.PhoneNO,pd.OtherPhoneNO),least(pd.PhoneNO,pd.OtherPhoneNO),pd.CallDate) Hash 
                                            ,pd.calldate
                                           from t_rs_phone p
                                          join 
                                          t_rs_phonedetails pd on p.taskid=pd.taskid  and (p.hm=pd.PHONENO or p.hm=pd.OTHERPHONENO)
                                           where p.taskid=@TaskId and p.isenabled=1
                                                    and p.hm in (select elementvalue  from t_rs_person_element 
                                                                        where elementtype='PHONE' 
                                                                            and  personid=@PersonId)
                                        ) t group by t.PhoneNO
                                    ) t4 on t.hm=t4.PhoneNO
                                    left join v_t_rs_phonepersonid t2 on t2.taskid=t.taskid and t.hm=t2.elementvalue -- 人员与手机关联表
                                    left join 
                                    ( -- 手机标签
                                        select objectid , group_concat(content) as TagString from t_rs_objecttag where taskid=@TaskId
                                        group by objectid
                                    ) tag on t.id=tag.objectid
                                    left join 
                                    (  -- 可能使用人
                                        select phone,name as PhoneOwnerString from v_t_rs_phoneuserinfo
                                    ) po on po.phone=t.hm
                                    where t.taskid=@TaskId  order by t4.CallsNumber desc
                                    ", new { TaskId = TaskId, PersonId = personId }, true);
        }

        /// <summary>
        /// 根据人员搜索手机
        /// </summary>
        /// <param name="personId"></param>
        /// <returns></returns>
        public List<PhoneDto> GetPhoneListByPersonRelationWithFilter(string TaskId, string personId, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null)
        {
            // The date fragment goes into the inner bill query, while the count fragment goes into
            // the outer WHERE after aggregation.
            string inDateFilter = "";
            string inCountFilter = "";
            if (beingDate != DateTime.MinValue)
            {
                // Call dates are formatted as yyyy-MM-dd HH:mm:ss, a literal MySQL reads as a
                // datetime whatever the current culture is.
                inDateFilter += $" and pd.CALLDATE>='{beingDate.ToString("yyyy-MM-dd HH:mm:ss")}'";
            }
            if (endDate != DateTime.MinValue)
            {
                // An inclusive upper bound on the call date; DateTime.MinValue leaves it out.
                inDateFilter += $" and pd.CALLDATE<='{endDate.ToString("yyyy-MM-dd HH:mm:ss")}'";
            }
            // Call-count bounds apply to the aggregated CallsNumber, unlike the bank filters,
            // which bound single bills.
            if (startCount > 0)
            {
                inCountFilter += $" and t4.CallsNumber>={startCount}";
            }
            // An endCount of zero or below leaves the count unbounded from above.
            if (endCount > 0)
            {
                inCountFilter += $" and t4.CallsNumber<={endCount}";
            }
            // A time-of-day window: DATE_FORMAT gives zero-padded HH:MM:SS text, so string
            // comparison follows clock order, for example 09:30:00 < 18:00:00. Both bounds must
            // hold, so a window from 22:00 to 02:00 matches no call.
            if (beginTime.HasValue)
            {
                inDateFilter += $" and  DATE_FORMAT(pd.CALLDATE, '%H:%i:%S') >= '{beginTime.Value.ToString("HH:mm:ss")}'";
            }
            // The optional end time only adds its condition when given, so a start time alone
            // keeps everything from that hour to midnight.
            if (endTime.HasValue)
            {
                inDateFilter += $" and  DATE_FORMAT(pd.CALLDATE, '%H:%i:%S') <= '{endTime.Value.ToString("HH:mm:ss")}'";
            }
            // Time and date fragments sit in the inner bill query before the person-phone
            // condition. Count fragments follow t.taskid in the outer query. Unlike the unfiltered
            // version, OwnershipPlace is selected here.
            return DBContext.SqlDapper.GetModelList<PhoneDto>($@"
                            select 
                                    t.Id,
                                    t.TaskId,
                                    t2.PersonID, -- 对端人员档案Id 有可能有多个会用逗号隔开 
                                    t.HM as PhoneNO,
                                    t2.Name as PhoneUser, -- 对端人员档案姓名 有可能有多个会用逗号隔开 
                                    t.OWNERSHIPPLACE as OwnershipPlace, -- 运营商
                                    t4.CallsNumber, -- 通话次数
                                    tag.TagString, -- 手机标签 
                                    po.PhoneOwnerString ,-- 可能使用人 有可能有多个会用逗号隔开 
                                    t.REMARK,
                                    t.IsFollow,
                                    t.HMTYPE,
                                    t.SF,
                                    t.CS,
                                    t4.lastcalldate,
                                    t4.firstcalldate,
                                    t.Icon
                                    from t_rs_phone t
                                    join
                                    (
                                      select PhoneNO,count(1) as CallsNumber ,MAX(calldate) lastcalldate ,MIN(calldate) AS firstcalldate  from 
                                      (
                                          select distinct case when pd.PHONENO=p.hm then pd.OTHERPHONENO else pd.PHONENO end as PhoneNO
                                           ,CONCAT(greatest(pd.PhoneNO,pd.OtherPhoneNO),least(pd.PhoneNO,pd.OtherPhoneNO),pd.CallDate) Hash 
                                            ,pd.calldate
                                           from t_rs_phone p
                                          join 
                                          t_rs_phonedetails pd on p.taskid=pd.taskid  and (p.hm=pd.PHONENO or p.hm=pd.OTHERPHONENO)
                                           where p.taskid=@TaskId and p.isenabled=1 {inDateFilter}
                                                    and p.hm in (select elementvalue  from t_rs_person_element 
                                                                        where elementtype='PHONE' 
                                                                            and  personid=@PersonId)
                                        ) t group by t.PhoneNO
                                    ) t4 on t.hm=t4.PhoneNO
                                    left join v_t_rs_phonepersonid t2 on t2.taskid=t.taskid and t.hm=t2.elementvalue -- 人员与手机关联表
                                    left join 
                                    ( -- 手机标签
                                        select objectid , group_concat(content) as TagString from t_rs_objecttag where taskid=@TaskId
                                        group by objectid
                                    ) tag on t.id=tag.objectid
                                    left join 
                                    (  -- 可能使用人
                                        select phone,name as PhoneOwnerString from v_t_rs_phoneuserinfo
                                    ) po on po.phone=t.hm
                                    where t.taskid=@TaskId  {inCountFilter} order by t4.CallsNumber desc
                                    ", new { TaskId = TaskId, PersonId = personId }, true);
        }

        /// <summary>
        /// 根据手机搜索手机
        /// </summary>
        /// <returns></returns>
        public List<PhoneDto> GetPhoneListByPhoneRelation(string TaskId, string phoneNO)
        {
            // The same shape as the person variant, but for one given number bound as PhoneNO,
            // with no isenabled condition. It also returns talktime as the maximum talktime per
            // counterpart, and it takes province and attribution from t_rs_phoneuserinfo. A
            // counterpart with several user-info rows is returned once per row. Tags and the
            // phone's own SF and CS columns are not selected.
            return DBContext.SqlDapper.GetModelList<PhoneDto>($@"
                            select 
                                    t.Id,
                                    t.TaskId,
                                    t2.PersonID, -- 对端人员档案Id 有可能有多个会用逗号隔开 
                                    t.HM as PhoneNO,
                                    t2.Name as PhoneUser, -- 对端人员档案姓名 有可能有多个会用逗号隔开 
                                    -- t.OWNERSHIPPLACE as OwnershipPlace, -- 运营商
                                    t4.CallsNumber, -- 通话次数
                                    -- tag.TagString, -- 手机标签 
                                    po.PhoneOwnerString ,-- 可能使用人 有可能有多个会用逗号隔开 
                                    t.REMARK,
                                    t.IsFollow,
                                    t.HMTYPE,
                                    zt.PROVINCE as SF,-- t.SF,
                                    zt.ATTRIBUTION,
                                    -- t.CS,
                                    t4.lastcalldate,
                                    t4.firstcalldate,
                                    t.Icon,
                                    t4.talktime
                                    from t_rs_phone t
                                    join
                                    (
                                      select PhoneNO,count(1) as CallsNumber ,MAX(calldate) lastcalldate ,MIN(calldate) AS firstcalldate,MAX(talktime) talktime  from 
                                      (
                                          select distinct case when pd.PHONENO=p.hm then pd.OTHERPHONENO else pd.PHONENO end as PhoneNO
	                                        ,CONCAT(greatest(pd.PhoneNO,pd.OtherPhoneNO),least(pd.PhoneNO,pd.OtherPhoneNO),pd.CallDate) Hash 
                                          ,pd.calldate
                                        ,pd.talktime talktime
                                            from t_rs_phone p
                                          join 
                                          t_rs_phonedetails pd on p.taskid=pd.taskid  and (p.hm=pd.PHONENO or p.hm=pd.OTHERPHONENO)
                                           where p.taskid=@TaskId
                                                    and p.hm =@PhoneNO
                                        ) t group by t.PhoneNO
                                    ) t4 on t.hm=t4.PhoneNO
                                    left join v_t_rs_phonepersonid t2 on t2.taskid=t.taskid and t.hm=t2.elementvalue -- 人员与手机关联表
                                    
                                    left join 
                                    (  -- 可能使用人
                                        select phone,name as PhoneOwnerString from v_t_rs_phoneuserinfo
                                    ) po on po.phone=t.hm
                                 LEFT JOIN t_rs_phoneuserinfo zt on
                                    zt.PHONE = t.HM
                                    where t.taskid=@TaskId order by t4.CallsNumber desc
                                    ", new { TaskId = TaskId, PhoneNO = phoneNO }, true);
        }

        /// <summary>
        /// 根据手机搜索手机
        /// </summary>
        /// <returns></returns>
        public List<PhoneDto> GetPhoneListByPhoneRelationWithFilter(string TaskId, string phoneNO, DateTime beingDate, DateTime endDate, int startCount, int endCount, DateTime? beginTime = null, DateTime? endTime = null)
        {
            // Filters follow the same sentinels as the person-filtered phone query: MinValue
            // dates, counts of zero or below, and null times mean no bound.
            string inDateFilter = "";
            string inCountFilter = "";
            if (beingDate != DateTime.MinValue)
            {
                // The lower call-date bound uses the culture-independent format and lands in the
                // inner query.
                inDateFilter += $" and pd.CALLDATE>='{beingDate.ToString("yyyy-MM-dd HH:mm:ss")}'";
            }
            if (endDate != DateTime.MinValue)
            {
                inDateFilter += $" and pd.CALLDATE<='{endDate.ToString("yyyy-MM-dd HH:mm:ss")}'";
            }
            // The count bounds restrict the aggregated calls per counterpart, not single calls.
            if (startCount > 0)
            {
                inCountFilter += $" and t4.CallsNumber>={startCount}";
            }
            if (endCount > 0)
            {
                inCountFilter += $" and t4.CallsNumber<={endCount}";
            }
            // The time-of-day bounds compare formatted clock text, so dates are ignored in this
            // part of the filter.
            if (beginTime.HasValue)
            {
                inDateFilter += $" and  DATE_FORMAT(pd.CALLDATE, '%H:%i:%S') >= '{beginTime.Value.ToString("HH:mm:ss")}'";
            }
            if (endTime.HasValue)
            {
                inDateFilter += $" and  DATE_FORMAT(pd.CALLDATE, '%H:%i:%S') <= '{endTime.Value.ToString("HH:mm:ss")}'";
            }
            // Selects like GetPhoneListByPhoneRelation but without ATTRIBUTION. Date and time
            // fragments go before the number condition and count fragments after t.taskid.
            return DBContext.SqlDapper.GetModelList<PhoneDto>($@"
                            select 
                                    t.Id,
                                    t.TaskId,
                                    t2.PersonID, -- 对端人员档案Id 有可能有多个会用逗号隔开 
                                    t.HM as PhoneNO,
                                    t2.Name as PhoneUser, -- 对端人员档案姓名 有可能有多个会用逗号隔开 
                                    -- t.OWNERSHIPPLACE as OwnershipPlace, -- 运营商
                                    t4.CallsNumber, -- 通话次数
                                    -- tag.TagString, -- 手机标签 
                                    po.PhoneOwnerString ,-- 可能使用人 有可能有多个会用逗号隔开 
                                    t.REMARK,
                                    t.IsFollow,
                                    t.HMTYPE,
                                    zt.PROVINCE as SF,-- t.SF,
                                    -- t.CS,
                                    t4.lastcalldate,
                                    t4.firstcalldate,
                                    t.Icon,
                                    t4.talktime
                                    from t_rs_phone t
                                    join
                                    (
                                      select PhoneNO,count(1) as CallsNumber ,MAX(calldate) lastcalldate ,MIN(calldate) AS firstcalldate,MAX(talktime) talktime from 
                                      (
                                          select distinct case when pd.PHONENO=p.hm then pd.OTHERPHONENO else pd.PHONENO end as PhoneNO
	                                        ,CONCAT(greatest(pd.PhoneNO,pd.OtherPhoneNO),least(pd.PhoneNO,pd.OtherPhoneNO),pd.CallDate) Hash 
                                          ,pd.calldate
                                          ,pd.talktime talktime
                                            from t_rs_phone p
                                          join 
                                          t_rs_phonedetails pd on p.taskid=pd.taskid  and (p.hm=pd.PHONENO or p.hm=pd.OTHERPHONENO)
                                           where p.taskid=@TaskId   {inDateFilter}
                                                    and p.hm =@PhoneNO
                                        ) t group by t.PhoneNO
                                    ) t4 on t.hm=t4.PhoneNO
                                    left join v_t_rs_phonepersonid t2 on t2.taskid=t.taskid and t.hm=t2.elementvalue -- 人员与手机关联表
                                    
                                    left join 
                                    (  -- 可能使用人
                                        select phone,name as PhoneOwnerString from v_t_rs_phoneuserinfo
                                    ) po on po.phone=t.hm
                                LEFT JOIN t_rs_phoneuserinfo zt on
                                    zt.PHONE = t.HM
                                    where t.taskid=@TaskId {inCountFilter} order by t4.CallsNumber desc
                                    ", new { TaskId = TaskId, PhoneNO = phoneNO }, true);
        }

        /// <summary>
        /// 获取目标列表
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="targetTypeNumber"></param>
        /// <returns></returns>
        public List<TargetDto> GetTargetList(string taskId, int targetTypeNumber)
        {
            // Only TargetSearchTypes.Person is handled; any other value returns an empty
            // list, never null.
            List<TargetDto> result = new List<TargetDto>();

            // Casting an int to the enum never fails; unknown numbers simply reach the default
            // branch.
            TargetSearchTypes targetType = (TargetSearchTypes)targetTypeNumber;

            switch (targetType)
            {
                case TargetSearchTypes.Person:
                    // Followed persons of the task become targets with TargetType 0, and PKEY
                    // serves as both the display name and the element number. DISTINCT removes
                    // fully identical rows.
                    result = DBContext.SqlDapper.GetModelList<TargetDto>($@"
                  select 
                       distinct
                       Id
                       , 0 TargetType
                       ,name
                       ,photo
                        ,icon
                       ,nickname
                       , PKEY TargetName
                       , PKEY ElementNO
                       from t_rs_person a
                       where  a.isfollow = 1
                              and a.taskid = @TaskId", new { TaskId = taskId }, true);
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 获取目标对象
        /// </summary>
        /// <param name="taskid"></param>
        /// <returns></returns>
        public TargetObjectStatisticsDto GetTargetObject(string taskid)
        {
            // Each of the four lists and its count is filled in turn; the counts come from the
            // same rows, apart from phones and cards, whose counts come from the id queries.
            TargetObjectStatisticsDto result = new TargetObjectStatisticsDto();

            // Sort rows of all tasks are read, not only this one; matching below is by object id
            // alone.
            List<t_rs_followsort> sortes = DBContext.FindAll<t_rs_followsort>();

            // Only persons whose IsFollow equals IsFollow.Follow take part in the list and its
            // count.
            List<PersonDto> personList = personManager.GetPersonList(taskid).Where(T => T.IsFollow == (int)IsFollow.Follow).ToList();
            // Left-joins persons to sort rows, then orders by Sort descending. Persons with a sort
            // row come first, highest Sort first; those without one have a null Sort and go last,
            // since LINQ orders null below any value. Ties keep the manager's order because
            // OrderByDescending is stable, and a person with two sort rows is listed twice.
            result.Persons = personList.GroupJoin(sortes, p => p.Id, s => s.Objectid,
                (p, tmp) => new { p, tmp })
      .SelectMany((a) => a.tmp.DefaultIfEmpty(), (a, t) => new { a.p, t })
                .OrderByDescending(tmp2 => tmp2.t?.Sort).Select(tmp2 => tmp2.p)
                .ToList();
            // The count is taken after the join, so it includes any repeats caused by several sort
            // rows.
            result.PersonCount = result.Persons.Count;

            // Companies go through the same follow filter and sort-row ordering as persons.
            var companyList = companyManager.GetCompanyList(taskid).Where(T => T.IsFollow == (int)IsFollow.Follow).ToList();
            result.Companys = companyList.GroupJoin(sortes, p => p.Id, s => s.Objectid,
                (p, tmp) => new { p, tmp })
     .SelectMany((a) => a.tmp.DefaultIfEmpty(), (a, t) => new { a.p, t })
               .OrderByDescending(tmp2 => tmp2.t?.Sort).Select(tmp2 => tmp2.p)
               .ToList();
            result.CompanyCount = result.Companys.Count;

            // Followed phones are selected by row id, and those ids, not the numbers, are passed
            // to the phone data manager.
            List<t_rs_phone> phonemodels = DBContext.SqlDapper.GetModelList<t_rs_phone>(@" SELECT p.id, p.HM from t_rs_phone p
                            
                            where  p.ISFOLLOW=1 and p.TASKID = @TASKID", new { TASKID = taskid });

            List<string> phones = phonemodels.Select(T => T.Id).ToList();
            // The task id is passed along with the ids, so the manager can limit its lookup to
            // this task.
            List<PhoneDto> phonelist = phoneDataManager.GetPhoneList(taskid, phones);

            // Phones are ordered by the same sort rows, matched on the PhoneDto Id.
            result.Phones = phonelist.GroupJoin(sortes, p => p.Id, s => s.Objectid,
                (p, tmp) => new { p, tmp })
      .SelectMany((a) => a.tmp.DefaultIfEmpty(), (a, t) => new { a.p, t })
                .OrderByDescending(tmp2 => tmp2.t?.Sort).Select(tmp2 => tmp2.p)
                .ToList();
            // PhoneCount is the number of followed rows found above, not the length of Phones, so
            // the two can differ when sort rows repeat entries.
            result.PhoneCount = phonemodels.Count();


            // Only ids of followed cards are read; their details come from the bank data manager.
            List<t_rs_bankcard> bankcardmodels = DBContext.SqlDapper.GetModelList<t_rs_bankcard>(@" SELECT p.id from t_rs_bankcard p
                            
                            where  p.ISFOLLOW=1 and p.TASKID = @TASKID", new { TASKID = taskid });

            List<string> bankcards = bankcardmodels.Select(T => T.Id).ToList();
            // No task id is passed, so the card ids alone identify the rows.
            List<BankCardDto> bankcardlist = bankDataManager.GetBankCardList(bankcards);

            result.BankCards = bankcardlist.GroupJoin(sortes, p => p.Id, s => s.Objectid,
                (p, tmp) => new { p, tmp })
      .SelectMany((a) => a.tmp.DefaultIfEmpty(), (a, t) => new { a.p, t })
                .OrderByDescending(tmp2 => tmp2.t?.Sort).Select(tmp2 => tmp2.p)
                .ToList();
            // Like PhoneCount, BankCardCount counts the followed rows, not the ordered list.
            result.BankCardCount = bankcardmodels.Count();
            return result;
        }

        /// <summary>
        /// 移除关注
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="followType"></param>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public void RemoveFollwTarget(string taskId, int followType, string targetId)
        {
            // Values outside the handled follow types fall to default and change nothing.
            FollowTypes targetType = (FollowTypes)followType;
            switch (targetType)
            {
                case FollowTypes.person:
                    // Matches the row id within the task, so only that row loses its follow flag;
                    // persons followed earlier through its elements stay followed.
                    DBContext.SqlDapper.ExecuteCommand(@"update t_rs_person t set t.ISFOLLOW=0 where t.TASKID=@TASKID and t.id=@Id", new
                    {
                        TASKID = taskId,
                        Id = targetId
                    });
                    break;

                case FollowTypes.company:
                    DBContext.SqlDapper.ExecuteCommand(@"update t_rs_company t set t.ISFOLLOW=0 where t.TASKID=@TASKID and t.id=@Id", new
                    {
                        TASKID = taskId,
                        Id = targetId
                    });
                    break;

                case FollowTypes.phone:
                    DBContext.SqlDapper.ExecuteCommand(@"update t_rs_phone t set t.ISFOLLOW=0 where t.TASKID=@TASKID and t.id=@Id", new
                    {
                        TASKID = taskId,
                        Id = targetId
                    });
                    break;

                case FollowTypes.bankcard:
                    // For bank cards, targetId is matched against the row id here, while
                    // AddFollwTarget hands its targetId to SetToTargetBankAccount as an account
                    // number.
                    DBContext.SqlDapper.ExecuteCommand($@"update t_rs_bankcard t set t.ISFOLLOW=0 where t.TASKID=@TASKID and t.id=@Id", new { TASKID = taskId, Id = targetId });
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 添加关注目标
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="followType"></param>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public void AddFollwTarget(string taskId, int followType, string targetId)
        {
            // Persons and companies are flagged by row id directly. Phones and cards are routed to
            // the SetToTarget helpers, which take the value as a number and also follow the linked
            // persons.
            FollowTypes targetType = (FollowTypes)followType;
            switch (targetType)
            {
                case FollowTypes.person:
                    DBContext.SqlDapper.ExecuteCommand(@"update t_rs_person t set t.ISFOLLOW=1 where t.TASKID=@TASKID and t.id=@Id", new
                    {
                        TASKID = taskId,
                        Id = targetId
                    });
                    break;

                case FollowTypes.company:
                    DBContext.SqlDapper.ExecuteCommand(@"update t_rs_company t set t.ISFOLLOW=1 where t.TASKID=@TASKID and t.id=@Id", new
                    {
                        TASKID = taskId,
                        Id = targetId
                    });
                    break;

                case FollowTypes.phone:
                    // targetId is used as the phone number HM, not as a row id.
                    SetToTargetPhone(taskId, targetId);
                    break;

                case FollowTypes.bankcard:
                    // targetId is used as the account or card number; the helper's bool result is
                    // ignored.
                    SetToTargetBankAccount(taskId, targetId);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 设置为目标账户
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="bandCardNO"></param>
        /// <returns></returns>
        public bool SetToTargetBankAccount(string taskId, string bandCardNO)
        {
            // The three updates run inside the callback passed to BeginTransaction. The callback
            // always returns true, and the method returns whatever BeginTransaction returns.
            return this.DBContext.SqlDapper.BeginTransaction(cnt =>
            {
                // Follows the task's card whose ACCOUNTNUMBER equals the given number.
                DBContext.SqlDapper.ExecuteCommand(
                @" update t_rs_bankcard t set t.ISFOLLOW=1 where t.TASKID=@TASKID and t.ACCOUNTNUMBER=@ACCOUNTNUMBER"
                    , new { TASKID = taskId, ACCOUNTNUMBER = bandCardNO });
                // Also follows task cards whose account appears in a user-info row where the given
                // number is either the account or the card number, so passing a card number
                // follows the matching account. Because the WHERE tests u, only cards with such a
                // user-info row are updated.
                DBContext.SqlDapper.ExecuteCommand(
                    @" update t_rs_bankcard t Left JOIN t_rs_bankcarduserinfo u on t.ACCOUNTNUMBER = u.ACCOUNT set t.ISFOLLOW=1 
                            where t.TASKID=@TASKID 
                                   and (u.ACCOUNT=@ACCOUNTNUMBER or u.BANKCARDNUMBER=@ACCOUNTNUMBER )"
                    , new { TASKID = taskId, ACCOUNTNUMBER = bandCardNO });
                // Every person of the task owning an element whose value equals the number is
                // followed. The element type is not checked, so an equal value of any type
                // matches.
                DBContext.SqlDapper.ExecuteCommand(
                    $@"update t_rs_person p INNER JOIN t_rs_person_element e
                        on p.id = e.PERSONID
                        set p.ISFOLLOW = 1
                        where e.TASKID =@TASKID and e.ELEMENTVALUE = @ELEMENTVALUE"
                , new { TASKID = taskId, ELEMENTVALUE = bandCardNO });

                // No update count is inspected, so a number that matches nothing still returns
                // true from the callback.
                return true;
            });
        }

        /// <summary>
        /// 设置为目标手机账户
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phoneNO"></param>
        /// <returns></returns>
        public bool SetToTargetPhone(string taskId, string phoneNO)
        {
            // Both updates run in one BeginTransaction call; the callback always returns true.
            return this.DBContext.SqlDapper.BeginTransaction(cnt =>
            {
                // Follows the task's phone row whose HM equals the given number.
                DBContext.SqlDapper.ExecuteCommand(
               @" update t_rs_phone t set t.ISFOLLOW=1 where t.TASKID=@TASKID and t.HM=@HM"
                    , new { TASKID = taskId, HM = phoneNO });
                // Follows every person of the task with an element of any type whose value equals
                // the phone number.
                DBContext.SqlDapper.ExecuteCommand(
                    $@"update t_rs_person p INNER JOIN t_rs_person_element e
                        on p.id = e.PERSONID
                        set p.ISFOLLOW = 1
                        where e.TASKID =@TASKID and e.ELEMENTVALUE = @ELEMENTVALUE"
                , new { TASKID = taskId, ELEMENTVALUE = phoneNO });

                return true;
            });
        }

        /// <summary>
        /// 更新关注物排序
        /// </summary>
        /// <param name="followSorts"></param>
        public void UpdateFollowSort(List<FollowSortDto> followSorts)
        {
            // The delete and the inserts run in one BeginTransaction call, replacing the whole
            // stored order for one task and follow type.
            this.DBContext.SqlDapper.BeginTransaction(cnt =>
            {
                // The task and follow type come from the first item only. An empty list makes
                // First() throw, and all items are expected to share that task and type, because
                // only that pair's old rows are deleted.
                DBContext.SqlDapper.ExecuteCommand(
                    @"delete t from t_rs_followsort t where t.TASKID=@TASKID and t.OBJECTTYPE=@OBJECTTYPE"
                    , new
                    {
                        TASKID = followSorts.First().TaskId,
                        OBJECTTYPE = followSorts.First().FollowType
                    });


                // Each item becomes one new row. Repeated ObjectIDs give repeated rows, which
                // GetTargetObject would then list twice.
                foreach (var item in followSorts)
                {
                    t_rs_followsort t = new t_rs_followsort
                    {
                        Taskid = item.TaskId,
                        Objectid = item.ObjectID,
                        Objecttype = item.FollowType,
                        Sort = item.Sort
                    };
                    // Rows are inserted through DBContext.Add, one call per item.
                    DBContext.Add(t);
                }


                return true;
            });
        }

        /// <summary>
        /// 关注的微信账户按使用人分组：使用人为关联人员，无关联人员时为户名
        /// </summary>
        public List<AnalyCardUserDto> GetWXAccountUsers(string taskId)
        {
            // WeChat accounts reuse the bank DTO: AccountNumber is mapped to BankCardNO, linked
            // persons come through WECHAT elements, and MAX(AccountName) picks one name per
            // account as the likely user.
            string searchsql = @"select t1.AccountNumber as BankCardNO,
                        group_concat(distinct t3.pkey) as PersonNameList,
                        max(t1.AccountName) as MaybeUser
                        from t_rs_wxaccount t1
                        left join t_rs_person_element t2 on t2.TASKID=t1.TaskId and t1.AccountNumber=t2.ELEMENTVALUE and t2.ELEMENTTYPE='WECHAT'
                        left join t_rs_person t3 on t3.TASKID=t1.TaskId and t2.PERSONID=t3.Id
                        where t1.TaskId=@TaskId and t1.IsFollow=1
                        group by t1.AccountNumber";
            List<BankCardUserDto> result = DBContext.SqlDapper.GetModelList<BankCardUserDto>(searchsql, new { TaskId = taskId }, true);
            // Unlike the bank and phone summaries there is no bill check here. Every followed
            // account is grouped, and an empty result gives an empty list rather than null.
            return GroupByUser(taskId, result.Select(t => Tuple.Create(t.BankCardNO, t.PersonNameList, t.MaybeUser)));
        }

        /// <summary>
        /// 设置为目标微信账户，并关注有该账号元素的人员
        /// </summary>
        public bool SetToTargetWXAccount(string taskId, string account)
        {
            // Both updates run in one BeginTransaction call; the callback always returns true.
            return this.DBContext.SqlDapper.BeginTransaction(cnt =>
            {
                // Follows the task's WeChat account row whose AccountNumber equals the given
                // account.
                DBContext.SqlDapper.ExecuteCommand(
                    "update t_rs_wxaccount set IsFollow=1 where TaskId=@TASKID and AccountNumber=@ACCOUNT"
                    , new { TASKID = taskId, ACCOUNT = account });
                // As with phones and cards, every person of the task with an element of any type
                // whose value equals the account is followed.
                DBContext.SqlDapper.ExecuteCommand(
                    @"update t_rs_person p INNER JOIN t_rs_person_element e
                        on p.id = e.PERSONID
                        set p.ISFOLLOW = 1
                        where e.TASKID =@TASKID and e.ELEMENTVALUE = @ELEMENTVALUE"
                    , new { TASKID = taskId, ELEMENTVALUE = account });
                return true;
            });
        }
}
}
