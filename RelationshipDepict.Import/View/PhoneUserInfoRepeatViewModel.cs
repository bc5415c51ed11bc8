/*
 * Fills the duplicate phone user-info window: after the base setup it casts each ImportBase in the
 * list passed as ExtraData to PhoneUserInfoDataDto and binds the result.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 手机用户资料重复数据：导入时判为重复的 PhoneUserInfoDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(PhoneUserInfoRepeatView))]
    public class PhoneUserInfoRepeatViewModel : RepeatDataBaseViewModel<PhoneUserInfoDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (PhoneUserInfoDataDto)T)?.ToList();
        }
    }
}
