/*
 * Draws relation analyses into the diagram for bank accounts, phone numbers and persons, all
 * through one pipeline. Relations are fetched and each phone, account or person id is mapped to
 * its nodes, each flagged true if it is already on the diagram or false if it was just built.
 * AddRelationAnalysisNodes adds the false nodes and flips their flags to true. The link converters
 * then pair up the nodes at both ends of each relation and merge relations that share a key.
 * AddRelationAnalysisLinks draws the result, replacing same-type links already drawn between the
 * same two nodes.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系分析：按号码、账号、人员查出关系，把关系两端的对象与连线加入关系图
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region 分析
        /// <summary>
        /// 资金关系分析：把所选账号的资金往来画入图中
        /// </summary>
        public void BankRelationAnalysis(BankRelationSearchDto search)
        {
            // A failure in any step, including the statistics refresh, is caught here and shown
            // with a message instead of being thrown.
            try
            {
                // All diagram changes happen inside this undo/redo transaction block, which ends
                // before the statistics are refreshed below.
                using (GetUndoRedoService().BeginTransaction(""))
                {
                    // A null account list becomes empty, so only the ids found in the relations
                    // get nodes.
                    var targets = search.BankCodeList ?? new List<string>();
                    var relations = GetBankRelation(search);
                    var idNodeRelations = ConverterBankCardRelationToNode(targets, relations);
                    // New nodes go onto the diagram before links are built, so every node a link
                    // refers to is present when the links are drawn.
                    AddRelationAnalysisNodes(idNodeRelations);
                    var links = ConverterBankRelationToLink(relations, idNodeRelations);
                    // No callback is passed, so drawn links are only returned, not reported one by
                    // one.
                    AddRelationAnalysisLinks<BankRelationLink>(GetRelationNodeDic(idNodeRelations), links, null);
                }
                DiagramSource.DataStatistics();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "资金关系分析失败");
            }
        }

        /// <summary>
        /// 通话关系分析：把所选号码的通联关系画入图中
        /// </summary>
        public void PhoneRelationAnalysis(PhoneRelationSearchDto search)
        {
            try
            {
                using (GetUndoRedoService().BeginTransaction(""))
                {
                    // A null phone list becomes empty, so only the numbers that appear in the
                    // relations are mapped to nodes.
                    var targets = search.PhoneList ?? new List<string>();
                    var relations = GetPhoneRelation(search);
                    var idNodeRelations = ConverterPhoneRelationToNode(targets, relations);
                    AddRelationAnalysisNodes(idNodeRelations);
                    var links = ConverterPhoneRelationToLink(relations, idNodeRelations);
                    AddRelationAnalysisLinks<PhoneRelationLink>(GetRelationNodeDic(idNodeRelations), links, null);
                }
                DiagramSource.DataStatistics();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "通话关系分析失败");
            }
        }

        /// <summary>
        /// 人员关系分析：所选人员加入图中，再画出其号码的通联、账号的资金往来与人工连线
        /// </summary>
        public void PersonRelationAnalysis(List<string> personIds)
        {
            // A null or empty list returns before any transaction opens. RefreshPersonRelations
            // with null persons also ends here.
            if (personIds == null || personIds.Count == 0)
                return;
            try
            {
                using (GetUndoRedoService().BeginTransaction(""))
                {
                    var idNodeRelations = ConverterPersonRelationToNode(personIds, GetManualRelation());
                    AddRelationAnalysisNodes(idNodeRelations);
                    // Numbers are collected from every selected person, with empty values dropped
                    // and duplicates merged. If two selected persons share number A, A is
                    // refreshed once.
                    var phones = personPhones.Where(T => personIds.Contains(T.Key)).SelectMany(T => T.Value).Select(T => T.EValue).Where(T => !string.IsNullOrEmpty(T)).Distinct().ToList();
                    var banks = personBanks.Where(T => personIds.Contains(T.Key)).SelectMany(T => T.Value).Select(T => T.EValue).Where(T => !string.IsNullOrEmpty(T)).Distinct().ToList();
                    // The phone and bank refreshes run only when there is something to refresh.
                    if (phones.Count > 0)
                    {
                        RefreshPhoneRelations(phones);
                    }
                    if (banks.Count > 0)
                    {
                        RefreshBankRelations(banks);
                    }
                    // Manual links are drawn last. By then the person nodes added above are on the
                    // diagram, which AddManualRelations requires for both ends.
                    AddManualRelations(personIds);
                }
                DiagramSource.DataStatistics();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "人员关系分析失败");
            }
        }

        /// <summary>
        /// 人员放入图中后，刷新其关系
        /// </summary>
        public void RefreshPersonRelations(IEnumerable<PersonDto> persons)
        {
            // Null entries are dropped. A null sequence yields a null list, which
            // PersonRelationAnalysis returns on at once.
            PersonRelationAnalysis(persons?.Where(T => T != null).Select(T => T.Id).ToList());
        }

        /// <summary>
        /// 单位放入图中后，画出与其相连的人工连线
        /// </summary>
        public void RefreshCompanyRelation(CompanyDto company)
        {
            // A null company or a company without an Id changes nothing. This path has no
            // try/catch, so errors reach the caller.
            if (company?.Id == null)
                return;
            using (GetUndoRedoService().BeginTransaction(""))
            {
                AddManualRelations(new List<string> { company.Id });
            }
        }

        /// <summary>
        /// 画出一端在 ids 中、两端都在图中且尚未画出的人工连线
        /// </summary>
        private void AddManualRelations(List<string> ids)
        {
            // Diagram items are indexed by Id. When several items share an Id, the first one is
            // used as the link end.
            var nodes = DiagramSource.InternalItems.Where(T => T.Id != null).GroupBy(T => T.Id).ToDictionary(g => g.Key, g => g.First());
            // These are the ids of manual links already on the diagram, so a relation is never
            // drawn twice.
            var drawn = new HashSet<string>(DiagramSource.InternalLinks.Select(T => (T.Content as ManualRelationLink)?.Id).Where(T => T != null));
            // Any relation with either end in ids is considered.
            foreach (var manual in GetManualRelation().Where(T => ids.Contains(T.SourceId) || ids.Contains(T.TargetId)))
            {
                // A relation is skipped if it is already drawn or if either end has no node on the
                // diagram.
                if (drawn.Contains(manual.Id) || !nodes.ContainsKey(manual.SourceId) || !nodes.ContainsKey(manual.TargetId))
                    continue;
                DiagramSource.AddLinkItem(manual, nodes[manual.SourceId], nodes[manual.TargetId]);
                // Recording the id means a relation listed twice is still drawn only once.
                drawn.Add(manual.Id);
            }
        }
        #endregion

        #region 节点
        /// <summary>
        /// 号码对应的节点：已在图中的号码节点（true）；否则号码所属人员的节点；再否则按查到的号码建新节点（false）
        /// </summary>
        public Dictionary<string, Dictionary<RelationshipNode, bool>> ConverterPhoneRelationToNode(List<string> target, List<PhoneRelationLink> relations, bool IsOnlyRefalshTarget = false)
        {
            var result = new Dictionary<string, Dictionary<RelationshipNode, bool>>();
            // Every number involved is gathered: both ends of each relation plus the targets,
            // without nulls or duplicates.
            var allPhones = relations.Select(T => T.SourceId).Concat(relations.Select(T => T.TargetId)).Concat(target).Where(T => T != null).Distinct().ToList();
            var dgmPhones = GetDiagramAllPhones();
            // Only numbers with no node on the diagram need a person lookup or a service query.
            var nphones = allPhones.Where(T => !dgmPhones.ContainsKey(T)).ToList();
            // These are the persons who own at least one of those numbers. Their nodes are looked
            // up or built once, up front, and reused for each number below.
            var rperson = personPhones.Where(T => T.Value.Exists(K => nphones.Contains(K.EValue))).Select(T => T.Key).ToList();
            var personPhoneNodes = ConverterPersonRelationToNode(rperson, new List<ManualRelationLink>());
            // The service is called only when some numbers are missing. A null reply counts as
            // empty, and for duplicate numbers the first record is kept.
            var phones = nphones.Count == 0 ? new Dictionary<string, PhoneDto>()
                : (RelationshipServiceProxy.Instance.GetPhoneListByPhons(TaskId, nphones) ?? new List<PhoneDto>())
                    .Where(T => T.PhoneNo != null).GroupBy(T => T.PhoneNo).ToDictionary(g => g.Key, g => g.First());
            foreach (var key in allPhones)
            {
                // Every number gets an entry, even one that ends up with no nodes; NodePairs then
                // yields no pairs for it.
                if (!result.TryGetValue(key, out var hm))
                {
                    hm = new Dictionary<RelationshipNode, bool>();
                    result.Add(key, hm);
                }
                // A number already on the diagram maps to all of its nodes, flagged true. With
                // IsOnlyRefalshTarget set, hidden or invisible nodes are left out.
                if (dgmPhones.ContainsKey(key))
                {
                    foreach (var node in dgmPhones[key])
                    {
                        if (!IsOnlyRefalshTarget || (node.Visibility == Visibility.Visible && !node.IsHide))
                        {
                            if (!hm.ContainsKey(node))
                            {
                                hm.Add(node, true);
                            }
                        }
                    }
                    // A number on the diagram never falls through to the person or new-node
                    // branches.
                    continue;
                }
                // A number not on the diagram maps to the nodes of the persons who own it. For
                // example, if number X is owned by person P, who is already drawn, X maps to P's
                // node with flag true. The relation then ends at the person node rather than at a
                // new phone node.
                var personID = personPhones.Where(T => T.Value.Exists(K => K.EValue == key)).Select(T => T.Key).ToList();
                if (personID.Count > 0)
                {
                    foreach (var id in personID.Where(T => personPhoneNodes.ContainsKey(T)))
                    {
                        foreach (var pair in personPhoneNodes[id].Where(T => !hm.ContainsKey(T.Key)))
                        {
                            hm.Add(pair.Key, pair.Value);
                        }
                    }
                    // Once an owner is found, no phone node is built, even when the service
                    // returned the number. If no owner got a node, the entry stays empty.
                    continue;
                }
                // A number with no node and no owner gets a new phone node, flagged false. If the
                // converter returns null, the entry stays empty.
                if (phones.ContainsKey(key))
                {
                    var model = new PhoneInfoModel();
                    model.MapToModel(phones[key]);
                    var node = DiagramSource.GetConverter(model).Converter(model);
                    if (node != null)
                    {
                        hm.Add(node, false);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 人员对应的节点：已在图中的人员节点（true），否则按案件人员建新节点（false）
        /// </summary>
        public Dictionary<string, Dictionary<RelationshipNode, bool>> ConverterPersonRelationToNode(List<string> personIds, List<ManualRelationLink> manualRelations)
        {
            var result = new Dictionary<string, Dictionary<RelationshipNode, bool>>();
            // Null and duplicate ids are skipped. Each remaining id gets an entry, even when no
            // node can be found or built.
            foreach (var id in personIds.Where(T => T != null).Distinct())
            {
                var hm = new Dictionary<RelationshipNode, bool>();
                result.Add(id, hm);
                // All diagram nodes showing this person are used and flagged true.
                var existing = DiagramSource.InternalItems.Where(T => T.Content is PersonInfoModel person && person.Id == id).ToList();
                if (existing.Count > 0)
                {
                    existing.ForEach(T => hm.Add(T, true));
                    continue;
                }
                // An id missing from personsDic leaves its entry empty.
                if (personsDic.TryGetValue(id, out var dto))
                {
                    var model = new PersonInfoModel();
                    model.MapToModel(dto);
                    var node = DiagramSource.GetConverter(model).Converter(model);
                    if (node != null)
                    {
                        hm.Add(node, false);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 把新建的节点（false）加入图中，之后记为已在图中
        /// </summary>
        public void AddRelationAnalysisNodes(Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations)
        {
            // A node shared by several ids, such as one person node reached from two numbers, is
            // added only once.
            var added = new HashSet<RelationshipNode>();
            foreach (var nodes in idNodeRelations.Values)
            {
                // The keys are copied first because the loop writes back into the same dictionary,
                // which would break enumeration.
                foreach (var node in nodes.Where(T => !T.Value).Select(T => T.Key).ToList())
                {
                    if (added.Add(node))
                    {
                        // The addition is undoable: redo adds the node to the diagram and undo
                        // removes it again.
                        var command = new UndoableDelegateCommand(AddNode, redo => DiagramSource.AddNode(node), undo => DiagramSource.RemoveItem(node));
                        ExcuteCommand(command);
                    }
                    // The flag is set even for a node added through another id, so every entry
                    // shows it as present.
                    nodes[node] = true;
                }
            }
        }
        #endregion

        #region 连线
        /// <summary>
        /// 资金关系（账号到账号）转成节点之间的连线：连线由付款方指向收款方，同一对节点同一方向的多条关系合为一条
        /// </summary>
        public List<BankRelationLink> ConverterBankRelationToLink(List<BankRelationLink> relations, Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations)
        {
            // Merged links are keyed by payer node id and payee node id in order. Money in
            // opposite directions between two nodes therefore stays as two links.
            var result = new Dictionary<string, BankRelationLink>();
            foreach (var item in relations)
            {
                foreach (var pair in NodePairs(item, idNodeRelations))
                {
                    // TradeDirection 1：起点转出；0：起点转入
                    var payer = item.TradeDirection == 0 ? pair.Item2 : pair.Item1;
                    var payee = item.TradeDirection == 0 ? pair.Item1 : pair.Item2;
                    var key = payer.Id + "|" + payee.Id;
                    if (result.TryGetValue(key, out var link))
                    {
                        // Counts and amounts are added up, and the merged relation is kept on the
                        // link.
                        link.Number += item.Number;
                        link.Money += item.Money;
                        link.Relation.Add(item);
                        // Totals under 10000 are shown as they are. Larger totals are shown in
                        // units of 10000 rounded to two places, so 123456 over 3 trades reads
                        // "¥12.35万 (3)".
                        link.Content = string.Format("¥{0} ({1})", link.Money < 10000 ? link.Money.ToString() : Math.Round(link.Money / 10000, 2) + "万", link.Number);
                    }
                    else
                    {
                        // The first relation for a key creates the link, and its arrow always runs
                        // from payer to payee.
                        link = CraeteBankReationLink(payer.Id, payee.Id, item);
                        link.CapDirection = nameof(CapDirection.SourceToTarget);
                        result.Add(key, link);
                    }
                }
            }
            return result.Values.ToList();
        }

        /// <summary>
        /// 通联关系（号码到号码）转成节点之间的连线；同一对节点的多条关系合为一条
        /// </summary>
        public List<PhoneRelationLink> ConverterPhoneRelationToLink(List<PhoneRelationLink> relations, Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations)
        {
            var result = new Dictionary<string, PhoneRelationLink>();
            foreach (var item in relations)
            {
                foreach (var pair in NodePairs(item, idNodeRelations))
                {
                    // The key keeps the pair's order, so relations X→Y and Y→X between the same
                    // two nodes give two links.
                    var key = pair.Item1.Id + "|" + pair.Item2.Id;
                    if (result.TryGetValue(key, out var link))
                    {
                        link.Number += item.Number;
                        link.Relation.Add(item);
                    }
                    else
                    {
                        result.Add(key, CraetePhoneReationLink(pair.Item1.Id, pair.Item2.Id, item));
                    }
                }
            }
            return result.Values.ToList();
        }

        /// <summary>
        /// Every node of the source id is paired with every node of the target id, so a source with
        /// 2 nodes and a target with 3 gives up to 6 pairs. A null or unmapped end gives no pairs.
        /// </summary>
        private static IEnumerable<Tuple<RelationshipNode, RelationshipNode>> NodePairs(RelationLinkBase item, Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations)
        {
            if (item.SourceId == null || item.TargetId == null
                || !idNodeRelations.TryGetValue(item.SourceId, out var sources) || !idNodeRelations.TryGetValue(item.TargetId, out var targets))
            {
                yield break;
            }
            foreach (var source in sources.Keys)
            {
                foreach (var target in targets.Keys)
                {
                    // Pairs with the same node at both ends are skipped. This happens when, for
                    // example, both numbers of one person map to that person's node, and skipping
                    // it avoids a self-loop.
                    if (source != target)
                    {
                        yield return Tuple.Create(source, target);
                    }
                }
            }
        }

        /// <summary>
        /// 移去与这些节点相连的 T 类连线
        /// </summary>
        public void RemoveOldRelationAnyNode<T>(List<string> nodeIds) where T : RelationLinkBase
        {
            // The matching links are copied to a list before removal so the diagram's collection
            // is not changed while it is being enumerated. A link matches if either end id is in
            // nodeIds.
            foreach (var link in DiagramSource.InternalLinks.Where(L => L.Content is T && (nodeIds.Contains(L.SourceId) || nodeIds.Contains(L.TargetId))).ToList())
            {
                DiagramSource.RemoveLink(link);
            }
        }

        /// <summary>
        /// 画出连线（两端都须在 allRelations 中）；两节点之间已画的 T 类连线先移去，由这次的连线代替
        /// </summary>
        public List<RelationshipLink> AddRelationAnalysisLinks<T>(Dictionary<string, RelationshipNode> allRelations, List<T> links, Action<RelationshipLink> added) where T : RelationLinkBase
        {
            var result = new List<RelationshipLink>();
            // This snapshot holds only the same-type links present before this call. Links drawn
            // during the call are never in it, so later items never remove them.
            var drawn = DiagramSource.InternalLinks.Where(L => L.Content is T).ToList();
            foreach (var item in links)
            {
                // A link is skipped unless both end ids are in allRelations.
                if (!allRelations.TryGetValue(item.SourceId, out var source) || !allRelations.TryGetValue(item.TargetId, out var target))
                    continue;
                // Old links between the two nodes are removed in either direction, and also taken
                // out of the snapshot so they are not removed twice.
                foreach (var old in drawn.Where(L => (L.Source == source && L.Target == target) || (L.Source == target && L.Target == source)).ToList())
                {
                    drawn.Remove(old);
                    DiagramSource.RemoveLink(old);
                }
                // The link is stamped with the current TaskId before it is drawn.
                item.TaskId = TaskId;
                var link = DiagramSource.AddLinkItem(item, source, target);
                added?.Invoke(link);
                result.Add(link);
            }
            return result;
        }
        #endregion
    }
}
