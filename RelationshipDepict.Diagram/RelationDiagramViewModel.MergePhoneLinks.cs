/*
 * Merges phone-contact relations into the relationship diagram held by DiagramSource, inside one
 * undo/redo transaction. MergePhoneRelationLinks resolves each phone number to a person node when
 * it can find one and otherwise to a phone node, adding any node that is missing. It then either
 * folds each relation into an existing phone link between the same two endpoints or draws a new
 * link. When both ends resolve to persons, the matching person-to-person link also gets the
 * relation, and CalculatePersonRelationContent rebuilds its caption. JudgePhoneLinkNeedMerge
 * decides between folding and redrawing, and JudgeBankLinkNeedMerge applies the same test to fund
 * links, which also carry a trade direction and an amount.
 */
#region using

using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Diagram.Object;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Diagrams.Core;

#endregion

namespace RelationshipDepict.Diagram
{
    /// <summary>
    ///     关系图视图模型
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 计算人人关系的连线名称
        /// </summary>
        /// <param name="model"></param>
        private void CalculatePersonRelationContent(PersonRelationLink model)
        {
            // Collects diagram links whose content is a phone link joining the same two endpoints
            // in either direction. The query is lazy, so it is evaluated only when AddRange
            // enumerates it below.
            var phoneItems = DiagramSource.InternalLinks.Where(T =>
            {
                var content = T.Content as PhoneRelationLink;
                return (content != null) && ((content.SourceId == model.SourceId && content.TargetId == model.TargetId) ||
                                             (content.SourceId == model.TargetId && content.TargetId == model.SourceId));
            });
            // The caption is rebuilt from scratch on every call and stays empty when the link
            // holds neither contact nor fund relations.
            model.Content = string.Empty;
            // Contact entries with a null Model are dropped. Only if at least one was dropped are
            // they replaced by the contents of the matching phone links found above, so the totals
            // follow what the diagram shows.
            if (model.Relation.RemoveAll(a => a.LinkType == LinkTypeEnum.通联 && a.Model == null) > 0)
            {
                model.Relation.AddRange(phoneItems.Select(T => T.Content as PhoneRelationLink));
            }
            
            var phoneRelation = model.Relation.Where(a=>a.LinkType== LinkTypeEnum.通联);
            // Number and caption come from the sum of the contact entries' Number values; entries
            // of 3 and 5 give Number 8 and the caption 通联(8).
            if (phoneRelation != null && phoneRelation.Count() > 0)
            {
                var count =phoneRelation.Sum(a=>a.Number);
                model.Number = count;
                model.Content = string.Format("通联({0})", count);
            }

            // Same lookup as above, but for fund links between the two endpoints in either
            // direction.
            var bankItems = DiagramSource.InternalLinks.Where(T =>{
                var content = T.Content as BankRelationLink;
                return (content != null) && ((content.SourceId == model.SourceId && content.TargetId == model.TargetId) ||(content.SourceId == model.TargetId && content.TargetId == model.SourceId));
            });
            // Fund entries with a null Model are swapped for the diagram's fund links, and only
            // when at least one such entry was present.
            if (model.Relation.RemoveAll(a => a.LinkType == LinkTypeEnum.资金 && a.Model == null) > 0)
            {
                model.Relation.AddRange(bankItems.Select(T => T.Content as BankRelationLink));
            }
           var bankRelation = model.Relation.Where(a => a.LinkType == LinkTypeEnum.资金);
            // When fund entries exist, Number is set to their sum, replacing any contact total set
            // above, and the fund caption goes on its own line; contact 8 and fund 2 give 通联(8),
            // then 资金(2) on the next line.
            if (bankRelation != null && bankRelation.Count() > 0)
            {
                var count = bankRelation.Sum(a => a.Number);
                model.Number = count;
                var bankcontent = string.Format("资金({0})", count);
                if (string.IsNullOrEmpty(model.Content))
                    model.Content = bankcontent;
                else
                    model.Content += "\r\n" + bankcontent;
            }           
        }
 
