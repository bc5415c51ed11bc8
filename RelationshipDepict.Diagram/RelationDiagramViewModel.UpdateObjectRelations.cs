/*
 * Rebuilds the relation links on the diagram from the phone numbers and bank card numbers found on
 * its person, phone and bank card nodes. It gathers those numbers, asks for phone relations and
 * bank relations, and passes them to MergePhoneRelationLinks and MergeBankRelationLinks. When a
 * node is given during a merge, the results are narrowed to that node, and its stale links may be
 * removed instead. Manual relations are restored only when no number is found at all. Finally,
 * every person relation link has its content recalculated.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Diagram.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 合并对象关系
        /// </summary>
        public void UpdateDiagramObjecteRelation(RelationshipNode node = null, bool isFromMerge = false)
        {
            // All link removals and additions below happen inside one undo/redo transaction, which
            // is disposed when the method returns, including after the catch.
            using var transaction = GetUndoRedoService().BeginTransaction("");
            try
            {
                // Only relationship nodes are considered; their Type picks the content model that
                // is cast below.
                var nodes = DiagramSource.InternalItems
               .Where(n => n is RelationshipNode)
               .ToList();
                // Each dictionary is keyed by DetailId after Distinct. Two unequal contents
                // sharing a DetailId make ToDictionary throw, which ends in the catch.
                var relationPerson = nodes
                   .Where(n => n.Type == RelationPersonNode.TypeName)
                   .Select(n => (PersonInfoModel)n.Content)
                   .Distinct()
                   .ToDictionary(n => n.DetailId, n => n);
                var relationPhone = nodes
                   .Where(n => n.Type == RelationPhoneNode.TypeName)
                   .Select(n => (PhoneInfoModel)n.Content)
                   .Distinct()
                   .ToDictionary(n => n.DetailId, n => n);
                var relationBankCard = nodes
                    .Where(n => n.Type == RelationBankCardNode.TypeName)
                   .Select(n => (BankCardInfoModel)n.Content)
                   .Distinct()
                   .ToDictionary(n => n.DetailId, n => n);
                // Lookup by node Id, used at the end to check that both ends of a manual relation
                // are on the diagram and to resolve them.
                var newNodes = nodes.ToDictionary(n => n.Id, n => n);
                // Snapshot of the links before any merge; the manual relation step searches this
                // list, not the live one.
                var links = DiagramSource.InternalLinks.ToList();
                // 根据手机号查询关系网
                var manualRelations = GetManualRelation();
                // Numbers come from three sources: personPhones entries whose key is a person on
                // the diagram, phone nodes, and each person's own ElementList. Repeats are allowed
                // here; Distinct is applied when the search list is built.
                var manualPhones = personPhones.Where(p => relationPerson.ContainsKey(p.Key))?.SelectMany(p => p.Value.Select(e => e.PhoneCode))?.Distinct()?.ToList();
                if (manualPhones == null) manualPhones = new();
                var manualBanks = personBanks.Where(p => relationPerson.ContainsKey(p.Key))?.SelectMany(p => p.Value.Select(e => e.CardNumber))?.Distinct()?.ToList();
                if (manualBanks == null) manualBanks = new();
                manualPhones.AddRange(relationPhone.Select(p => p.Value.PhoneNumber));
                manualBanks.AddRange(relationBankCard.Select(p => p.Value.CardNumber));
                manualPhones.AddRange(relationPerson.Values.SelectMany(e => e.ElementList.Where(x => x.InfoType == DetailTypeEnum.Phone)).Select(e => e.PhoneCode));
                manualBanks.AddRange(relationPerson.Values.SelectMany(e => e.ElementList.Where(x => x.InfoType == DetailTypeEnum.BankCard)).Select(e => e.CardNumber));
                var isExistPhone = true;
                if (manualPhones?.Count > 0)
                {
                    var searchPhoneDto = new PhoneRelationSearchDto
                    {
                        TaskId = TaskId,
                        PhoneList = manualPhones.Distinct().ToList(),
                    };
                    var relations = GetPhoneRelation(searchPhoneDto);
                    // With no node, every found relation is merged without filtering.
                    if (node != null)
                    {
                        if (node.Content is PhoneInfoModel phone)
                        {
                            // Example: phone P with relations (P→Q) and (R→S) keeps only (P→Q),
                            // and manualPhones becomes [P, Q].
                            if (isFromMerge)
                            {
                                // For a merged phone node, only relations with that phone at
                                // either end are kept. The phone list shrinks to the endpoints of
                                // those relations, so it is empty when none are found.
                                relations = relations.Where(r => r.FromPhone == phone.PhoneNumber || r.ToPhone == phone.PhoneNumber).ToList();
                                manualPhones = relations.Select(r => r.FromPhone).Union(relations.Select(r => r.ToPhone)).ToList();
                            }
                        }
                        else if (node.Content is PersonInfoModel person)
                        {
                            var phones = person.ElementList.Where(e => e.InfoType == DetailTypeEnum.Phone);
                            if (phones?.Count() > 0)
                            {
                                if (isFromMerge)
                                {
                                    // Keeps relations whose either end is one of the person's
                                    // phones.
                                    relations = relations.Where(r => phones.Select(p => p.PhoneCode).Contains(r.FromPhone) || phones.Select(p => p.PhoneCode).Contains(r.ToPhone)).ToList();
                                    // Unlike the phone node case, the person's own phones stay in
                                    // the list. Example: phones [P1, P2] and kept relation (P1→Q)
                                    // give [P1, P2, Q].
                                    manualPhones = phones.Select(p => p.PhoneCode).Union(relations.Select(r => r.FromPhone)).Union(relations.Select(r => r.ToPhone)).ToList();
                                    // With no matching relation, the person's existing phone
                                    // relation links are deleted and the merge is skipped.
                                    if (relations != null && relations.Count() == 0)
                                    {
                                        isExistPhone = false;
                                        var removeLinks = DiagramSource.InternalLinks.Where(l => l.Content is PhoneRelationLink link && (link.SourceId == node.Id || link.TargetId == node.Id)).ToList();
                                        foreach (var link in removeLinks)
                                        {
                                            DiagramSource.RemoveLink(link);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A person with no phone loses all phone relation links touching
                                // it.
                                isExistPhone = false;
                                var removeLinks = DiagramSource.InternalLinks.Where(l => l.Content is PhoneRelationLink link && (link.SourceId == node.Id || link.TargetId == node.Id)).ToList();
                                foreach (var link in removeLinks)
                                {
                                    DiagramSource.RemoveLink(link);
                                }
                            }
                        }
                        else
                        {
                            // Any other node type skips the phone merge.
                            isExistPhone = false;
                        }
                    }
                    if (isExistPhone)
                    {
                        MergePhoneRelationLinks(relations, manualPhones, isFromMerge);
                    }
                }
                if (manualBanks?.Count > 0)
                {
                    // The flag is reused for bank cards and reset here, so the phone outcome never
                    // suppresses the bank merge.
                    isExistPhone = true;
                    BankRelationSearchDto bankSearchDto = new BankRelationSearchDto()
                    {
                        TaskId = TaskId,
                        BankCodeList = manualBanks.Distinct().ToList()
                    };
                    var relations = GetBankRelation(bankSearchDto);
                    if (node != null)
                    {
                        if (node.Content is BankCardInfoModel bank)
                        {
                            if (isFromMerge)
                            {
                                // As in the phone case, a bank relation matches the card at
                                // either end.
                                relations = relations.Where(r => r.FromBankCard == bank.CardNumber || r.ToBankCard == bank.CardNumber).ToList();
                                manualBanks = relations.Select(r => r.FromBankCard).Union(relations.Select(r => r.ToBankCard)).ToList();
                            }
                        }
                        else if (node.Content is PersonInfoModel person)
                        {
                            var banks = person.ElementList.Where(e => e.InfoType == DetailTypeEnum.BankCard);
                            if (banks?.Count() > 0)
                            {
                                if (isFromMerge)
                                {
                                    // Same narrowing as for phones: a relation is kept if either
                                    // end is one of the person's cards.
                                    relations = relations.Where(r => banks.Select(p => p.CardNumber).Contains(r.FromBankCard) || banks.Select(p => p.CardNumber).Contains(r.ToBankCard)).ToList();
                                    manualBanks = banks.Select(p => p.CardNumber).Union(relations.Select(r => r.FromBankCard)).Union(relations.Select(r => r.ToBankCard)).ToList();
                                    // No matching bank relation removes the person's bank relation
                                    // links and skips the merge.
                                    if (relations?.Count == 0)
                                    {
                                        isExistPhone = false;
                                        var removeLinks = DiagramSource.InternalLinks.Where(l => l.Content is BankRelationLink link && (link.SourceId == node.Id || link.TargetId == node.Id)).ToList();
                                        foreach (var link in removeLinks)
                                        {
                                            DiagramSource.RemoveLink(link);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A person with no bank card loses all bank relation links
                                // touching it.
                                isExistPhone = false;
                                var removeLinks = DiagramSource.InternalLinks.Where(l => l.Content is BankRelationLink link && (link.SourceId == node.Id || link.TargetId == node.Id)).ToList();
                                foreach (var link in removeLinks)
                                {
                                    DiagramSource.RemoveLink(link);
                                }
                            }
                        }
                        else
                        {
                            // Any other node type skips the bank merge.
                            isExistPhone = false;
                        }
                    }
                    if (isExistPhone)
                    {
                        MergeBankRelationLinks(relations, manualBanks, isFromMerge, false);
                    }
                }

                if (manualPhones?.Count == 0 && manualBanks.Count == 0)
                {
                    // A manual relation is applied only when both its source and target nodes are
                    // on the diagram.
                    foreach (var manual in manualRelations.Where(m => newNodes.ContainsKey(m.SourceId) && newNodes.ContainsKey(m.TargetId)).ToList())
                    {
                        // Matching uses source and target in that order, so a reversed pair counts
                        // as a different link and is added.
                        var existNode = links.FirstOrDefault(i => i.Content is ManualRelationLink && i.Content.SourceId == manual.SourceId && i.Content.TargetId == manual.TargetId);
                        // An existing manual link keeps its place and only has its content
                        // replaced.
                        if (existNode != null)
                        {
                            (existNode.Content as ManualRelationLink).Content = manual.Content;
                        }
                        else
                        {
                            DiagramSource.AddLinkItem(manual, newNodes[manual.SourceId], newNodes[manual.TargetId]);
                        }
                    }
                }
                //查询关联人数量
                foreach (var link in DiagramSource.InternalLinks.Where(l => l.Content is PersonRelationLink))
                {
                    // This runs after all merges and removals, so each person relation link is
                    // recalculated against the final set of links.
                    CalculatePersonRelationContent(link.Content as PersonRelationLink);
                }
            }
            catch (Exception ex)
            {
                // A failure at any step stops the remaining steps and is shown to the user rather
                // than rethrown.
                ExceptionHelper.Show(ex, "更新画布失败！");
            }

        }
    }
}
