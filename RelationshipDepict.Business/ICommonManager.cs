/*
 * Fills in owner and note details on a task's phone-bill and bank-bill lists; both methods return
 * void.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 公共方法管理类
    /// </summary>
    public interface ICommonManager
    {
        /// <summary>
        ///从数据表中获取电话主账户和备注信息
        /// </summary>
        /// <param name="bankBills"></param>
        void SetPhoneUserInfo(string taskId,List<PhoneDetailsDto> bankBills);

        /// <summary>
        /// Also takes a string-keyed BankCardDto dictionary, the same dictionary type that
        /// GetAllBankData accepts.
        /// </summary>
        void SetBankAccountInfo(string taskId, List<BankCardDetailsDto> bankBills, Dictionary<string, BankCardDto> bankCardDic);
    }
}
