/*
 * Merges several person nodes on the relation diagram into one person, inside a single undo/redo
 * transaction so the whole merge can be reversed as one step. The merged person comes from
 * GetMergePerson, and its name is checked against the other nodes on the diagram and against the
 * service before anything changes; declining either confirmation returns before any edit. Links
 * touching the merged people are taken off the diagram, and cache and target-list changes are
 * wrapped as undoable commands. The merged node then replaces the originals at the first
 * original's position, and each outside link is redrawn against it.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region 合并
        /// <summary>
        /// 合并人物
        /// </summary>
        /// <param name="personModelList"></param>
        internal void MergePerson(List<PersonInfoModel> personModelList)
        {
            // Every diagram edit below runs inside this transaction; the early returns only leave
            // the using block and happen before any change is made.
            using (GetUndoRedoService().BeginTransaction(MergePersons))
            {
                PersonInfoModel newperson = GetMergePerson(personModelList);

                // The IDs of the people being merged are used to match link ends and to filter the
                // name and server checks.
                var tartetIds = personModelList.Select(T => T.Id).ToList();
                // Display names of the other person nodes only, so the merged people's own names
                // never trigger the duplicate-name prompt.
                var people = DiagramSource.InternalItems.Where(T => !(T.Content as PersonInfoModel == null) && !tartetIds.Contains(((PersonInfoModel)T.Content).Id)).Select(T => ((PersonInfoModel)T.Content).DisplayName).ToList();
                // Links with at least one end among the merged people; these are the only links
                // that must be removed and possibly redrawn.
                var links = DiagramSource.InternalLinks.Where(T => {
                    var L = T.Content as ManualRelationLink;
                    return L != null && (tartetIds.Any(a => a == L.SourceId) || tartetIds.Any(a => a == L.TargetId));
                }).ToList();

                //合并后的人物名字或绰号及任务ID查找TaskXXX是否存在，如果存在就给与提示
                var newpersonName = string.IsNullOrWhiteSpace(newperson.Name) ? newperson.Nickname : newperson.Name;
          
                // Name is used, or Nickname when Name is blank or whitespace.
                var isLocalExist= people.Contains(newpersonName);
                bool isContinue=false;
                if(isLocalExist)
                {
                    isContinue = ToolDialog.ShowConfirm("姓名或代号在该任务中已存在，是否继续进行操作？");
                    if (!isContinue)
                    {
                        return;
                    }
                }
                // The service lookup can return an existing person's ID for this task and name, or
                // null when there is none.
                var isExist = RelationshipServiceProxy.Instance.GetPersonExist(newperson.Id, TaskId, newpersonName, null);//先查询库中有无 人名字 如果有拿到ID ，拿不到就用当前人的老的人ID
               
                // IDs of people already in the delete cache; a match on one of these does not
                // count as a clash, since that person is being removed.
                var listids = GetDelete(DeleteCacheItems.ToList()).Where(T => T != null).Select(T => T.Id).ToList();//拿到删除的人的列表
                // A match on a merged or already deleted person is not a real duplicate.
                var isHaves = tartetIds.Union(listids).Contains(isExist);//最终确认是不是有重复的ID已经存在了
                if (isExist != null && !isHaves)
                {
                    // If the user already confirmed the local clash, the server clash is not asked
                    // about a second time.
                    if (!isContinue && !ToolDialog.ShowConfirm("姓名或代号在该任务中已存在，是否继续进行操作？"))
                    {
                        return;
                    }
                }
                
                // The links are removed here, before the old nodes are deleted, and are recreated
                // after the new node exists.
                foreach (var line in links)
                {
                    DiagramSource.RemoveLink(line);
                }
                // Links whose two ends are both merged people are dropped for good. For example,
                // merging A and B with links A–B, A–C and D–B drops A–B, while A–C and D–B stay
                // for redrawing.
                links.RemoveAll(t =>
                {
                    var L = t.Content as ManualRelationLink;
                    return L != null && personModelList.Any(p => L.SourceId == p.Id) && personModelList.Any(p => L.TargetId == p.Id);
                });
                // Read once, so the redo and undo lambdas share the same answer.
                bool isTarget = newperson.IsFollow == 1;
                // Redo adds the merged person to the target list when it is followed, and undo
                // removes it again.
                var addCom = new UndoableDelegateCommand(AddTargets, redo =>
                {
                    if (isTarget)
                    {
                        MainViewModel.TargetObjectView.AddTarget(newperson);
                    }
                },
                undo =>
                {
                    if (isTarget)
                    {
                        MainViewModel.TargetObjectView.RemoveTarget(newperson);
                    }
                });
                ExcuteCommand(addCom);
                // Redo leaves the merged person only in the update cache, and undo moves it back
                // to the delete cache.
                var updeteCom = new UndoableDelegateCommand(UpdateItem, redo =>
                {
                    UpdateCacheItems.Add(newperson);

                    DeleteCacheItems.Remove(newperson);
                },
               undo =>
               {
                   UpdateCacheItems.Remove(newperson);
                   DeleteCacheItems.Add(newperson);
               });
                ExcuteCommand(updeteCom);
                // The person is marked as a merge result, so merging it again later takes the
                // isMerge branch below.
                newperson.OperationType = OperationType.Merge;

                // One undoable command per original person; each original goes into the delete
                // cache.
                personModelList.ForEach(p =>
                {
                    // Only an original that was itself a merge result and is followed is also
                    // taken off the target list and out of ModelContainer.
                    bool isMerge = p.OperationType == OperationType.Merge;
                    var isOfficialAccounts = p.IsFollow == 1;
                    var com = new UndoableDelegateCommand(AddTargets, redo =>
                    {
                        if (isMerge && isOfficialAccounts)
                        {
                            MainViewModel.TargetObjectView.RemoveTarget(p);
                            ModelContainer.Current.Remove(p, "");
                        }
                        DeleteCacheItems.Add(p);
                    }, undo =>
                    {
                        if (isMerge && isOfficialAccounts)
                        {
                            MainViewModel.TargetObjectView.AddTarget(p);
                            ModelContainer.Current.GetObject(p, false, "");
                        }
                        DeleteCacheItems.Remove(p);
                    });
                    ExcuteCommand(com);
                });
                // The merged person takes the place of the first merged node.
                var position = DiagramSource.InternalItems.FirstOrDefault(T => ((IEnumerable<object>)personModelList).Contains(T.Content))?.Position ?? new Point();
                // Every node whose content is one of the merged people is deleted.
                DiagramSource.Delete(DiagramSource.InternalItems.Where(T => ((IEnumerable<object>)personModelList).Contains(T.Content)).ToArray());
                var personNode = DiagramSource.AddNodeItem(newperson);

                // Position was captured before the delete; when no node matched it stays the
                // default Point.
                personNode.Position = position;
                // Every remaining link has exactly one end among the merged people, so each one
                // matches exactly one branch below.
                foreach (var line in links)
                {
                    var manulRelation = line.Content as ManualRelationLink;
                    // The source was merged, so the new link runs from the merged node to the old
                    // target. In the example above, A–C becomes merged–C.
                    if (tartetIds.Any(a => a == manulRelation.SourceId))
                    {
                        ManualRelationLink relation = new ManualRelationLink()
                        {
                            SourceId = newperson.Id,
                            TargetId = line.Target.Id,
                            Relation = new List<RelationLinkBase>(),
                            LinkType = manulRelation.LinkType,
                            LineType = manulRelation.LineType,
                            OperationType = OperationType.New
                        };
                        // The nested relation carries the old link's Content as a manual-type
                        // entry inside the new link's Relation list.
                        ManualRelationLink l = new ManualRelationLink()
                        {
                            Content = manulRelation.Content,
                            LinkType = LinkTypeEnum.手工
                        };

                        relation.Relation.Add(l);
                        relation.Content = manulRelation.Content;
                        DiagramSource.AddLinkItem(relation, personNode, line.Target);
                    }
                    else if (tartetIds.Any(a => a == manulRelation.TargetId))
                    {
                        // The target was merged, so the new link keeps the old source. In the
                        // example above, D–B becomes D–merged.
                        ManualRelationLink relation = new ManualRelationLink()
                        {
                            SourceId = line.Source.Id,
                            TargetId = newperson.Id,
                            Relation = new List<RelationLinkBase>(),
                            LinkType = manulRelation.LinkType,
                            LineType = manulRelation.LineType,
                            OperationType = OperationType.New
                        };
                        ManualRelationLink l = new ManualRelationLink()
                        {
                            Content = manulRelation.Content,
                            LinkType = LinkTypeEnum.手工
                        };

                        relation.Relation.Add(l);
                        relation.Content = manulRelation.Content;
                        // The link is attached to the old source node and the new merged node.
                        DiagramSource.AddLinkItem(relation, line.Source, personNode);
                    }
                }
                //设置链接线发生变化
                RefreshPersonRelations(new PersonDto[] { newperson.MapToDto() });
            }
        }
        #endregion
    }
}
