/*
 * Undoes an icon change by putting back each selected node's previous icon collection, looked up
 * by node id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Miverio.IA.Client.Navigation;
using EvroNix.DataSynchronization;
using EvroNix.Schedules;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 组织图ViewModel
    /// </summary>
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 撤销修改标签图片
        /// </summary>
        /// <param name="selectItems"></param>
        /// <param name="oldIconsDic"></param>
        private void ChangeIconsUndo(List<OrgTeamViewModel> selectItems, Dictionary<string, ObservableCollection<IconModel>> oldIconsDic)
        {
            foreach (var item in selectItems)
            {
                TextInfoModel textInfo = item.Content as TextInfoModel;
                // Items whose content is not a TextInfoModel, or whose id has no saved entry, are
                // skipped.
                if (textInfo != null && oldIconsDic.ContainsKey(item.Id))
                {
                    textInfo.Icons = oldIconsDic[item.Id];
                    // Nodes with a schedule also push a schedule change tagged as an icon edit.
                    if (textInfo.HasSchedule)
                    {
                        this.PushScheduleChanged(textInfo, ScheduleOperateEnum.Icon);
                    }
                }
            }
        }
    }
}
