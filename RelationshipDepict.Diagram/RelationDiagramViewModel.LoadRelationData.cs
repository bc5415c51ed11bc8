/*
 * Merges bank transfer relations into the relationship diagram. It draws each transfer between the
 * people who own the accounts when they can be found, and between the bank card nodes otherwise.
 * MergeBankRelationLinks first builds lookups of the people, bank cards, nodes and links already
 * on the diagram, and adds cards fetched from the relationship service. It then strips old entries
 * between the given target accounts, and builds, merges or replaces one bank link for each
 * relation. Last, it re-attaches manual links whose endpoints exist. Nodes and links added in one
 * step are put into the shared lookups, so later steps in the same call find them.
 * CraeteBankReationLink and CraetePhoneReationLink wrap a single relation in a new link between
 * chosen endpoint ids.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel
    {
        /// <summary>
        /// 创建通联关系连线
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="targetId"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private static PhoneRelationLink CraetePhoneReationLink(string sourceId, string targetId, PhoneRelationLink item)
        {
            // The new link carries the given relation as its only entry in Relation and copies its
            // Number, Content and Model, so the endpoints can differ from the relation's own ids.
            return new PhoneRelationLink()
            {
                SourceId = sourceId,
                TargetId = targetId,
                Number = item.Number,
                LinkType = LinkTypeEnum.通联,
                Relation = new List<RelationLinkBase> { item },
                Content = item.Content,
                Model = item.Model,
            };
        }

        /// <summary>
        /// 合并银行关系
        /// </summary>
        /// <param name="relations">要合并的关系列表</param>
        /// <param name="target">总指向id</param>
        public List<RelationshipLink> MergeBankRelationLinks(List<BankRelationLink> relations, List<string> target = null, bool isFromMerge = false, bool isFilter = false)
        {
            // All node and link changes below run inside the using block of this transaction,
            // which ends when the method returns.
            using (this.GetUndoRedoService().BeginTransaction(""))
            {
                // Collects the converted links built in this call; it is the return value.
                var list = new List<RelationshipLink>();
                if (target == null)
                {
                    target = new List<string>();
                }

                var nodes = DiagramSource.InternalItems.ToList();

                // There must be at most one person model per Id, because ToDictionary throws on a
                // repeated key; Distinct only drops entries that are equal by Equals.
                var personInfos = nodes.Where(i => i.Content is PersonInfoModel).Select(i => (PersonInfoModel)i.Content).Distinct().ToDictionary(i => i.Id, i => i);
                // Keyed by account number; later lookups use relation SourceId/TargetId and target
                // strings as keys, so those ids are account numbers.
                var bankCardInfos = nodes.Where(i => i.Content is BankCardInfoModel).Select(i => (BankCardInfoModel)i.Content).Distinct().ToDictionary(i => i.AccountNumber, i => i);
                // Shared id-to-node map; every node added below is also put here, so later pairs
                // and relations can resolve it.
                var nodeDic = nodes.ToDictionary(i => i.Id, i => i);
                // Local copy of the diagram links, kept in step with each RemoveLink and
                // AddLinkItem call below, so that later lookups see the current state.
                var links = DiagramSource.InternalLinks.ToList();

                var manualRelations = this.GetManualRelation();

                // Every account involved, without repeats; for example relations A→B and B→C with
                // targets [C, D] give [A, B, C, D].
                var ids = relations.Select(i => i.SourceId).Concat(relations.Select(i => i.TargetId)).Concat(target).Distinct().ToList();
                var bankCardDtos = RelationshipServiceProxy.Instance.GetBankCardListByCardNos(TaskId, ids);
                foreach (var item in bankCardDtos)
                {
                    var bankItem = BankCardInfoModel.MapToModel(item);
                    // Registers the fetched card in ModelContainer only when the object stored
                    // under its Id is not already a bank card model.
                    if (!(ModelContainer.Current.GetObject(item.Id) is BankCardInfoModel))
                    {
                        ModelContainer.Current.GetObject(bankItem, false, "");
                    }

                    // A card already on the diagram keeps its entry; a fetched card only fills
                    // gaps.
                    if (!bankCardInfos.ContainsKey(bankItem.AccountNumber))
                    {
                        bankCardInfos.Add(bankItem.AccountNumber, bankItem);
                    }
                }

                if (target != null)
                {
                    foreach (var item in target)
                    {
                        if (item.IsNullOrEmpty())
                        {//如果没有指向账号
                            continue;
                        }

                        // Targets are matched to a person by phone number only; the relation loop
                        // below also checks WeChat, QQ and ID card lists.
                        var personModel = personInfos.Values.FirstOrDefault(i => i.Phones.Contains(item));
                        if (personModel == null)
                        {//通过银行找个人
                            personModel = this.GetBankToPerson(item);
                        }

                        // 如果开启了渲染
                        if (personModel != null && !personInfos.ContainsKey(personModel.Id))
                        {
                            personInfos.Add(personModel.Id, personModel);
                            if (!isFilter)
                            {
                                // With isFilter set, the person is recorded in personInfos but no
                                // node is drawn for it.
                                nodeDic.Add(personModel.Id, this.DiagramSource.AddNodeItem(personModel));
                            }
                        }
                        // 如果没开启渲染，就查找业务数据中是否存在这个关系的位置节点
                        else if (personModel == null)
                        {
                            personModel = personInfos.Values.FirstOrDefault(i => i.Phones.Contains(item));
                            if (personModel == null)
                            {
                                //通过下载的银行节点查找
                                var bankModel = GetBankModel(item);
                                // A target with no person and no known bank card is skipped
                                // entirely, including the pair cleanup below.
                                if (bankModel == null && !bankCardInfos.TryGetValue(item, out bankModel))
                                {
                                    continue;
                                }

                                if (!nodeDic.ContainsKey(bankModel.Id) && !isFilter)
                                {
                                    nodeDic.Add(bankModel.Id, this.DiagramSource.AddNodeItem(bankModel));
                                }
                            }
                        }

                        // Pairs this target with every other non-empty target; for targets [A, B,
                        // C] and item A, the pairs are A→B and A→C.
                        var otherTargets = target.Where(i => !i.IsNullOrEmpty() && i != item);
                        foreach (var otherTarget in otherTargets)
                        {
                            // When called from a merge, only pairs that appear in relations with
                            // this exact source and target are cleaned.
                            if (!isFromMerge || relations.Any(i => i.SourceNumber == item && i.TargetNumber == otherTarget))
                            {
                                // Both target ids must be keys in nodeDic here, since the indexer
                                // throws KeyNotFoundException for a missing key.
                                RelationshipLink link = links.FirstOrDefault(i => i.Source == nodeDic[item] && i.Target == nodeDic[otherTarget] && i.Content is BankRelationLink);
                                if (link != null)
                                {
                                    var zheRelationsLink = (link.Content as BankRelationLink);
                                    // Drops this pair's old entries so that the relation loop
                                    // below can add them again without counting them twice.
                                    zheRelationsLink.Relation.RemoveAll(i => i.SourceNumber == item && i.TargetNumber == otherTarget);
                                    if (zheRelationsLink.Relation.Count() > 0)
                                    {
                                        // Totals are recomputed from what is left; for example
                                        // entries of 8000 and 4000 with counts 2 and 1 give Money
                                        // 12000, Number 3 and Content "¥1.2万 (3)".
                                        var number = zheRelationsLink.Relation.Sum(i => i.Number);
                                        var money = zheRelationsLink.Relation.Sum(i => i.Money);
                                        zheRelationsLink.Number = number;
                                        zheRelationsLink.Money = money;
                                        zheRelationsLink.Content = string.Format("¥{0} ({1})", money < 10000 ? money.ToString() : Math.Round(money / 10000, 2) + "万", number);
                                    }
                                    else
                                    {
                                        // A link with no entries left is removed from both the
                                        // diagram and the local list, so the lookup at the merge
                                        // step won't find it.
                                        DiagramSource.RemoveLink(link);
                                        links.Remove(link);
                                    }
                                }
                            }
                        }
                    }

                }

                // Reassigned on every iteration by one of the four endpoint branches below.
                var margeRelationLink = new BankRelationLink();

                foreach (var item in relations)
                {
                    // A card is resolved through GetBankModel first and through the diagram and
                    // fetched cards second; a relation missing either card is skipped.
                    var sourceBankCard = GetBankModel(item.SourceId);
                    var targetBankCard = GetBankModel(item.TargetId);
                    if (sourceBankCard == null && !bankCardInfos.TryGetValue(item.SourceId, out sourceBankCard)) { continue; }

                    if (targetBankCard == null && !bankCardInfos.TryGetValue(item.TargetId, out targetBankCard)) { continue; }


                    // A person owns an account id if it appears in any of the four identifier
                    // lists; the first match wins.
                    var sourcePerson = personInfos.Values.FirstOrDefault(i => i.Phones.Contains(item.SourceId) || i.Wechats.Contains(item.SourceId) || i.QQS.Contains(item.SourceId) || i.IDCards.Contains(item.SourceId));
                    var targetPerson = personInfos.Values.FirstOrDefault(i => i.Phones.Contains(item.TargetId) || i.Wechats.Contains(item.TargetId) || i.QQS.Contains(item.TargetId) || i.IDCards.Contains(item.TargetId));

                    if (sourcePerson == null)
                    {
                        //查找数据库数据
                        sourcePerson = this.GetBankToPerson(item.SourceId);

                    }
                    if (targetPerson == null)
                    {
                        //查找数据库数据
                        targetPerson = this.GetBankToPerson(item.TargetId);
                    }

                    //开启渲染了的显示到画图上
                    if (sourcePerson != null && !personInfos.ContainsKey(sourcePerson.Id))
                    {
                        personInfos.Add(sourcePerson.Id, sourcePerson);
                        if (!isFilter)
                        {
                            nodeDic.Add(sourcePerson.Id, this.DiagramSource.AddNodeItem(sourcePerson));
                        }
                    }
                    //没有开启渲染的查找下载数据中是否有
                    else if (sourcePerson == null)
                    {
                        sourcePerson = personInfos.Values.FirstOrDefault(i => i.Phones.Contains(item.SourceId) || i.Wechats.Contains(item.SourceId) || i.QQS.Contains(item.SourceId) || i.IDCards.Contains(item.SourceId));
                    }

                    //开启渲染了的显示到画图上
                    if (targetPerson != null && !personInfos.ContainsKey(targetPerson.Id))
                    {
                        personInfos.Add(targetPerson.Id, targetPerson);
                        if (!isFilter)
                        {
                            nodeDic.Add(targetPerson.Id, this.DiagramSource.AddNodeItem(targetPerson));
                        }
                    }
                    //没有开启渲染的查找下载数据中是否有
                    else if (targetPerson == null)
                    {
                        targetPerson = personInfos.Values.FirstOrDefault(i => i.Phones.Contains(item.TargetId) || i.Wechats.Contains(item.TargetId) || i.QQS.Contains(item.TargetId) || i.IDCards.Contains(item.TargetId));
                    }

                    if (!isFilter)
                    {
                        //添加银行指向
                        margeRelationLink = CraeteBankReationLink(sourceBankCard.Id, targetBankCard.Id, item);
                    }
                    //指向都不为空
                    if (sourcePerson != null && targetPerson != null)
                    {
                        //合并跳过的链接
                        margeRelationLink = CraeteBankReationLink(sourcePerson.Id, targetPerson.Id, item);

                        var wuMarseRelation = nodeDic.ContainsKey(sourcePerson.Id) && nodeDic.ContainsKey(targetPerson.Id) ? links.FirstOrDefault(i => i.Source == nodeDic[sourcePerson.Id] && i.Target == nodeDic[targetPerson.Id] && i.Content is PersonRelationLink) : null;
                        if (wuMarseRelation != null)
                        {
                            var personLink = wuMarseRelation.Content as PersonRelationLink;
                            // An entry with the same source and target numbers is replaced, not
                            // duplicated, before the person link's content is recalculated.
                            var link = personLink.Relation.FirstOrDefault(i => i.SourceNumber == item.SourceNumber && i.TargetNumber == item.TargetNumber);
                            if (link != null)
                            {
                                personLink.Relation.Remove(link);
                            }

                            personLink.Relation.Add(item);
                            CalculatePersonRelationContent(personLink);
                        }
                    }
                    //指向源为空
                    else if (sourcePerson == null && targetPerson != null)
                    {
                        if (!nodeDic.ContainsKey(sourceBankCard.Id) && !isFilter)
                        {
                            nodeDic.Add(sourceBankCard.Id, this.DiagramSource.AddNodeItem(sourceBankCard));
                        }

                        margeRelationLink = CraeteBankReationLink(sourceBankCard.Id, targetPerson.Id, item);
                    }
                    //指向目标为空
                    else if (sourcePerson != null && targetPerson == null)
                    {
                        if (!nodeDic.ContainsKey(targetBankCard.Id) && !isFilter)
                        {
                            nodeDic.Add(targetBankCard.Id, this.DiagramSource.AddNodeItem(targetBankCard));
                        }

                        margeRelationLink = CraeteBankReationLink(sourcePerson.Id, targetBankCard.Id, item);
                    }
                    //指向源和目标都为空
                    else
                    {
                        margeRelationLink = CraeteBankReationLink(sourceBankCard.Id, targetBankCard.Id, item);
                        if (!nodeDic.ContainsKey(sourceBankCard.Id) && !isFilter)
                        {
                            nodeDic.Add(sourceBankCard.Id, this.DiagramSource.AddNodeItem(sourceBankCard));
                        }
                        if (!nodeDic.ContainsKey(targetBankCard.Id) && !isFilter)
                        {
                            nodeDic.Add(targetBankCard.Id, this.DiagramSource.AddNodeItem(targetBankCard));
                        }
                    }

                    //否需要合并
                    bool isNeedMerge = false;
                    // This lookup reads nodeDic by the chosen link's ids, so every node it refers
                    // to must already be in nodeDic. When isFilter is true and no person was found
                    // on either side, margeRelationLink joins the two accounts.
                    if (!nodeDic.ContainsKey(margeRelationLink.SourceId) || !nodeDic.ContainsKey(margeRelationLink.TargetId))
                    {
                        continue;
                    }
                    // Looks only for a bank link in the same source-to-target direction; a link
                    // drawn the other way round is not matched here.
                    var oldLink = links.FirstOrDefault(i => i.Source == nodeDic[margeRelationLink.SourceId] && i.Target == nodeDic[margeRelationLink.TargetId] && i.Content is BankRelationLink);
                    if (oldLink != null)
                    {
                        isNeedMerge = JudgeBankLinkNeedMerge(oldLink, margeRelationLink);

                        if (!isNeedMerge)
                        {
                            var oldBankLink = oldLink.Content as BankRelationLink;
                            // Keeps the old entries except ones for this same transfer: the same
                            // source and target with the same direction, or the reverse pair with
                            // the opposite direction. The kept entries are added after the new
                            // item.
                            margeRelationLink.Relation.AddRange(oldBankLink.Relation.Where(a => !((a.SourceId == item.SourceId && a.TargetId == item.TargetId && a.TradeDirection == item.TradeDirection) || (a.SourceId == item.TargetId && a.TargetId == item.SourceId && a.TradeDirection != item.TradeDirection))));
                            // For example, a new item of 5000 with count 1 plus a kept entry of
                            // 20000 with count 2 gives Money 25000, Number 3 and Content "¥2.5万
                            // (3)".
                            var mergedNumber = margeRelationLink.Relation.Sum(a => a.Number);
                            var mergedMoney = margeRelationLink.Relation.Sum(a => a.Money);
                            margeRelationLink.Number = mergedNumber;
                            margeRelationLink.Money = mergedMoney;
                            margeRelationLink.Content = string.Format("¥{0} ({1})", mergedMoney < 10000 ? mergedMoney.ToString() : Math.Round(mergedMoney / 10000, 2) + "万", mergedNumber);
                            // The old link is removed because the merged link built from
                            // margeRelationLink takes its place.
                            DiagramSource.RemoveLink(oldLink);
                            links.Remove(oldLink);
                        }

                        //添加指向
                        var link = DiagramSource.GetLinkConverter(margeRelationLink).Converter(margeRelationLink);
                        if (nodeDic.ContainsKey(margeRelationLink.SourceId))
                        {
                            link.Source = nodeDic[margeRelationLink.SourceId];
                        }

                        if (nodeDic.ContainsKey(margeRelationLink.TargetId))
                        {
                            link.Target = nodeDic[margeRelationLink.TargetId];
                        }

                        list.Add(link);

                        // A hidden endpoint is shown and selected so the new link is visible.
                        if (link.Source.Visibility != Visibility.Visible)
                        {
                            link.Source.Visibility = Visibility.Visible;
                            link.Source.IsSelected = true;
                        }
                        if (link.Target.Visibility != Visibility.Visible)
                        {
                            link.Target.Visibility = Visibility.Visible;
                            link.Target.IsSelected = true;
                        }
                    }

                    //添加指向
                    if (!isNeedMerge)
                    {
                        // When no merge was needed, a fresh link is converted from
                        // margeRelationLink and drawn on the diagram.
                        var margeLink = DiagramSource.GetLinkConverter(margeRelationLink).Converter(margeRelationLink);
                        if (nodeDic.ContainsKey(margeRelationLink.SourceId))
                        {
                            margeLink.Source = nodeDic[margeRelationLink.SourceId];
                        }

                        if (nodeDic.ContainsKey(margeRelationLink.TargetId))
                        {
                            margeLink.Target = nodeDic[margeRelationLink.TargetId];
                        }

                        this.DiagramSource.AddLinkItem(margeLink);
                        // Adding it to the local list lets a later relation for the same endpoints
                        // find it as oldLink.
                        links.Add(margeLink);
                        list.Add(margeLink);

                        if (margeLink.Source.Visibility != Visibility.Visible)
                        {
                            margeLink.Source.Visibility = Visibility.Visible;
                            margeLink.Source.IsSelected = true;
                        }

                        if (margeLink.Target.Visibility != Visibility.Visible)
                        {
                            margeLink.Target.Visibility = Visibility.Visible;
                            margeLink.Target.IsSelected = true;
                        }
                    }
                }


                // 开始连接手工连接线
                foreach (var manual in manualRelations.Where(i => nodeDic.ContainsKey(i.SourceId) && nodeDic.ContainsKey(i.TargetId)).ToList())
                {
                    // 查找是否有连线，有就更新，没有就创建
                    var oldLink = links.FirstOrDefault(i => i.Source == nodeDic[manual.SourceId] && i.Target == nodeDic[manual.TargetId] && i.Content is ManualRelationLink);
                    // An existing manual link between the same nodes gets the new content;
                    // otherwise a new manual link is added.
                    if (oldLink != null)
                    {
                        (oldLink.Content as ManualRelationLink).Content = manual.Content;
                    }
                    else
                    {
                        DiagramSource.AddLinkItem(manual, nodeDic[manual.SourceId], nodeDic[manual.TargetId]);
                    }
                }


                // Holds the links converted in this call, including those also drawn on the
                // diagram.
                return list;
            }
        }
        /// <summary>
        /// 创建银行关系连线
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="targetId"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private static BankRelationLink CraeteBankReationLink(string sourceId, string targetId, BankRelationLink item)
        {
            // Copies Money and TradeDirection as well as Number, Content and Model. Relation
            // starts with just this item, and the merge step at the old-link check extends it with
            // kept entries.
            return new BankRelationLink()
            {
                SourceId = sourceId,
                TargetId = targetId,
                Number = item.Number,
                Money = item.Money,
                TradeDirection = item.TradeDirection,
                LinkType = LinkTypeEnum.资金,
                Relation = new List<RelationLinkBase> { item },
                Content = item.Content,
                Model = item.Model,
            };
        }
    }
}
