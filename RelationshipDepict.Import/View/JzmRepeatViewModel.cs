/*
 * Fills the duplicate base-station code window: after the base setup it casts each ImportBase in
 * the list passed as ExtraData to BaseStationCodeDataDto and binds the result.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 基站码重复数据：导入时判为重复的 BaseStationCodeDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(JzmRepeatView))]
    public class JzmRepeatViewModel : RepeatDataBaseViewModel<BaseStationCodeDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (BaseStationCodeDataDto)T)?.ToList();
        }
    }
}
