/*
 * Declares the analysis operations over a task's phone, bank and WeChat records. These are paged
 * and filtered listings, relationship and statistic queries, archive and count lookups, and
 * deletions. Many methods take the task id as a string, and others carry it inside a search DTO.
 * The four paged methods default to page 1 with 50 rows per page.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the analysis jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IAnalysis
    {
        List<Dto.ModifyBankDataDto> GetMasterAccountByFilter(string taskId, List<string> deleteIds);
        /// <summary>
        /// Default argument values declared on an interface apply only when the call is made
        /// through IAnalysis. A call through the implementing class uses that class's own defaults.
        /// </summary>
        Dto.DataPaging<Dto.BankCardDetailsDto> GetBankFlowList(Dto.BillSearchDto billSearch, int page = 1, int pageSize = 50);
        /// <summary>
        /// Besides the task id and paging, this takes a dictionary of BankCardDto values keyed by
        /// string.
        /// </summary>
        Dto.DataPaging<Dto.BankCardDetailsDto> GetAllBankData(string taskId, Dictionary<string, Dto.BankCardDto> bankCardDic, int page = 1, int pageSize = 50);
        List<Dto.PhoneRelationshipDto> GetPhoneBillRelationAnalysis(Dto.PhoneRelationSearchDto searchDto);
        List<Dto.BankRelationshipDto> GetBankBillRelationAnalysis(Dto.BankRelationSearchDto searchDto);
        List<Dto.ManualRelationshipDto> GetTaskManualRelationAnalysis(string taskId);
        /// <summary>
        /// Returns the call-date range of a task as a RelationDateTime; the bank-card form is
        /// declared further down.
        /// </summary>
        Dto.RelationDateTime GetPhoneMinAndMaxCallDate(string taskId, List<string> phoneList);
        Dto.PhoneDetailStaticDto GetPhoneDetailStatic(string taskId, string phone);
        Dto.BankCardStaticDto GetBankCardInfoStatic(string taskId, string cardNo);
        List<Dto.SurveyArchiveDto> GetSurveyarchiveByPhoneNo(string taskId, string phone);
        List<Dto.SurveyArchiveDto> GetSurveyarchiveByAccountNo(string taskId, string accountNumber);
        Dto.RelationDateTime GetBankCardMinAndMaxCallDate(string taskId, List<string> cardList);
        /// <summary>
        /// Both date bounds are nullable, so either end of the range may be left unset.
        /// </summary>
        List<Dto.PhoneDetailsDto> GetPhoneDetailsListByPhoneMapping(string taskId, string phone_0, string phone_1, DateTime? beginDate, DateTime? endDate);
        List<Dto.PhoneDetailsDto> GetPhoneDetailsList(String taskId, List<string> phoneList);
        Dto.DataPaging<Dto.PhoneDetailsDto> GetAllPhoneData(string taskId, int page = 1, int pageSize = 50);
        int GetPhoneDetailsCount(string taskID, string phone);
        Dto.PhoneDetailsBasicDto GetPhoneDetailsBasic(string taskId, string phone);
        int GetOtherNoTotalByPhone(string taskId, string phone);
        int GetOtherNumberTotalByAccountNumber(string taskId, string accountNumber);
        List<Dto.BankCardDetailsDto> GetBankCardDetailsList(string taskID, string bankCardNO);
        /// <summary>
        /// Like the method above, this has nullable date bounds; the parameter is named beingDate
        /// here.
        /// </summary>
        List<Dto.PhoneDetailsDto> GetPhoneDetailsListByPersonPhoneMapping(string taskId, string personId, string phone, DateTime? beingDate, DateTime? endDate);
        List<Dto.PhoneDetailsDto> GetPhoneDetailsListByPersonMapping(string taskId, string personId_0, string personId_1, DateTime? beingDate, DateTime? endDate);
        /// <summary>
        /// Takes two separate card lists, together with nullable date bounds and nullable amount
        /// bounds.
        /// </summary>
        List<Dto.BankCardDetailsDto> GetBankCardDetailsListByPersonBankCardRelation(string taskID, List<string> bankCardListOne, List<string> bankCardListTwo, DateTime? beginDate, DateTime? endDate, decimal? startMoney, decimal? endMoney);
        /// <summary>
        /// Overloaded to delete the calls of one phone or of a list of phones; the bank bills below
        /// are deleted the same way.
        /// </summary>
        void DeletePhoneCallList(string taskId, string phone);
        void DeletePhoneCallList(string taskId, List<string> phones);
        int GetBankCardDetailsCount(string taskID, string bankCardNO);
        void DeleteBankBillByNumber(string taskId, string accountNumber);
        void DeleteBankBillByNumber(string taskId, List<string> accountNumbers);
        /// <summary>
        /// Unlike the other paged listings, this one takes no task id.
        /// </summary>
        Dto.DataPaging<Dto.BankCardAttibutionDto> GetAllBankCardAttibutionData(int page = 1, int pageSize = 50);
        /// <summary>
        /// Returns BankCardDto lists grouped under int keys. The balance, time-span and low-amount
        /// filters are all nullable.
        /// </summary>
        Dictionary<int, List<Dto.BankCardDto>> GetBankBillFastInOutAnalysis(string taskId, List<string> cardNos, decimal? inOutblance, int? inOutTimeSpan, decimal? lowFilterMoney);
        List<Dto.BankCardSimpleDto> GetBankCardArchives(string taskId, List<string> cards);
        List<Dto.PersonSimpleDto> GetPersonArchives(string taskId, List<string> personNames);
        List<Dto.BankCardDetailsDto> GetBankCardDetailsByFilter(Dto.BankCardDetailsSearchDto search);
        List<Dto.BankCardDetailsDto> GetCashInOutBankFlowList(Dto.BankCardDetailsSearchDto search);
        List<Dto.PhoneStaticDto> GetPhoneStatistics(Dto.PhoneRelationSearchDto searchDto);
        List<Dto.BankCardStaticDto> GetBankCardStatistics(Dto.BankRelationSearchDto searchDto);
        List<Dto.BankCardStaticDto> GetOtherStaticsByAccount(Dto.OtherStaticsByAccountSearchDto searchDto);
        List<Dto.BankCardStaticDto> GetAccountNumberInAndOutStatics(Dto.OtherStaticsByAccountSearchDto searchDto);
        List<Dto.PhoneJzmAnalysisDto> GetJzAnalysis(Dto.JzAnalysisSearchDto search);
        List<Dto.PersonStaticDto> GetPersonStatic(string taskId, List<string> personNames);
        List<Dto.BillTrendStaticDto> GetBillTrendStatistics(Dto.BillTrendSearchDto search);
        /// <summary>
        /// Takes a single search DTO and returns a FastInOutTacticsDto, unlike the dictionary
        /// returned by the fast in-out method above.
        /// </summary>
        Dto.FastInOutTacticsDto GetBankBillFastInOutAnalysisForTactics(Dto.FastInOutSearcherDto search);
        /// <summary>
        /// The WeChat methods that follow mirror the bank ones: filtered bill list, archives,
        /// static data, count, survey archives, users and deletion by number.
        /// </summary>
        List<Dto.WXBillDto> GetWXBillListByFilter(Dto.WXBillSearchDto search);
        List<Dto.WXAccountSimpleDto> GetWXAccountArchives(string taskId, List<string> cards);
        Dto.WXAccountStaticDto GetWXAccountStatic(string taskId, string account);
        int GetWXBillsCount(string taskId, string account);
        List<Dto.SurveyArchiveDto> GetSurveyarchiveByWXAccount(string taskId, string account);
        List<Dto.AnalyCardUserDto> GetWXAccountUsers(string taskId);
        void DeleteWXBillsByNumber(string taskId, List<string> accountNumbers);
}
}
