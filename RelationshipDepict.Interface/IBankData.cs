/*
 * Declares storage and lookup of bank account owner records, a task's bank cards and bank
 * attribution entries. Owner records and attributions each have one Save method that returns a
 * string id. Owner records can be deleted singly or in a batch. Owner and attribution listings are
 * paged by pageIndex and pageSize.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the bankData jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IBankData
    {
        Dto.BankCardUserInfoDto GetBankAccountInfoById(string id);
        Dto.BankCardUserInfoDto GetBankAccountInfoByAccount(string account);
        List<Dto.BankCardUserInfoDto> GetBankAccountInfoList(string key, string field, int pageIndex, int pageSize);
        bool DeleteBankAccountInfo(string id);
        bool DeleteBankAccountInfos(List<string> ids);
        string SaveBankAccountInfo(Dto.BankCardUserInfoDto bankCardUserInfoDto);
        Dto.BankCardDto GetBankCardInfoByNO(string taskId, string cardNo);
        Dto.BankCardDto GetBankCardInfo(string taskId, string id);
        /// <summary>
        /// Unlike the other card lookups, this one takes no task id and is searched only by account
        /// numbers.
        /// </summary>
        List<Dto.BankCardDto> GetBankCardByAccountNumber(List<string> accountList);
        List<Dto.BankCardDto> GetBankCardListByCardNos(string taskId, List<string> cardNos);
        List<Dto.BankCardDto> GetTaskBankCardList(string taskId);
        string SaveBankAttribution(Dto.BankAttributionDto bankAttributionDto);
        bool DeleteBankAttribution(string id);
        Dto.BankAttriDto GetBankAttributionList(string key, int pageIndex, int pageSize);
        Dto.BankAttributionDto GetBankAttributionById(string key);
    }
}
