/*
 * Declares storage and lookup of bank account owner info, bank cards and bank attribution records.
 * Owner info and attribution records are addressed by a string id, and each is saved through a
 * method that returns a string. Bank cards are looked up by task plus card number, target id or a
 * list of either.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface IBankDataManager
    {
        /// <summary>
        /// Owner info can be fetched either by record id or by account number.
        /// </summary>
        BankCardUserInfoDto GetBankAccountInfoById(string id);
        BankCardUserInfoDto GetBankAccountInfoByAccount(string account);
        /// <summary>
        /// Paged search: key and field are passed along with pageIndex and pageSize.
        /// </summary>
        List<BankCardUserInfoDto> GetBankAccountInfoList(string key, string field, int pageIndex, int pageSize);
        bool DeleteBankAccountInfo(string id);
        /// <summary>
        /// The single and bulk deletes both report their outcome as a bool.
        /// </summary>
        bool DeleteBankAccountInfos(List<string> ids);
        string SaveBankAccountInfo(BankCardUserInfoDto bankCardUserInfoDto);

        /// <summary>
        /// 列表编辑画面--【修改】-根据任务id，目标对象id查询银行卡数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="targetId"></param>
        /// <returns></returns>
        BankCardDto GetBankCardInfo(string taskId, string targetId);

        /// <summary>
        /// 关系图详情--目标选取--根据指标ID去这些指标数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<BankCardDto> GetBankCardList(List<string> list);

        /// <summary>
        /// 通过银行卡查询银行卡信息
        /// </summary>
        /// <returns></returns>
        BankCardDto GetBankCardInfoByNO(string taskID, string bankCardNO);

        /// <summary>
        /// Looks up many card numbers within one task. GetBankCardByAccountNumber below takes a
        /// list with no task id.
        /// </summary>
        List<BankCardDto> GetBankCardListByCardNos(string taskId, List<string> cardNos);

        /// <summary>
        /// Returns all of a task's cards, with no filter argument.
        /// </summary>
        List<BankCardDto> GetTaskBankCardList(string taskId);

        /// <summary>
        /// GetBankCardByAccountNumber
        /// </summary>
        /// <param name="accountList"></param>
        List<BankCardDto> GetBankCardByAccountNumber(List<string> accountList);


        string SaveBankAttribution(BankAttributionDto bankAttributionDto);
        bool DeleteBankAttribution(string id);
        /// <summary>
        /// The paged attribution list comes back wrapped in a BankAttriDto rather than as a plain
        /// list, while GetBankAttributionById returns a single BankAttributionDto.
        /// </summary>
        BankAttriDto GetBankAttributionList(string key, int pageIndex, int pageSize);
        BankAttributionDto GetBankAttributionById(string id);
    }
}
