/*
 * Fills the duplicate bank-transaction window: after the base setup it casts each ImportBase in
 * the list passed as ExtraData to BankBillDataDto and binds the result.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 银行重复交易流水：导入时判为重复的 BankBillDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(BankRepeatView))]
    public class BankRepeatViewModel : RepeatDataBaseViewModel<BankBillDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // If ExtraData is not a List<ImportBase>, ItemSource ends up null; an element of
            // another type throws InvalidCastException.
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (BankBillDataDto)T)?.ToList();
        }
    }
}