        /// <summary>
        ///  合并通联关系,并判断是否需要标注范围,如果需要，联系人自动标注
        /// </summary>
        /// <param name="relations"></param>
        /// <param name="target">标记范围不为空有值</param>
        public List<RelationshipLink> MergePhoneRelationLinks(List<PhoneRelationLink> relations, List<string> target = null,bool isFromMerge=false)
        {
            // Groups every node and link change below into one undo/redo transaction, which is
            // closed when the using block ends. The returned list holds only links newly drawn for
            // the given relations; relations absorbed into existing links are not in it.
            using (GetUndoRedoService().BeginTransaction(""))
            {
                if (target == null)
                {
                    // A null target becomes an empty list, so the target phase below does nothing
                    // and only the relations are merged.
                    target = new List<string>();
                }
                // Only nodes with content are indexed. ToDictionary throws ArgumentException if
                // two nodes share a person Id, a phone number or a ContentId.
                var nodeItems = DiagramSource.InternalItems.Where(n => n.Content != null).ToList();
                var nodesPerson = nodeItems.Where(d => d.Content is PersonInfoModel).Select(n => n.Content as PersonInfoModel).ToDictionary(k => k.Id, v => v);
                // Keyed by phone number, this lookup later also supplies phone models that are not
                // on the diagram.
                var nodesPhone = nodeItems.Where(d => d.Content is PhoneInfoModel).Select(n => n.Content as PhoneInfoModel).ToDictionary(k => k.PhoneNO, v => v);
                // Every link drawn later takes its Source and Target from this map, so each
                // endpoint must be added to it before a link to it is drawn.
                var nodes = nodeItems.ToDictionary(k => ContentId(k.Content), v => v);
                PhoneRelationLink margeRelationLink = null;
                PersonInfoModel sourcePerson = null;
                PersonInfoModel targetPerson = null;

                var linkItems = DiagramSource.InternalLinks.ToList();
                var lstLinkResult = new List<RelationshipLink>();
                var manualRelation = GetManualRelation();
                // Every phone number the call touches, from both ends of each relation plus the
                // marked targets and without duplicates, is fetched from the service in one
                // request.
                var lstTarget = relations.Select(a=>a.SourceId).Concat(relations.Select(a=>a.TargetId)).Concat(target).Distinct().ToList();
                foreach (var item in ((IPhoneData) RelationshipServiceProxy.Instance).GetPhoneListByPhons(TaskId,lstTarget))
                {
                    var phoneInfo = new PhoneInfoModel();
                    phoneInfo.MapToModel(item);
                    // Each fetched record is mapped into a new PhoneInfoModel. If the model
                    // container has no phone model under the record's Id, the new model is passed
                    // to it.
                    if (! (ModelContainer.Current.GetObject(item.Id) is PhoneInfoModel))
                    {
                        ModelContainer.Current.GetObject(phoneInfo);
                    }
                    // Fetched phones go only into the lookup, not onto the diagram, and an
                    // existing entry for the same number is kept.
                    if (!nodesPhone.ContainsKey(phoneInfo.PhoneNO))
                    {
                        nodesPhone.Add(phoneInfo.PhoneNO,phoneInfo);
                    }
                }
                if (target != null)
                {
                    // Each marked number is placed on the diagram as a person if one can be found,
                    // otherwise as a phone node. Contact links between it and the other marked
                    // numbers are then pruned.
                    foreach (var item in target)
                    {
                         if(item.IsNullOrEmpty())
                         {
                            continue;
                         }
                        // A diagram person whose main number matches is preferred, and
                        // GetPhoneToPerson is the fallback.
                        var personItem = nodesPerson.Values.FirstOrDefault(a => a.PhoneNO == item);
                        ///先查找人员，如果不存在人员,通过手机查找
                        if (personItem == null)
                        {
                            personItem = GetPhoneToPerson(item);
                        }

                        // A person not yet on the diagram gets a node and is registered in both
                        // lookups, so later steps reuse it instead of adding a second node.
                        if (personItem != null && !nodesPerson.ContainsKey(personItem.Id))
                        {
                            nodesPerson.Add(personItem.Id, personItem);
                            nodes.Add(personItem.Id, DiagramSource.AddNodeItem(personItem));
                        }
                        else if (personItem == null)  //没有新加的人员信息，找查找所有关系的人
                        {
                            // No person was found by number, so a diagram person holding this
                            // phone among its numbers is used; failing that, the phone itself
                            // becomes the node.
                            personItem = nodesPerson.Values.FirstOrDefault(a =>a.HasPhone(item));
                            if (personItem == null)
                            {
                                var phoneinfo2 = GetPhoneModel(item);
                                if (phoneinfo2 == null)
                                {
                                    if (!nodesPhone.TryGetValue(item,out phoneinfo2))
                                    {
                                        // A number with no phone model anywhere is skipped
                                        // entirely, including the link pruning below.
                                        continue;
                                    }
                                }
                                if (!nodes.ContainsKey(phoneinfo2.Id))
                                {
                                   nodes.Add(phoneinfo2.Id, DiagramSource.AddNodeItem(phoneinfo2));
                                }
                            }
                        }

                        // Prunes the existing contact link between this number and each other
                        // marked number.
                        foreach (var otherTarget in target.Where(a=>a!=item))
                        {
                            // When the call comes from a merge, only pairs that appear, in either
                            // direction, in some incoming relation's Relation list are pruned.
                            if (isFromMerge)
                            {
                                if (!relations.Any(a => a.Relation.Any(ea => ea.SourceId == item && ea.TargetId == otherTarget) || a.Relation.Any(ea => ea.SourceId == otherTarget && ea.TargetId == item)))
                                    continue;
                            }
                            var moves1 = linkItems.FirstOrDefault(a =>
                             {
                                 var pcontent = a.Content as PhoneRelationLink;
                                 return pcontent != null && ((pcontent.SourceId == item && pcontent.TargetId == otherTarget) || (pcontent.SourceId == otherTarget && pcontent.TargetId == item));
                             });
                            if (moves1 == null)
                            {
                                continue;
                            }
                            var linkItem = moves1.Content as PhoneRelationLink;
                            // Removes entries whose SourceId is this number or whose TargetId is
                            // the other number.
                            linkItem.Relation.RemoveAll(a => a.SourceId == item || a.TargetId == otherTarget);
                            // Remaining entries keep the link with a recomputed total; remaining 2
                            // and 4 give the caption "6".
                            if (linkItem.Relation.Count() > 0)
                            {
                                var count = linkItem.Relation.Sum(a => a.Number);
                                linkItem.Number = count;
                                linkItem.Content = string.Format("{0}", count);
                            }
                            else
                            {
                                // With no entries left, the link leaves the diagram and linkItems,
                                // so later lookups in this call do not find it.
                                DiagramSource.RemoveLink(moves1);
                                linkItems.Remove(moves1);
                            }
                        }
                    }
                }
                // Each relation is drawn between the best endpoints available: person to person,
                // person to phone, or phone to phone.
                foreach (var item in relations)
                {
                    var sourcePhone = GetPhoneModel(item.SourceId);
                    var targetPhone = GetPhoneModel(item.TargetId);
                    // Both phone models must resolve, through GetPhoneModel or the fetched lookup;
                    // otherwise the relation is skipped.
                    if ((sourcePhone == null && !nodesPhone.TryGetValue(item.SourceId, out sourcePhone)) || (targetPhone == null && !nodesPhone.TryGetValue(item.TargetId, out targetPhone)))
                    {
                         continue;
                    }
                    // Diagram persons holding the number are tried first, then GetPhoneToPerson.
                    sourcePerson=nodesPerson.Values.FirstOrDefault(a => a.HasPhone(item.SourceId));
                    targetPerson = nodesPerson.Values.FirstOrDefault(a => a.HasPhone(item.TargetId));
             
                    if (sourcePerson==null)
                    {
                        sourcePerson = GetPhoneToPerson(item.SourceId);
                    }
                    if (targetPerson == null)
                    {
                        targetPerson = GetPhoneToPerson(item.TargetId);
                    }
                    // Newly found persons get a node and are registered, so the following
                    // relations reuse them.
                    if (sourcePerson != null && !nodesPerson.ContainsKey(sourcePerson.Id))
                    {
                        nodesPerson.Add(sourcePerson.Id, sourcePerson);
                        nodes.Add(sourcePerson.Id, DiagramSource.AddNodeItem(sourcePerson));
                    }
                    else if (sourcePerson == null) //如果源项不存在找新加的目标项
                    {
                        sourcePerson=nodesPerson.Values.FirstOrDefault(a => a.HasPhone(item.SourceId));
                    }
                    if (targetPerson != null && !nodesPerson.ContainsKey(targetPerson.Id))
                    {
                        nodesPerson.Add(targetPerson.Id, targetPerson);
                        nodes.Add(targetPerson.Id, DiagramSource.AddNodeItem(targetPerson));
                    }
                    else if (targetPerson == null)
                    {
                        targetPerson = nodesPerson.Values.FirstOrDefault(a => a.HasPhone(item.TargetId));
                    }
                    // The link starts as phone to phone. The branches below switch to person
                    // endpoints where persons were found, and the last branch keeps it as is.
                    margeRelationLink = CraetePhoneReationLink(sourcePhone.Id, targetPhone.Id, item);
                    if (sourcePerson != null && targetPerson != null)
                    {
                        // With persons at both ends, the link joins the persons. An existing
                        // person-to-person link also takes this relation, replacing any earlier
                        // entry for the same phone pair in either direction, and its caption is
                        // recalculated.
                        margeRelationLink= CraetePhoneReationLink(sourcePerson.Id,targetPerson.Id, item);
                        var personLink = linkItems.FirstOrDefault(a =>
                        {
                            var pcontent = a.Content as PersonRelationLink;
                            return pcontent != null && ((pcontent.SourceId == sourcePerson.Id && pcontent.TargetId == targetPerson.Id) || (pcontent.SourceId == targetPerson.Id && pcontent.TargetId == sourcePerson.Id));
                        });
                        if (personLink != null)
                        {
                            var personRelation = personLink.Content as PersonRelationLink;
                            var oldRelation = personRelation.Relation.FirstOrDefault(a => (a.SourceId == item.SourceId && a.TargetId == item.TargetId) || (a.SourceId == item.TargetId && a.TargetId == item.SourceId));
                            if (oldRelation != null)
                            {
                                personRelation.Relation.Remove(oldRelation);
                            }
                            personRelation.Relation.Add(item);
                            CalculatePersonRelationContent(personRelation);
                        }
                    }
                    else if (sourcePerson == null && targetPerson!=null)
                    {
                        // Only the target is a person, so the source phone gets a node if it lacks
                        // one, and the link runs from that phone to the person.
                        if (!nodes.ContainsKey(sourcePhone.Id))
                        {
                            nodes.Add(sourcePhone.Id, DiagramSource.AddNodeItem(sourcePhone));
                        }
                        margeRelationLink = CraetePhoneReationLink(sourcePhone.Id, targetPerson.Id, item);
                    }
                    else if (targetPerson == null && sourcePerson!=null)
                    {
                        // Only the source is a person, so the target phone gets a node if needed,
                        // and the link runs from the person to that phone.
                        if (!nodes.ContainsKey(targetPhone.Id))
                        {
                            nodes.Add(targetPhone.Id, DiagramSource.AddNodeItem(targetPhone));
                        }
                        margeRelationLink = CraetePhoneReationLink(sourcePerson.Id, targetPhone.Id, item);
                    }
                    else
                    {
                        // Neither side is a person, so both phones get nodes and the
                        // phone-to-phone link built above is kept.
                        if (!nodes.ContainsKey(sourcePhone.Id))
                        {
                            nodes.Add(sourcePhone.Id, DiagramSource.AddNodeItem(sourcePhone));
                        }
                        if (!nodes.ContainsKey(targetPhone.Id))
                        {
                            nodes.Add(targetPhone.Id, DiagramSource.AddNodeItem(targetPhone));
                        }
                    }
 
                    bool needAddNewLink = false;
                    // Looks for a phone link that already joins the same two endpoint ids in
                    // either direction, comparing the ContentId of the link's nodes.
                    var findLink = linkItems.FirstOrDefault(a => (a.Source.Content != null && a.Target.Content != null)
                            && (((ContentId(a.Source.Content) == margeRelationLink.SourceId && ContentId(a.Target.Content) == margeRelationLink.TargetId)
                            || (ContentId(a.Target.Content) == margeRelationLink.SourceId && ContentId(a.Source.Content) == margeRelationLink.TargetId))
                            && a.Content is PhoneRelationLink));

                    if (findLink != null)
                    {
                        // A true result means the existing phone link absorbed the new relation,
                        // so no new link is drawn; false means the relation was already present,
                        // and the old link is removed and redrawn with the freshly built content
                        // plus the old link's other relations.
                        needAddNewLink = JudgePhoneLinkNeedMerge(findLink, margeRelationLink);
                        if (!needAddNewLink)
                        {
                            var oldPhoneLink = findLink.Content as PhoneRelationLink;
                            margeRelationLink.Relation.AddRange(oldPhoneLink.Relation.Where(a => !((a.SourceId == item.SourceId && a.TargetId == item.TargetId) || (a.SourceId == item.TargetId && a.TargetId == item.SourceId))));
                            // If the new link held an entry of 3 and the old link kept entries of
                            // 2 and 4 for other pairs, Number becomes 9 and the caption "9".
                            var mergedSum = margeRelationLink.Relation.Sum(a => a.Number);
                            margeRelationLink.Number = mergedSum;
                            margeRelationLink.Content = string.Format("{0}", mergedSum);
                            DiagramSource.RemoveLink(findLink);
                            linkItems.Remove(findLink);
                        }
                    }
                    if (!needAddNewLink)
                    {
                        // The converter registered for this link type builds the item, which is
                        // attached to its endpoint nodes by id. The indexer throws
                        // KeyNotFoundException if an endpoint was never added to nodes. Adding the
                        // item to linkItems lets a later relation between the same endpoints merge
                        // into it.
                        var linkitem = DiagramSource.GetLinkConverter(margeRelationLink).Converter(margeRelationLink);
                        linkitem.Source = nodes[margeRelationLink.SourceId];
                        linkitem.Target = nodes[margeRelationLink.TargetId];
                        DiagramSource.AddLinkItem(linkitem);
                        linkItems.Add(linkitem);
                        lstLinkResult.Add(linkitem);
                    }
                }

                // Manual relations whose endpoint pair, in either direction, is not among the
                // incoming relations are reapplied. ToList snapshots them before any links are
                // added.
                foreach (var manual in manualRelation.Where(a=> !relations.Any(b => (b.SourceId == a.SourceId && b.TargetId == a.TargetId) || (a.SourceId == b.TargetId && b.SourceId == a.TargetId))).ToList())
                {
                    // Existing manual links are matched only in the same direction, source to
                    // source and target to target; a match just gets its caption refreshed.
                    var find = linkItems.FirstOrDefault(a => (a.Content is ManualRelationLink) == true && ((ManualRelationLink)a.Content).SourceId == manual.SourceId && ((ManualRelationLink)a.Content).TargetId == manual.TargetId);
                    if (find != null)
                    {
                        (find.Content as ManualRelationLink).Content = manual.Content;
                    }
                    else
                    {
                        // Otherwise a manual link is added between the nodes looked up by its ids,
                        // and the lookup throws if either end is not on the diagram.
                        DiagramSource.AddLinkItem(manual, nodes[manual.SourceId], nodes[manual.TargetId]);
                    }
                }
                return lstLinkResult;
            }
        }
        /// <summary>
        /// 判断合并后关系的是否需要更新。true 更新关系 false，不能更新不用显示，false 更新位置 true
        /// </summary>
        /// <param name="oldLink"></param>
        /// <param name="margeRelationLink"></param>
        /// <returns></returns>
        private bool JudgePhoneLinkNeedMerge(RelationshipLink oldLink, PhoneRelationLink margeRelationLink)
        {
            // Returns true when the relation was added to the old link. Returns false when the old
            // link already had it, and then nothing here changes.
            bool pos = false;
            var link = oldLink.Content as PhoneRelationLink;
            // Only the first entry of the merged link's Relation is compared.
            var newLink = margeRelationLink.Relation.FirstOrDefault();
            //如果关系已经存在，就不插入的新的线
            if (!link.Relation.Any(a => 
            ((newLink.SourceId == a.SourceId && newLink.TargetId == a.TargetId) || (newLink.SourceId == a.TargetId && newLink.TargetId == a.SourceId))
            )) { 
                // The entry is new for this pair in either direction, so it is appended and the
                // total recomputed; old entries 4 and 2 plus a new 3 give Number 9 and the caption
                // "9".
                link.Relation.Add(newLink);
                var sum = link.Relation.Sum(a => a.Number);
                link.Number = sum;
                link.Content = string.Format("{0}", sum);
                pos = true;
            }
            return pos;
        }


