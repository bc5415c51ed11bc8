/*
 * Fills the repeat-data list by casting each ImportBase item in ExtraData to WXRegisterInfoDto;
 * ItemSource is null if ExtraData is not a List<ImportBase>.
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
    [RegisterViewModelUrl(typeof(WXRegRepeatView))]
    public class WXRegRepeatViewModel : RepeatDataBaseViewModel<WXRegisterInfoDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (WXRegisterInfoDto)T)?.ToList();
        }
    }
}
