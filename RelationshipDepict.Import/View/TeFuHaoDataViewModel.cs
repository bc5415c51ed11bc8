/*
 * Shows the TeFuHaoDataDto rows handed to the view on navigation, casting each ImportBase entry of
 * ExtraData into the typed item source. The base class processes the rest of the parameters.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 特服号重复数据：导入时判为重复的 TeFuHaoDataDto 行
    /// </summary>
    [RegisterViewModelUrl(typeof(TeFuHaoDataView))]
    public class TeFuHaoDataViewModel : RepeatDataBaseViewModel<TeFuHaoDataDto>
    {
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // If ExtraData is not a List<ImportBase>, ItemSource becomes null. An entry of any
            // other ImportBase subtype makes the cast throw.
            ItemSource = (ExtraData as List<ImportBase>)?.Select(T => (TeFuHaoDataDto)T)?.ToList();
        }
    }
}
