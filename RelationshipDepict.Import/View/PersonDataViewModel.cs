/*
 * Fills the duplicate person window: after the base setup it casts each ImportBase in the list
 * passed as ExtraData to PersonDataDto and binds the result.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 人员重复数据：导入时判为重复的 PersonDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(PersonDataView))]
    public class PersonDataViewModel : RepeatDataBaseViewModel<PersonDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (PersonDataDto)T)?.ToList();
        }
    }
}
