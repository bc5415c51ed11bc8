/*
 * Keeps the relationship links on the diagram in step with relation data fetched for the current
 * task, and applies undoable edits to bank card and phone nodes. RefreshLinksByCondition queries
 * relations for every bank card and phone key on the canvas. For each link it either rebuilds the
 * relation list and total, or, when the link carries a filter condition, trims one relation's
 * detail records by date and amount. The two UpdateActual methods wrap model replacement in
 * undo/redo commands inside a merged transaction, and those commands change the shared
 * UpdateCacheItems list and the target view. RefreshBankRelations and RefreshPhoneRelations
 * rebuild nodes and links around a given set of cards or numbers, and show any exception to the
 * user.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using System.Windows;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region Function
        /// <summary>
        /// 更新连线
        /// </summary>
        private void RefreshLinksByCondition(List<RelationshipLink> links)
        {
            // Only the dictionary keys, the card codes and phone numbers, are used here; they
            // become the backend query lists below.
            Dictionary<string, List<RelationshipNode>> bankCards = GetDiagramAllBankCards();
            Dictionary<string, List<RelationshipNode>> phones = GetDiagramAllPhones();
            List<PhoneRelationLink> phoneRefLinks = new List<PhoneRelationLink>();
            List<BankRelationLink> bankRefLinks = new List<BankRelationLink>();
            // When the canvas has no card or no phone, that query is skipped and its list stays
            // empty, so every link of that kind reaches the continue below and is left unchanged.
            if (bankCards?.Count > 0)
            {
                //当前画布银行卡节点去后台更新连线
                BankRelationSearchDto search = new BankRelationSearchDto()
                {
                    TaskId = TaskId,
                    BankCodeList = bankCards.Keys.ToList()
                };
                bankRefLinks = GetBankRelation(search);
            }
            if (phones?.Count > 0)
            {
                PhoneRelationSearchDto search = new PhoneRelationSearchDto()
                {
                    TaskId = TaskId,
                    PhoneList = phones.Keys.ToList()
                };
                phoneRefLinks = GetPhoneRelation(search);
            }

            // A link's Content decides how it is handled; links whose Content is neither a
            // PhoneRelationLink nor a BankRelationLink are left untouched.
            foreach (RelationshipLink link in links)
            {
                if (link.Content is PhoneRelationLink phlink)
                {
                    // A fetched relation is kept when any contact-type (通联) relation already on
                    // the link joins the same two numbers in either order; for example, an
                    // existing A→B matches a fetched B→A.
                    List<PhoneRelationLink> dbPhLinks = phoneRefLinks
                        .Where(a => phlink.Relation.Any(p => p.LinkType == LinkTypeEnum.通联 && ((p.SourceId == a.SourceId && p.TargetId == a.TargetId) || (p.SourceId == a.TargetId && p.TargetId == a.SourceId))))
                        .ToList();
                    // With no fetched match, the link keeps its current relations, number and
                    // content.
                    if (dbPhLinks == null || dbPhLinks.Count() == 0)
                    {
                        continue;
                    }
                    // A non-null condition means the link is filtered: its relation list is kept
                    // as it is, and only the detail data of its first relation is replaced.
                    var condition = phlink.Condition;
                    if (condition != null)
                    {
                        // Detail records are taken from the first fetched match and written onto
                        // the first existing relation, so each refresh filters the full backend
                        // data and not data that was already filtered.
                        var t = dbPhLinks.FirstOrDefault();
                        var m = phlink.Relation.FirstOrDefault();
                        if (m != null)
                        {
                            PhoneRelationshipDto mdto = t.Model as PhoneRelationshipDto;
                            if (mdto != null)
                            {
                                IEnumerable<PhoneDetailsDto> datas = mdto.Data;
                                // Each date bound is optional, and both bounds are inclusive; a
                                // null TimeStart or TimeEnd leaves that side open.
                                if (condition.TimeStart != null)
                                {
                                    datas = datas.Where(T => T.CallDate >= condition.TimeStart);
                                }
                                if (condition.TimeEnd != null)
                                {
                                    datas = datas.Where(T => T.CallDate <= condition.TimeEnd);
                                }
                                // ToList runs the deferred Where chain once, so the model holds a
                                // fixed filtered list.
                                mdto.Data = datas.ToList();
                                m.Model = mdto;
                            }
                        }

                    }
                    else
                    {
                        // Without a condition, the link's relations are replaced by the fetched
                        // matches and its label shows their summed Number; for example, matches
                        // numbered 3 and 5 give Number 8 and Content "8".
                        phlink.Relation.Clear();
                        phlink.Relation.AddRange(dbPhLinks);
                        var number = phlink.Relation.Sum(a => a.Number);
                        phlink.Number = number;
                        phlink.Content = $"{number}";

                    }
                }
                else
                {
                    if (link.Content is BankRelationLink blink)
                    {
                        // Fund (资金) relations also compare trade direction. The same source and
                        // target need the same TradeDirection, while swapped endpoints need a
                        // different one, so A→B matches a fetched B→A that is recorded with the
                        // other direction.
                        List<BankRelationLink> dbBlinks = bankRefLinks
                            .Where(a => blink.Relation.Any(p => p.LinkType == LinkTypeEnum.资金 && ((p.SourceId == a.SourceId && p.TargetId == a.TargetId && p.TradeDirection == a.TradeDirection) || (p.SourceId == a.TargetId && p.TargetId == a.SourceId && p.TradeDirection != a.TradeDirection))))
                            .ToList();
                        if (dbBlinks == null || dbBlinks.Count() == 0)
                        {
                            continue;
                        }
                        // As with phone links, a condition filters the first relation's detail
                        // data instead of rebuilding the relation list.
                        var condition = blink.Condition;
                        if (condition != null)
                        {
                            var t = dbBlinks.FirstOrDefault();
                            var m = blink.Relation.FirstOrDefault();
                            if (m != null)
                            {
                                BankRelationshipDto mdto = t.Model as BankRelationshipDto;
                                if (mdto != null)
                                {
                                    IEnumerable<BankCardDetailsDto> datas = mdto.Data;
                                    if (condition.TimeStart != null)
                                    {
                                        datas = datas.Where(T => T.TradeDate >= condition.TimeStart);
                                    }
                                    if (condition.TimeEnd != null)
                                    {
                                        datas = datas.Where(T => T.TradeDate <= condition.TimeEnd);
                                    }
                                    // Amount bounds compare TradeMoney, cast to decimal, with
                                    // MoneyStart and MoneyEnd, inclusive on both sides; a null
                                    // bound is not applied.
                                    if (condition.MoneyStart != null)
                                    {
                                        datas = datas.Where(T => (decimal)T.TradeMoney >= condition.MoneyStart);
                                    }
                                    if (condition.MoneyEnd != null)
                                    {
                                        datas = datas.Where(T => (decimal)T.TradeMoney <= condition.MoneyEnd);
                                    }
                                    mdto.Data = datas.ToList();
                                    m.Model = mdto;
                                }
                            }
                        }
                        else
                        {
                            // Unfiltered fund links get the fetched matches and a label equal to
                            // their summed Number.
                            blink.Relation.Clear();
                            blink.Relation.AddRange(dbBlinks);
                            var number = blink.Relation.Sum(a => a.Number);
                            blink.Number = number;
                            blink.Content = $"{number}";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新实体人员信息
        /// </summary>
        public void UpdateActualBankCardUser(RelationshipNode node, BankCardInfoModel obj, PersonInfoModel newAddPerson)
        {
            // Every command run in this block, including any merge below, shares one undo/redo
            // transaction that uses MergeElements.
            using (GetUndoRedoService().BeginTransaction(MergeElements))
            {
                // A null node returns inside the transaction, so no command is run.
                if (node == null)
                {
                    return;
                }
                if (node.Content is BankCardInfoModel)
                {
                    // The node's current card is saved as a DTO before the command runs, so undo
                    // can rebuild those values after redo has stored obj in the model container.
                    BankCardDto oldData = BankCardInfoModel.MapToDto(node.Content as BankCardInfoModel);
                    if (oldData != null)
                    {
                        // An IsFollow of 1 marks the card as followed; only then is the new person
                        // added to or removed from the target view.
                        bool isTarget = oldData.IsFollow == 1 ? true : false;
                        // Redo and undo mirror each other. Redo stores obj, puts the result on the
                        // node, may add the new person as a target, and records the model in
                        // UpdateCacheItems; undo restores the saved snapshot and reverses each of
                        // those steps.
                        var airItemDeleteUndo = new UndoableDelegateCommand(HideItems,
                            delegate (object redo)
                            {
                                BankCardInfoModel model = ModelContainer.Current.UpdateObject<BankCardInfoModel>(obj);
                                node.Content = model;
                                model.UpdatePropertyChanged();
                                if (isTarget && newAddPerson != null)
                                {
                                    MainViewModel.TargetObjectView.AddTarget(new ISynModel[] { newAddPerson });
                                }
                                UpdateCacheItems.Add(model);
                            },
                            delegate (object undo)
                            {
                                BankCardInfoModel model = new BankCardInfoModel();
                                model.ToModel(oldData);
                                model = ModelContainer.Current.UpdateObject<BankCardInfoModel>(model);
                                node.Content = model;
                                model.UpdatePropertyChanged();
                                if (isTarget && newAddPerson != null)
                                {
                                    MainViewModel.TargetObjectView.RemoveTarget(new ISynModel[] { newAddPerson });
                                }
                                UpdateCacheItems.Remove(model);
                            }
                        );
                        // The update command runs before any merge, so the node already holds the
                        // updated card when MergeBankCard is called.
                        ExcuteCommand(airItemDeleteUndo);
                        // Merging runs only when the updated card names a person, that is, when
                        // PersonID is not empty.
                        if (!string.IsNullOrEmpty(obj.PersonID))
                        {
                            MergeBankCard(node, obj, newAddPerson);
                        }
                    }

                }
                else if (node.Content is PersonInfoModel)
                {
                    // When the node is a person, the old card is looked up in the model container
                    // by obj.Id instead of being read from the node. Its commands leave
                    // node.Content unchanged, touch no targets and do no merge.
                    BankCardInfoModel oldModel = ModelContainer.Current.GetObject(obj.Id) as BankCardInfoModel;
                    var oldData = BankCardInfoModel.MapToDto(oldModel);
                    var airItemDeleteUndo = new UndoableDelegateCommand(HideItems,
                        delegate (object redo)
                        {
                            BankCardInfoModel model = ModelContainer.Current.UpdateObject<BankCardInfoModel>(obj);
                            model.UpdatePropertyChanged();
                            UpdateCacheItems.Add(model);
                        },
                        delegate (object undo)
                        {
                            BankCardInfoModel model = new BankCardInfoModel();
                            model.ToModel(oldData);
                            model = ModelContainer.Current.UpdateObject<BankCardInfoModel>(model);
                            model.UpdatePropertyChanged();
                            UpdateCacheItems.Remove(model);
                        }
                    );
                    ExcuteCommand(airItemDeleteUndo);
                }
            }
        }

        /// <summary>
        /// 更新实体人员信息
        /// </summary>
        public void UpdateActualPhoneInfoUser(RelationshipNode node, PhoneInfoModel obj, PersonInfoModel newAddPerson)
        {
            // The same transaction pattern as the bank card update is used here, for phone nodes.
            using (GetUndoRedoService().BeginTransaction(MergeElements))
            {
                if (node == null)
                {
                    return;
                }
                // Unlike the bank card method, there is no branch by content type: if the node
                // holds no PhoneInfoModel, the cast gives null, and the command is created only if
                // MapToDto still returns a DTO.
                PhoneDto oldData = PhoneInfoModel.MapToDto(node.Content as PhoneInfoModel);
                if (oldData != null)
                {
                    // As with cards, an IsFollow of 1 decides whether redo and undo add or remove
                    // the new person in the target view.
                    bool isTarget = oldData.IsFollow == 1 ? true : false;
                    var airItemDeleteUndo = new UndoableDelegateCommand(HideItems,
                        delegate (object redo)
                        {
                            PhoneInfoModel model = ModelContainer.Current.UpdateObject<PhoneInfoModel>(obj);
                            node.Content = model;
                            model.UpdatePropertyChanged();
                            if (isTarget && newAddPerson != null)
                            {
                                MainViewModel.TargetObjectView.AddTarget(new ISynModel[] { newAddPerson });
                            }
                            UpdateCacheItems.Add(model);
                        },
                        delegate (object undo)
                        {
                            // Undo rebuilds the phone model from the saved snapshot with
                            // MapToModel, stores it back in the container, puts it on the node,
                            // and reverses the target change and the cache entry.
                            PhoneInfoModel model = new PhoneInfoModel();
                            model.MapToModel(oldData);
                            model = ModelContainer.Current.UpdateObject<PhoneInfoModel>(model);
                            node.Content = model;
                            model.UpdatePropertyChanged();
                            if (isTarget && newAddPerson != null)
                            {
                                MainViewModel.TargetObjectView.RemoveTarget(new ISynModel[] { newAddPerson });
                            }
                            UpdateCacheItems.Remove(model);
                        }
                    );
                    ExcuteCommand(airItemDeleteUndo);
                    // As with cards, a non-empty PersonID triggers MergePhone after the update
                    // command has run.
                    if (!string.IsNullOrEmpty(obj.PersonID))
                    {
                        MergePhone(node, obj, newAddPerson);
                    }
                }
            }
        }
        #endregion

        #region 刷新银行卡节点相关内容
        /// <summary>
        /// 刷新相关银行节点内容
        /// </summary>
        public void RefreshBankRelations(List<string> bankCards)
        {
            try
            {
                // The removal and addition of nodes and links below are grouped in one undo/redo
                // transaction.
                using (GetUndoRedoService().BeginTransaction(""))
                {
                    Dictionary<string, List<RelationshipNode>> bankNodes = GetDiagramAllBankCards();
                    // Relations are fetched for every card on the canvas, its own node or a person's
                    // card, then reduced to those touching the requested cards, so links between two
                    // untouched cards are not rebuilt.
                    List<string> idFilter = bankNodes.Keys.Union(GetDiagramPersonElements(personBanks)).ToList();
                    // With no card on the canvas, either as a node or under a person, there is
                    // nothing to query and the method returns without changes.
                    if (idFilter.Count() == 0)
                    {
                        return;
                    }
                    BankRelationSearchDto search = new BankRelationSearchDto();
                    search.TaskId = TaskId;
                    search.BankCodeList = idFilter;
                    List<BankRelationLink> relations = GetBankRelation(search);
                    // Only relations with at least one end among the requested cards are kept; the
                    // match is an exact string comparison on SourceId and TargetId.
                    relations = relations.Where(a => bankCards.Contains(a.SourceId) || bankCards.Contains(a.TargetId))?.ToList();
                    if (relations.Count > 0)
                    {
                        // Nodes and links are rebuilt only when at least one relation remains;
                        // otherwise the existing links stay as they are.
                        Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations = ConverterBankCardRelationToNode(bankCards, relations, true);
                        AddRelationAnalysisNodes(idNodeRelations);
                        List<BankRelationLink> linkRelations = ConverterBankRelationToLink(relations, idNodeRelations);
                        Dictionary<string, RelationshipNode> allRelations = GetRelationNodeDic(idNodeRelations);
                        // notInIds collects, without duplicates, the Id of every node mapped under
                        // a requested card's key; for example, key C1 mapped to nodes N1 and N2
                        // gives N1.Id and N2.Id.
                        var notInIds = idNodeRelations.Where(T => bankCards.Contains(T.Key)).SelectMany(T => T.Value.Select(K => K.Key.Id)).Distinct().ToList();
                        // The old bank relation links for those nodes are removed before the
                        // freshly converted links are added, so the removal runs only on links
                        // that existed before this refresh.
                        RemoveOldRelationAnyNode<BankRelationLink>(notInIds);
                        AddRelationAnalysisLinks<BankRelationLink>(allRelations, linkRelations, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the query or the rebuild is caught here, after the using
                // block has been left, and is shown with the message "更新数据失败".
                ExceptionHelper.Show(ex, "更新数据失败");
            }
        }
        #endregion

        #region 刷新电话节点相关内容
        /// <summary>
        /// 刷新相关电话内容
        /// </summary>
        public void RefreshPhoneRelations(List<string> phoneNos)
        {
            try
            {
                using (GetUndoRedoService().BeginTransaction(""))
                {
                    // The phone refresh follows the same steps as the bank card refresh, keyed by
                    // phone numbers instead of card codes.
                    Dictionary<string, List<RelationshipNode>> phoneNodes = GetDiagramAllPhones();
                    // 图中的号码：号码节点与人员名下的号码
                    List<string> phoneFilter = phoneNodes.Keys.Union(GetDiagramPersonElements(personPhones)).ToList();
                    // With no number on the canvas, either as a node or under a person, the method
                    // returns before querying.
                    if (phoneFilter.Count() == 0)
                    {
                        return;
                    }
                    //获取数据库数据
                    PhoneRelationSearchDto search = new PhoneRelationSearchDto();
                    search.TaskId = TaskId;
                    search.PhoneList = phoneFilter;
                    List<PhoneRelationLink> relations = GetPhoneRelation(search);
                    // Only relations with at least one end among the requested numbers are kept
                    // for rebuilding.
                    relations = relations.Where(a => phoneNos.Contains(a.SourceId) || phoneNos.Contains(a.TargetId))?.ToList();
                    if (relations.Count > 0)
                    {
                        Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations = ConverterPhoneRelationToNode(phoneNos, relations, true);
                        AddRelationAnalysisNodes(idNodeRelations);
                        List<PhoneRelationLink> linkRelations = ConverterPhoneRelationToLink(relations, idNodeRelations);
                        Dictionary<string, RelationshipNode> allRelations = GetRelationNodeDic(idNodeRelations);
                        // These are the Ids of the nodes mapped under each requested number; their
                        // old phone links are removed before the new links are added.
                        var notInIds = idNodeRelations.Where(T => phoneNos.Contains(T.Key)).SelectMany(T => T.Value.Select(K => K.Key.Id)).Distinct().ToList();
                        RemoveOldRelationAnyNode<PhoneRelationLink>(notInIds);
                        AddRelationAnalysisLinks<PhoneRelationLink>(allRelations, linkRelations, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to the user in the same way as in the bank card refresh.
                ExceptionHelper.Show(ex, "更新数据失败");
            }
        }
        #endregion

    }
}
