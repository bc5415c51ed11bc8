/*
 * Fills the duplicate call-record window: after the base setup it casts each ImportBase in the
 * list passed as ExtraData to MobileDataDto and binds the result.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 话单重复数据：导入时判为重复的 MobileDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(MobileDataViewView))]
    public class MobileDataViewViewModel : RepeatDataBaseViewModel<MobileDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (MobileDataDto)T)?.ToList();
        }
    }
}
