/*
 * Applies imports, deletions, person assignments and target marking to the relationship diagram,
 * and merges or places nodes to match. Public handlers usually reread the task elements first,
 * then either run a relation analysis that can add items or only refresh relations for items
 * already drawn. Multi-step changes run inside one undo/redo transaction so a single undo reverts
 * them together. UpdateCacheItems collects the models that change; undoable commands add and
 * remove them so undo and redo keep that list in step with the diagram. Merging reattaches a
 * node's links to a person node, then deletes the node.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 导入、关联与合并后更新关系图
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region 导入
        /// <summary>
        /// 话单导入完成：canAdd 时对识别出的号码做通话关系分析，否则只刷新图中已有号码的关系
        /// </summary>
        public void AddImportPhones(List<string> phones, bool canAdd)
        {
            // An empty or null list returns before the task elements are reread, so nothing on the
            // diagram changes.
            if (phones == null || phones.Count == 0)
                return;
            GetCurrentTaskElements();
            if (canAdd)
            {
                // With canAdd the analysis may bring new numbers onto the diagram; otherwise only
                // numbers already drawn get their links redrawn.
                PhoneRelationAnalysis(new PhoneRelationSearchDto { TaskId = TaskId, PhoneList = phones });
            }
            else
            {
                RefreshPhoneRelations(phones);
            }
        }

        /// <summary>
        /// 银行流水导入完成：canAdd 时对识别出的账号做资金关系分析，否则只刷新图中已有账号的关系
        /// </summary>
        public void AddImportBankCards(List<string> bankCards, bool canAdd)
        {
            if (bankCards == null || bankCards.Count == 0)
                return;
            GetCurrentTaskElements();
            if (canAdd)
            {
                BankRelationAnalysis(new BankRelationSearchDto { TaskId = TaskId, BankCodeList = bankCards });
            }
            else
            {
                RefreshBankRelations(bankCards);
            }
        }

        /// <summary>
        /// 人员导入完成：导入的人员（只在导入的合并结果中，尚未保存）不在图中的加入图中并画出其关系，
        /// 图中已有的换成导入后的数据；都随图表保存
        /// </summary>
        public void AddImportPerson(List<PersonDto> persons, bool canAdd)
        {
            // Task elements are reread with the imported persons even when canAdd is false or the
            // list is null, so the early return below skips only the diagram changes.
            GetCurrentTaskElements(persons);
            if (!canAdd || persons == null)
                return;
            // Persons with a null Id are left out of the analysis and of the update below.
            var ids = persons.Where(T => T?.Id != null).Select(T => T.Id).ToList();
            using (GetUndoRedoService().BeginTransaction(""))
            {
                PersonRelationAnalysis(ids);
                // The on-diagram person models are collected after the analysis step. Distinct
                // keeps one entry when several nodes show the same model object.
                var onChart = DiagramSource.InternalItems.Select(T => T.Content as PersonInfoModel).Where(T => T != null && ids.Contains(T.Id)).Distinct().ToList();
                // The snapshot is taken before the update command runs, so undo can write the
                // pre-import data back into the same models.
                var before = onChart.Select(T => T.MapToDto()).ToList();
                ExcuteCommand(new UndoableDelegateCommand(AddNode, redo => UpdatePersons(persons), undo => UpdatePersons(before), null));
                foreach (var person in onChart)
                {
                    // Each updated person is queued for saving through an undoable command, so
                    // undo also removes it from the save list.
                    ExcuteCommand(new UndoableDelegateCommand(AddNode, redo => UpdateCacheItems.Add(person), undo => UpdateCacheItems.Remove(person), null));
                }
            }
        }

        /// <summary>
        /// 话单导入窗口关闭：刷新这些号码的关系
        /// </summary>
        public void UpdateAddImportPhones(List<string> phones)
        {
            GetCurrentTaskElements();
            if (phones != null && phones.Count > 0)
            {
                RefreshPhoneRelations(phones);
            }
        }

        /// <summary>
        /// 银行流水导入窗口关闭：刷新这些账号的关系
        /// </summary>
        public void UpdateImportBankCards(List<string> bankCards)
        {
            GetCurrentTaskElements();
            if (bankCards != null && bankCards.Count > 0)
            {
                RefreshBankRelations(bankCards);
            }
        }

        /// <summary>
        /// 人员导入窗口关闭：图中这些人员换成最新数据
        /// </summary>
        public void UpdateAddImportPerson(List<string> personIds)
        {
            GetCurrentTaskElements();
            if (personIds == null)
                return;
            // Only ids found in personsDic are updated; unknown ids are ignored.
            UpdatePersons(personsDic.Where(T => personIds.Contains(T.Key)).Select(T => T.Value).ToList());
        }

        private void UpdatePersons(List<PersonDto> persons)
        {
            // Duplicate Ids keep the first DTO. For example, two imported rows with Id "A" apply
            // only the first row to every node showing person "A".
            var dtos = persons.Where(T => T?.Id != null).GroupBy(T => T.Id).ToDictionary(g => g.Key, g => g.First());
            foreach (var person in DiagramSource.InternalItems.Select(T => T.Content as PersonInfoModel).Where(T => T != null && dtos.ContainsKey(T.Id)).Distinct().ToList())
            {
                // The DTO is copied into the existing model object rather than replacing it, so
                // every node that shares the model shows the new data.
                person.MapToModel(dtos[person.Id]);
                person.UpdatePropertyChanged();
            }
        }

        /// <summary>
        /// 删除了号码的话单明细：重新画出与该号码相连的通联连线
        /// </summary>
        public void RemovePhoneDetail(string phone)
        {
            // The map can hold several nodes for one number, and every one of them is handled.
            var nodes = GetDiagramAllPhones();
            if (phone == null || !nodes.ContainsKey(phone))
                return;
            using (GetUndoRedoService().BeginTransaction(""))
            {
                // Old phone links on every node for this number are removed before the redraw, so
                // links that depended on the deleted detail do not survive. Both steps share one
                // transaction.
                RemoveOldRelationAnyNode<PhoneRelationLink>(nodes[phone].Select(T => T.Id).ToList());
                RefreshPhoneRelations(new List<string> { phone });
            }
        }

        /// <summary>
        /// 删除了账号的流水明细：重新画出与该账号相连的资金连线
        /// </summary>
        public void RemoveBankCardDetail(string bankCard)
        {
            var nodes = GetDiagramAllBankCards();
            if (bankCard == null || !nodes.ContainsKey(bankCard))
                return;
            using (GetUndoRedoService().BeginTransaction(""))
            {
                RemoveOldRelationAnyNode<BankRelationLink>(nodes[bankCard].Select(T => T.Id).ToList());
                RefreshBankRelations(new List<string> { bankCard });
            }
        }

        /// <summary>
        /// 号码关联到人员后：重读人员要素，刷新该号码的关系
        /// </summary>
        public void ChangedPhonePerson(string phone, string personId)
        {
            // Task elements are reread first, so the refresh below sees the new person assignment.
            GetCurrentTaskElements();
            RefreshPhoneRelations(new List<string> { phone });
        }

        /// <summary>
        /// 账号关联到人员后：重读人员要素，刷新该账号的关系
        /// </summary>
        public void ChangedBankCardPerson(string bankCard, string personId)
        {
            GetCurrentTaskElements();
            RefreshBankRelations(new List<string> { bankCard });
        }

        /// <summary>
        /// 号码设为目标后（type 为 BankCard 或 Phone）：图中该号码的节点标为目标，加入目标对象
        /// </summary>
        public void SetTarget(string type, string number)
        {
            // Any type other than "BankCard" or "Phone" gives null and the method returns.
            var nodes = type == "BankCard" ? GetDiagramAllBankCards() : type == "Phone" ? GetDiagramAllPhones() : null;
            if (nodes == null || number == null || !nodes.ContainsKey(number))
                return;
            foreach (var model in nodes[number].Select(T => T.Content as TargetObjectModel).Where(T => T != null))
            {
                model.IsFollow = 1;
                // If the target object view is null, the node is still marked as followed but no
                // target is added.
                MainViewModel.TargetObjectView?.AddTarget(model as ISynModel);
            }
        }

        /// <summary>
        /// 自定义导入：对象加入图中，再按对象 Id 画出其间的连线
        /// </summary>
        public void AddCustomImportData(Tuple<List<IContentProperty>, List<ManualRelationLink>> data)
        {
            if (data == null)
                return;
            using (GetUndoRedoService().BeginTransaction(""))
            {
                var nodes = new Dictionary<string, RelationshipNode>();
                foreach (var model in data.Item1 ?? new List<IContentProperty>())
                {
                    // An object whose Id is already on the diagram reuses that node instead of
                    // adding a duplicate.
                    var node = DiagramSource.InternalItems.FirstOrDefault(T => T.Id == model.Id) ?? DiagramSource.AddNodeItem(model);
                    if (node != null && model.Id != null)
                    {
                        nodes[model.Id] = node;
                        // A model that is not an ISynModel adds null here, which the RemoveAll
                        // below clears out.
                        UpdateCacheItems.Add(model as ISynModel);
                    }
                }
                UpdateCacheItems.RemoveAll(T => T == null);
                foreach (var link in data.Item2 ?? new List<ManualRelationLink>())
                {
                    // A link is drawn only when both ends are among the imported objects that got
                    // a node. A link to a node that was on the diagram before but is not in this
                    // import is skipped.
                    if (link.SourceId != null && link.TargetId != null && nodes.ContainsKey(link.SourceId) && nodes.ContainsKey(link.TargetId))
                    {
                        link.TaskId = TaskId;
                        // CapDirection is kept as the string form of CapDir before the link is
                        // added.
                        link.CapDirection = link.CapDir.ToString();
                        DiagramSource.AddLinkItem(link, nodes[link.SourceId], nodes[link.TargetId]);
                    }
                }
            }
            // Layout runs after the transaction has closed.
            Layout();
        }
        #endregion

        #region 合并
        /// <summary>
        /// 图中与这些人员同名的人员合为一人
        /// </summary>
        void MergeSameNamePerson(List<PersonDto> persons)
        {
            // Empty and null names are ignored, so unnamed persons are never merged.
            var names = persons.Select(T => T.Name).Where(T => !string.IsNullOrEmpty(T)).Distinct().ToList();
            var groups = DiagramSource.InternalItems.Select(T => T.Content as PersonInfoModel)
                .Where(T => T != null && names.Contains(T.Name)).Distinct()
                .GroupBy(T => T.Name).Where(g => g.Count() > 1).ToList();
            foreach (var group in groups)
            {
                MergePerson(group.ToList());
            }
        }

        /// <summary>
        /// 银行卡归属人员后，卡节点并入人员节点
        /// </summary>
        void MergeBankCard(RelationshipNode node, BankCardInfoModel card, PersonInfoModel newAddPerson)
        {
            MergeIntoPerson(node, card.PersonID, newAddPerson);
        }

        /// <summary>
        /// 号码归属人员后，号码节点并入人员节点
        /// </summary>
        void MergePhone(RelationshipNode node, PhoneInfoModel phone, PersonInfoModel newAddPerson)
        {
            MergeIntoPerson(node, phone.PersonID, newAddPerson);
        }

        /// <summary>
        /// 节点的连线改接到人员节点（图中没有该人员时在原处加入 newAddPerson，保存图表时一并保存），再删去原节点
        /// </summary>
        private void MergeIntoPerson(RelationshipNode node, string personId, PersonInfoModel newAddPerson)
        {
            // The first node whose content is the person with this Id is the merge target.
            var personNode = DiagramSource.InternalItems.FirstOrDefault(T => T.Content is PersonInfoModel p && p.Id == personId);
            if (personNode == null && newAddPerson != null)
            {
                // The new person node takes the old node's position, so it appears where the
                // merged node was.
                personNode = DiagramSource.AddNodeItem(newAddPerson);
                if (personNode != null)
                {
                    personNode.Position = node.Position;
                    ExcuteCommand(new UndoableDelegateCommand(AddNode, redo => UpdateCacheItems.Add(newAddPerson), undo => UpdateCacheItems.Remove(newAddPerson), null));
                }
            }
            // The method returns when no person node exists and none could be added, or when the
            // node already is the person node.
            if (personNode == null || personNode == node)
                return;
            FoldNodeInto(node, personNode);
        }

        /// <summary>
        /// 节点的连线改接到 into 节点（两端相同的连线不再保留），再删去该节点
        /// </summary>
        private void FoldNodeInto(RelationshipNode node, RelationshipNode into)
        {
            // Links touching the node are collected before it is deleted, so they can be recreated
            // against the new end.
            var links = DiagramSource.InternalLinks.Where(T => T.Source == node || T.Target == node).ToList();
            DiagramSource.Delete(node);
            foreach (var link in links)
            {
                var source = link.Source == node ? into : link.Source;
                var target = link.Target == node ? into : link.Target;
                // A link between the node and the target node would end on the same node at both
                // ends, so it is dropped. For example, card→person becomes person→person and is
                // not re-added.
                if (source == target)
                    continue;
                if (link.Content is RelationLinkBase content)
                {
                    // Stored end Ids follow the new ends, so a saved chart reconnects the same
                    // nodes.
                    content.SourceId = source.Id;
                    content.TargetId = target.Id;
                }
                DiagramSource.AddLinkItem(link.Content, source, target);
            }
        }
        #endregion

        #region 加入图中
        /// <summary>
        /// 快进快出分析结果加入图中：左侧为转入卡，右侧为转出卡，上方为两边都有的卡
        /// </summary>
        void AddToDiagram(List<BankCardInfoModel> cards, List<AccountanalysisLayoutModel> layouts, List<string> targets, string caption)
        {
            using (GetUndoRedoService().BeginTransaction(caption))
            {
                var diagramCards = GetDiagramAllBankCards();
                var targetNodes = targets.Where(T => diagramCards.ContainsKey(T)).SelectMany(T => diagramCards[T]).ToList();
                // New cards are placed around the average position of the target cards on the
                // diagram. With no targets drawn, the center is (0,0).
                var center = targetNodes.Count > 0
                    ? new Point(targetNodes.Average(T => T.Position.X), targetNodes.Average(T => T.Position.Y))
                    : new Point();
                var offsets = new Dictionary<string, int>();
                foreach (var card in cards)
                {
                    // Cards already on the diagram keep their place but are still included in the
                    // refresh below.
                    if (diagramCards.ContainsKey(card.AccountNumber))
                        continue;
                    var node = DiagramSource.AddNodeItem(card);
                    if (node == null)
                        continue;
                    // The layout entry is marked used after placement, so a second card with the
                    // same Id cannot take the same entry.
                    var layout = layouts.FirstOrDefault(T => T.AccountId == card.Id && !T.IsLayout);
                    var side = layout?.LayoutStr ?? "LayoutTop";
                    // Each side keeps its own counter, starting at 0. For example, the second left
                    // card with center (500,400) gets (200,500).
                    offsets.TryGetValue(side, out var index);
                    offsets[side] = index + 1;
                    switch (side)
                    {
                        case "LayoutLeft":
                            node.Position = new Point(center.X - 300, center.Y + index * 100);
                            break;
                        case "LayoutRight":
                            node.Position = new Point(center.X + 300, center.Y + index * 100);
                            break;
                        default:
                            // Cards with no layout entry, or with an unrecognised side, are spread
                            // to the right along a row 250 above the center, 150 apart.
                            node.Position = new Point(center.X + index * 150, center.Y - 250);
                            break;
                    }
                    if (layout != null)
                    {
                        layout.IsLayout = true;
                    }
                }
                // Relations are refreshed for the new cards and the targets together, so links
                // between them get drawn.
                RefreshBankRelations(cards.Select(T => T.AccountNumber).Concat(targets).Distinct().ToList());
            }
        }

        /// <summary>
        /// 图表打开后：节点上的同步对象登记到 ModelContainer，连线带上案件 Id
        /// </summary>
        void RefreshDiagramData(Dictionary<string, RelationshipNode> nodes, List<RelationshipLink> links)
        {
            foreach (var node in nodes.Values)
            {
                // The model is passed to GetObject only when a lookup by its Id finds nothing, so
                // the call is skipped for objects ModelContainer already holds.
                if (node.Content is ISynModel model && model.Id != null && ModelContainer.Current.GetObject(model.Id) == null)
                {
                    ModelContainer.Current.GetObject(model);
                }
            }
            foreach (var link in links)
            {
                if (link?.Content is RelationLinkBase content)
                {
                    // Every loaded link gets the current TaskId, whatever task it carried when it
                    // was saved.
                    content.TaskId = TaskId;
                }
            }
        }
        #endregion
    }
}
