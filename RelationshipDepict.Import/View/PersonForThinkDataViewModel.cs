/*
 * Fills the repeat-data list by casting each ImportBase item in ExtraData to
 * PersonForThinkDataDto.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Import.View;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    [RegisterViewModelUrl(typeof(PersonForThinkDataView))]
    public class PersonForThinkDataViewModel: RepeatDataBaseViewModel<PersonForThinkDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // ExtraData is read after base initialization; if it is not a List<ImportBase>,
            // ItemSource becomes null. A single element of another type makes the cast throw.
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (PersonForThinkDataDto)T)?.ToList();
        }
    }
}
