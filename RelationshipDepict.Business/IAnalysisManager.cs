/*
 * Declares the analysis operations over a task's imported phone calls, bank flows and WX bills.
 * Nearly every method is scoped to one task, with the task id passed either directly or inside a
 * search DTO. Results come back as DTO lists, single DTOs, counts, or DataPaging pages whose page
 * and pageSize default to 1 and 50. Relation analyses, statistics, detail lookups and deletions
 * sit side by side on this one interface.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;
using System;

namespace RelationshipDepict.Business
{
    public interface IAnalysisManager
    {
        /// <summary>
        /// The phone and bank relation analyses take a single search DTO each, not separate
        /// arguments.
        /// </summary>
        List<PhoneRelationshipDto> GetPhoneBillRelationAnalysis(PhoneRelationSearchDto searchDto);
        List<BankRelationshipDto> GetBankBillRelationAnalysis(BankRelationSearchDto searchDto);
        /// <summary>
        /// Unlike the phone and bank analyses above, the manual relation analysis takes only a task
        /// id.
        /// </summary>
        List<ManualRelationshipDto> GetTaskManualRelationAnalysis(string taskId);

        /// <summary>
        /// Returns one RelationDateTime for the whole phone list, not one per phone.
        /// </summary>
        RelationDateTime GetPhoneMinAndMaxCallDate(string taskId, List<string> phoneList);
        /// <summary>
        /// Same shape as the phone variant, but over card numbers.
        /// </summary>
        RelationDateTime GetBankCardMinAndMaxCallDate(string taskId, List<string> cardList);


        #region 获取目标对象信息
        /// <summary>
        ///根据任务id和手机号查询手机详细信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        PhoneDetailStaticDto GetPhoneDetailStatic(string taskId, string phone);


        /// <summary>
        ///根据任务id和银行账号查询银行账号详细信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        BankCardStaticDto GetBankCardInfoStatic(string taskId, string cardNo);

        /// <summary>
        /// 查询调查档案
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        List<SurveyArchiveDto> GetSurveyarchiveByPhoneNo(string taskId, string phone);

        /// <summary>
        /// 查询调查档案
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        List<SurveyArchiveDto> GetSurveyarchiveByAccountNo(string taskId, string accountNumber);
        #endregion


        #region 账单
        /// <summary>
        ///  获取分类账单明细
        /// </summary>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        DataPaging<BankCardDetailsDto> GetBankFlowList(BillSearchDto billSearch, int page = 1, int pageSize = 50);

        /// <summary>
        /// 单银行卡分析画面-根据银行卡号，任务id查询银行流水
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        List<BankCardDetailsDto> GetBankCardDetailsList(string taskID, string bankCardNO);

        /// <summary>
        /// 获取银行卡流水记录根据人员关系列表
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="bankCardListOne"></param>
        /// <param name="bankCardListTwo"></param>
        /// <returns></returns>
        List<BankCardDetailsDto> GetBankCardDetailsListByPersonBankCardRelation(string taskID, List<string> bankCardListOne, List<string> bankCardListTwo, DateTime? beginDate, DateTime? endDate, decimal? startMoney, decimal? endMoney);

        /// <summary>
        /// 单银行卡分析画面-根据银行卡号，任务id查询银行流水数据的条数
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        int GetBankCardDetailsCount(string taskID, string bankCardNO);

        /// <summary>
        /// 获取所有的银行流水对象
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="taskId">任务ID</param> 
        /// <returns></returns>
        DataPaging<BankCardDetailsDto> GetAllBankData(string taskId,Dictionary<string,BankCardDto> bankCardDic, int page = 1, int pageSize = 50);

        /// <summary>
        /// Overload pair: this form takes one account number, and the next form takes a list of
        /// account numbers for the same task.
        /// </summary>
        void DeleteBankBillByNumber(string taskId, string accountNumber);

        /// <summary>
        /// Deletes the bills of each listed account.
        /// </summary>
        void DeleteBankBillByNumber(string taskId, List<string> accountNumbers);


        /// <summary>
        /// GetMasterAccountByFilter
        /// </summary>
        /// <param name="TaskID"></param>
        /// <param name="dic"></param>
        /// <param name="deleteIds"></param>
        /// <returns>不需要在该账号上删除的账户信息</returns>
        List<ModifyBankDataDto> GetMasterAccountByFilter(string taskId, List<string> deleteIds);

        #endregion

        #region 通话详单

        /// <summary>
        /// 获取所有的通话详情对象
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns></returns>
        DataPaging<PhoneDetailsDto> GetAllPhoneData(string taskId, int page = 1, int pageSize = 50);


        /// <summary>
        /// 关系图详情-通话详单界面-根据手机1和手机2的向通话数据的json对象查询基本数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="jsondata"></param>
        /// <returns></returns>
        List<PhoneDetailsDto> GetPhoneDetailsListByPhoneMapping(string taskId, string phone_0, string phone_1, DateTime? beginDate, DateTime? endDate);

        /// <summary>
        /// Unlike GetPhoneDetailsListByPhoneMapping, this takes any number of phones and no date
        /// range.
        /// </summary>
        List<PhoneDetailsDto> GetPhoneDetailsList(string taskId, List<string> phoneList);

        /// <summary>
        /// 获取通讯详情根据电话号码和任务ID
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="phone"></param>
        /// <returns></returns>
        int GetPhoneDetailsCount(string taskID, string phone);

        /// <summary>
        /// 获取手机话单的条数与通话总时长
        /// </summary>
        PhoneDetailsBasicDto GetPhoneDetailsBasic(string taskId, string phone);

        /// <summary>
        /// 获取手机的对方号码个数
        /// </summary>
        int GetOtherNoTotalByPhone(string taskId, string phone);

        /// <summary>
        /// 获取银行账号的对方账号个数
        /// </summary>
        int GetOtherNumberTotalByAccountNumber(string taskId, string accountNumber);

        /// <summary>
        /// Overload pair, like DeleteBankBillByNumber: one phone here, a list of phones in the next
        /// form.
        /// </summary>
        void DeletePhoneCallList(string taskId, string phone);

        /// <summary>
        /// Deletes the calls of each listed phone.
        /// </summary>
        void DeletePhoneCallList(string taskId, List<string> phones);
        #endregion

        #region 账户属性
        /// <summary>
        /// 获取所有的银行账户属性对象
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns></returns>
        DataPaging<BankCardAttibutionDto> GetAllBankCardAttibutionData(int page = 1, int pageSize = 50);

        #endregion

        /// <summary>
        /// Returns results grouped under int keys, each holding a list of BankCardDto. The three
        /// thresholds (inOutblance, inOutTimeSpan, lowFilterMoney) are nullable, so callers may
        /// pass null for any of them.
        /// </summary>
        Dictionary<int, List<BankCardDto>> GetBankBillFastInOutAnalysis(string taskId, List<string> cardNos,decimal? inOutblance, 
            int? inOutTimeSpan, decimal? lowFilterMoney);

    

        /// <summary>
        /// Archive lookups take a list of card numbers, or of person names in the next method,
        /// within one task and return simple DTOs.
        /// </summary>
        List<BankCardSimpleDto> GetBankCardArchives(string taskId, List<string> cards);

        List<PersonSimpleDto> GetPersonArchives(string taskId, List<string> personNames);

        /// <summary>
        /// This method and GetCashInOutBankFlowList take the same BankCardDetailsSearchDto, so one
        /// filter object can feed either.
        /// </summary>
        List<BankCardDetailsDto> GetBankCardDetailsByFilter(BankCardDetailsSearchDto search);

        List<BankCardDetailsDto> GetCashInOutBankFlowList(BankCardDetailsSearchDto search);

        /// <summary>
        /// The statistics counterparts of the relation analyses reuse PhoneRelationSearchDto and
        /// BankRelationSearchDto, so a search built for the relation view can be passed here
        /// unchanged.
        /// </summary>
        List<PhoneStaticDto> GetPhoneStatistics(PhoneRelationSearchDto searchDto);

        List<BankCardStaticDto> GetBankCardStatistics(BankRelationSearchDto searchDto);

        /// <summary>
        /// This method and GetAccountNumberInAndOutStatics both take OtherStaticsByAccountSearchDto
        /// and return BankCardStaticDto lists.
        /// </summary>
        List<BankCardStaticDto> GetOtherStaticsByAccount(OtherStaticsByAccountSearchDto searchDto);

        List<BankCardStaticDto> GetAccountNumberInAndOutStatics(OtherStaticsByAccountSearchDto searchDto);

        List<PhoneJzmAnalysisDto> GetJzAnalysis(JzAnalysisSearchDto search);

        /// <summary>
        /// Takes person names rather than ids, like GetPersonArchives.
        /// </summary>
        List<PersonStaticDto> GetPersonStatic(string taskId, List<string> personNames);

        List<BillTrendStaticDto> GetBillTrendStatistics(BillTrendSearchDto search);

        /// <summary>
        /// Takes one search object and returns a single FastInOutTacticsDto, unlike
        /// GetBankBillFastInOutAnalysis, which takes separate arguments and returns a keyed
        /// dictionary.
        /// </summary>
        FastInOutTacticsDto GetBankBillFastInOutAnalysisForTactics(FastInOutSearcherDto search);

        /// <summary>
        /// The WX account methods mirror the bank-card ones: a filtered bill list, one account,
        /// archives, statistics, a bill count and survey archives, each within a task.
        /// </summary>
        List<WXBillDto> GetWXBillListByFilter(WXBillSearchDto search);
        WXAccountDto GetWXAccountByAccount(string taskId, string account);
        List<WXAccountSimpleDto> GetWXAccountArchives(string taskId, List<string> cards);
        WXAccountStaticDto GetWXAccountStatic(string taskId, string account);
        int GetWXBillsCount(string taskId, string account);
        List<SurveyArchiveDto> GetSurveyarchiveByWXAccount(string taskId, string account);
        /// <summary>
        /// Takes only a list. Unlike the bank and phone deletes, there is no single-number
        /// overload.
        /// </summary>
        void DeleteWXBillsByNumber(string taskId, List<string> accountNumbers);
}
}
