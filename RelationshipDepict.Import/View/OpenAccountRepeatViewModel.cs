/*
 * Fills the duplicate account-opening window: after the base setup it casts each ImportBase in the
 * list passed as ExtraData to OpenAccountDataDto and binds the result.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 银行开户重复数据：导入时判为重复的 OpenAccountDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(OpenAccountRepeatView))]
    public class OpenAccountRepeatViewModel : RepeatDataBaseViewModel<OpenAccountDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (OpenAccountDataDto)T)?.ToList();
        }
    }
}