        /// <summary>
        /// 判断合并后关系的是否需要更新。true 更新关系 false，不能更新不用显示，false 更新位置 true
        /// </summary>
        /// <param name="oldLink"></param>
        /// <param name="margeRelationLink"></param>
        /// <returns></returns>
        private bool JudgeBankLinkNeedMerge(RelationshipLink oldLink, BankRelationLink margeRelationLink)
        {
            // Follows the same rule as JudgePhoneLinkNeedMerge, and also sums Money and shows it
            // in the caption.
            bool pos = false;
            var link = oldLink.Content as BankRelationLink;
            // The first entry is cast to BankRelationLink because the match below also compares
            // TradeDirection.
            var newLink = margeRelationLink.Relation.FirstOrDefault() as BankRelationLink;
            //如果关系已经存在，就不插入的新的线
            if (!link.Relation.Any(a =>
            (newLink.SourceId == a.SourceId && newLink.TargetId == a.TargetId && a.TradeDirection == newLink.TradeDirection) || (newLink.SourceId == a.TargetId && newLink.TargetId == a.SourceId && a.TradeDirection != newLink.TradeDirection)))
                 {
                // An entry counts as already present when it has the same endpoints and the same
                // TradeDirection, or reversed endpoints and a different TradeDirection.
                link.Relation.Add(newLink);
                var sum = link.Relation.Sum(a => a.Number);
                var money = link.Relation.Sum(a => a.Money);
                link.Number = sum;
                link.Money = money;
                // Amounts under 10000 are printed as they are. Larger ones are divided by 10000,
                // rounded to two decimals and suffixed with 万, so 12345 over 3 transactions shows
                // ¥1.23万 (3).
                link.Content = string.Format("¥{0} ({1})", money < 10000 ? money.ToString() : Math.Round(money / 10000, 2) + "万", sum);
                pos = true;
            }
            return pos;
        }
    }
}
