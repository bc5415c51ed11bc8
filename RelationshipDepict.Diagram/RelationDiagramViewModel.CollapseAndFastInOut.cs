/*
 * Handles two diagram commands on the relation view model: toggling a container border between
 * collapsed and expanded, and running a fast in-and-out analysis of bank accounts. Collapsing
 * hides the border's members. It replaces their links to outside items with temporary container
 * links kept in each border's TempContainerRelationLinkDic, keyed by a summed hash of two ids.
 * Expanding shows the members again and retires those substitute links. Since a toggle reads and
 * changes the temporary links of other borders too, border state is effectively shared. The
 * analysis starts from a filter initializer whose confirm callback queries the relationship
 * service, sorts the returned cards into left, right and top layouts and hands them to
 * AddToDiagram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Data;
using System.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.Windows.Threading;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Import;
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Works in two passes: first over each member of the border and every link touching it,
        /// deciding per link whether a temporary container link is shown, created or reused; then
        /// over the border's temporary links, settling their visibility and whether they sit in the
        /// diagram's link collection.
        /// </summary>
        private void CollapsedAllNodes(object x)
        {
            // x must be a BorderBase; any other value leaves border null and the next line throws.
            var border = (x as BorderBase);
            // The toggle comes first because everything below reads the new IsCollapsed value.
            border.IsCollapsed = !border.IsCollapsed;

            //文件夹
            var borders = DiagramSource.InternalItems.Where(s => s is BorderBase).Select(s => s as BorderBase);
            // Direct links from the border to other items, keyed by target id; grouping and taking
            // the first of each group keeps ToDictionary from throwing when two links share a
            // target.
            var linksDic = DiagramSource.InternalLinks.Where(T => T.Source.Id == border.Id).GroupBy(s => s.Target.Id).ToDictionary(s => s.Key, s => s.First());
            // The same for links pointing at the border, keyed by their source id.
            var linksDic2 = DiagramSource.InternalLinks.Where(T => T.Target.Id == border.Id).GroupBy(s => s.Source.Id).ToDictionary(s => s.Key, s => s.First());

            foreach (var item in border.InternalItems)
            {
                // Members simply follow the border's new state.
                item.Visibility = border.IsCollapsed ? Visibility.Collapsed : Visibility.Visible;
                var contain = DiagramSource.Diagram.ContainerGenerator.ContainerFromItem(item);

                if (contain is RadDiagramShape)
                {
                    // The shape's Visibility is bound to both the item's Visibility and its IsHide
                    // flag, so the shape is re-evaluated whenever either value changes.
                    MultiBinding multiBind = new MultiBinding();
                    //需要写一个Converter对多个binding结果进行判断
                    multiBind.Converter = new DiagramItemHideToVisibilityConverter();
                    multiBind.Bindings.Add(new Binding("Visibility") { Source = item });
                    multiBind.Bindings.Add(new Binding("IsHide") { Source = item });
                    (contain as RadDiagramShape).SetBinding(RadDiagramShape.VisibilityProperty, multiBind);
                }

                // Every link with an end on this member is hidden first; only the expand branch
                // with a loose or open far end turns it back on.
                foreach (var link in DiagramSource.InternalLinks.Where(T => T.Source.Id == item.Id || T.Target.Id == item.Id))
                {
                    link.Visibility = Visibility.Collapsed;
                    var target = link.Source.Id == item.Id ? link.Target : link.Source;
                    // The key adds the two ids' hash codes, so it is the same whichever id comes
                    // first: border B with target T gives the same string as T with B.
                    var hashCode = string.Format("{0}", border.Id.GetHashCode() + target.Id.GetHashCode());
                    // tborder is the border that is the far end or holds it, or null when the far
                    // end is in no border; borders is a lazy query, so each lookup rescans the
                    // diagram's current items.
                    var tborder = borders.FirstOrDefault(T => T == target || T.InternalItems.Contains(target));
                    if (border.IsCollapsed)
                    {                        
                        // When the border already has its own direct link to or from the far end,
                        // that link suffices and any temporary link for the pair is hidden.
                        if (linksDic.ContainsKey(target.Id) || linksDic.ContainsKey(target.Id) || linksDic2.ContainsKey(target.Id) || linksDic2.ContainsKey(target.Id))
                        {
                            if (border.TempContainerRelationLinkDic.ContainsKey(hashCode))
                            {
                                border.TempContainerRelationLinkDic[hashCode].Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            if (border.TempContainerRelationLinkDic.ContainsKey(hashCode))
                            {
                                // An existing temporary link is reused when the far end is loose
                                // or in an open border; if the far border is itself collapsed, a
                                // link between the two borders is made instead.
                                if (tborder == null || (tborder != null && !tborder.IsCollapsed))
                                {
                                    border.TempContainerRelationLinkDic[hashCode].Visibility = Visibility.Visible;
                                }
                                else if (tborder != null && tborder.IsCollapsed)
                                {
                                    this.CreateBorderLink(border, item, tborder);
                                }
                            }
                            else
                            {
                                // Links between two members of the same border get no temporary
                                // link, as both ends disappear together.
                                if (!border.InternalItems.Contains(target))
                                {
                                    if (tborder == null || !tborder.IsCollapsed)
                                    {
                                        // The border is passed as the source, so the new link runs
                                        // from the collapsed border to the outside item.
                                        this.CreateContainerRelationLink(border, border, target, item.Id);
                                    }
                                    else if (tborder != null && tborder.IsCollapsed)
                                    {
                                        this.CreateBorderLink(border, item, tborder);
                                    }
                                }
                            }
                        }
                    }
                    else//展开
                    {
                        // On expand, a member whose far end sits in a collapsed border needs a
                        // link to that border rather than to the hidden item, so the key is
                        // rebuilt from the member and the far border.
                        if (tborder != null && tborder.IsCollapsed)
                        {
                            hashCode = string.Format("{0}", item.Id.GetHashCode() + tborder.Id.GetHashCode());
                            if (border.TempContainerRelationLinkDic.ContainsKey(hashCode))
                            {
                                border.TempContainerRelationLinkDic[hashCode].Visibility = Visibility.Visible;
                                // Once the member-to-border link shows, the border-to-border link
                                // between the same two borders is hidden so the pair is not drawn
                                // twice.
                                var linkPair = border.TempContainerRelationLinkDic.FirstOrDefault(T => T.Value.Source == border && T.Value.Target == tborder);
                                if (linkPair.Value != null)
                                {
                                    linkPair.Value.Visibility = Visibility.Collapsed;
                                }
                            }
                            else if (tborder.TempContainerRelationLinkDic.ContainsKey(hashCode))
                            {
                                // The pair may instead have been stored by the far border when it
                                // collapsed; that entry and its reverse border link are handled
                                // the same way.
                                tborder.TempContainerRelationLinkDic[hashCode].Visibility = Visibility.Visible;
                                var linkPair = tborder.TempContainerRelationLinkDic.FirstOrDefault(T => T.Value.Source == tborder && T.Value.Target == border);
                                if (linkPair.Value != null)
                                {
                                    linkPair.Value.Visibility = Visibility.Collapsed;
                                }
                            }
                            else
                            {
                                //不存在,说明是外部的-先不管，不采用new Border的方式，采用存储（item->tborder)的方式
                                CreateContainerRelationLink(border, item, tborder, item.Id);
                            }

                        }
                        else
                        {
                            // Far end loose or in an open border: the original link is shown
                            // again.
                            link.Visibility = Visibility.Visible;
                        }
                    }
                }
            }

            // All add, remove and visibility changes of the second pass run inside the scope
            // returned by Ignore, which is disposed at the end of the block.
            using (var fui = GetUndoRedoService().Ignore())
            {
                foreach (var item in border.TempContainerRelationLinkDic)
                {
                    // linkTaget is the border that is or holds the link's target, null when the
                    // target is loose.
                    var linkTaget = borders.FirstOrDefault(T => T == item.Value.Target || T.InternalItems.Contains(item.Value.Target));
                    if (border.IsCollapsed)
                    {
                        if (linkTaget != null && linkTaget.IsCollapsed)
                        {
                            // With both borders collapsed, only a link from this border to a
                            // border stays visible; a member-to-border link, for example, is
                            // hidden.
                            item.Value.Visibility = item.Value.Target is BorderBase && item.Value.Source == border ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else if (linkTaget != null && !linkTaget.IsCollapsed)
                        {
                            // With the far border open the reverse holds: a link from this border
                            // to a border is hidden, and links to individual items show.
                            item.Value.Visibility = item.Value.Target is BorderBase && item.Value.Source == border ? Visibility.Collapsed : Visibility.Visible;
                        }
                        else if (linkTaget == null)
                        {
                            var targetModel = item.Value.Target;

                            // Loose target: the link stays visible only while both ends are
                            // visible and not hidden; an already hidden link stays hidden, since
                            // each check runs only on a visible link.
                            if (IsVisible(item.Value.Visibility) && targetModel != null)
                            {
                                item.Value.Visibility = IsVisible(targetModel.Visibility) && !targetModel.IsHide ? Visibility.Visible : Visibility.Collapsed;
                            }
                            if (IsVisible(item.Value.Visibility) && item.Value.Source != null)
                            {
                                item.Value.Visibility = IsVisible(item.Value.Source.Visibility) && !item.Value.Source.IsHide ? Visibility.Visible : Visibility.Collapsed;
                            }
                        }

                        //直接连接到文件夹，出现在链接的端点
                        var tagetModel2 = item.Value.Target as BorderBase;
                        // These end checks run again when the target is a border, whichever branch
                        // above set the visibility.
                        if (IsVisible(item.Value.Visibility) && tagetModel2 != null)
                        {
                            item.Value.Visibility = IsVisible(tagetModel2.Visibility) && !tagetModel2.IsHide ? Visibility.Visible : Visibility.Collapsed;
                        }
                        if (IsVisible(item.Value.Visibility) && item.Value.Source != null)
                        {
                            item.Value.Visibility = IsVisible(item.Value.Source.Visibility) && !item.Value.Source.IsHide ? Visibility.Visible : Visibility.Collapsed;
                        }

                        // The link goes on the diagram only while both ends are items in the
                        // source. Otherwise it is removed so it does not hang from a missing
                        // shape.
                        // A link kept on the diagram while the border was open is not added twice.
                        if (DiagramSource.InternalItems.Contains(item.Value.Source) && DiagramSource.InternalItems.Contains(item.Value.Target))
                        {
                            if (!DiagramSource.InternalLinks.Contains(item.Value))
                            {
                                DiagramSource.AddLink(item.Value);
                            }
                        }
                        else
                        {
                            DiagramSource.RemoveLink(item.Value);
                        }
                    }
                    else//展开
                    {
                        if (linkTaget != null && linkTaget.IsCollapsed)
                        {
                            // The far border, still collapsed, may hold a link aimed at this
                            // border; it is hidden because this border's members are visible now.
                            var otherTagetPair = linkTaget.TempContainerRelationLinkDic.FirstOrDefault(T => T.Value.Target == border);
                            if (otherTagetPair.Value != null)
                            {
                                otherTagetPair.Value.Visibility = Visibility.Collapsed;
                            }
                        }

                        // On expand, the temporary container links of this border are taken off
                        // the diagram, because the members' own links take their place. Links from
                        // a member to a collapsed border stay, since no member link replaces them.
                        if (linkTaget != null && linkTaget.IsCollapsed && border.InternalItems.Contains(item.Value.Source))
                        {
                            if (!DiagramSource.InternalLinks.Contains(item.Value))
                            {
                                DiagramSource.AddLink(item.Value);
                            }
                        }
                        else
                        {
                            DiagramSource.RemoveLink(item.Value);
                        }
                    }
                }
                // Links kept from members of other open borders to this border stood in for it
                // while it was collapsed; the members' own links take their place now.
                if (!border.IsCollapsed)
                {
                    // The matches are copied with ToList before any removal starts.
                    foreach (var stale in borders.Where(T => T != border && !T.IsCollapsed).SelectMany(T => T.TempContainerRelationLinkDic.Values).Where(T => T.Target == border).ToList())
                    {
                        DiagramSource.RemoveLink(stale);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the initializer for the filter view model; it captures accountNumbers, so the
        /// confirm callback later analyses the same accounts. Any view model other than
        /// AccountFastInOutFilterViewModel is left untouched.
        /// </summary>
        private Action<HViewModelBase> CreateFastInOutFilterInitializer(List<string> accountNumbers)
        {
            return parm =>
            {
                var filterViewModel = parm as AccountFastInOutFilterViewModel;
                if (filterViewModel != null)
                {
                    // Assigning replaces any earlier confirm callback on this view model.
                    filterViewModel.ConfirmComplated = pam => FastInOutAnalysis(pam, accountNumbers);
                }
            };
        }

        /// <summary>
        /// Queries the service with the filter's balance, time span and minimum amount, then places
        /// the returned cards: result key 0 holds one side and key 1 the other, and a card whose Id
        /// appears in both goes to the top layout instead.
        /// </summary>
        private void FastInOutAnalysis(AccountFastInOutFilterViewModel pam, List<string> accountNumbers)
        {
            // A null result means nothing is drawn.
            var result = RelationshipServiceProxy.Instance.GetBankBillFastInOutAnalysis(TaskId, accountNumbers, pam.InOutblance, pam.InOutTimeSpan, pam.LowFilterMoney);
            if (result == null)
            {
                return;
            }

            var bothSides = new List<BankCardDto>();
            var bankCardInfoModelList = new List<BankCardInfoModel>();
            var mapModels = new List<AccountanalysisLayoutModel>();

            // Skips cards without an account number and keeps only the first card per account
            // number, so the first layout a number is added under wins; the model is mapped before
            // the check even when it is then discarded.
            Action<BankCardDto, string> addCard = (card, layout) =>
            {
                if (string.IsNullOrEmpty(card.AccountNumber))
                {
                    return;
                }
                var model = BankCardInfoModel.MapToModel(card);
                if (bankCardInfoModelList.FirstOrDefault(t => t.AccountNumber == card.AccountNumber) == null)
                {
                    bankCardInfoModelList.Add(model);
                    mapModels.Add(new AccountanalysisLayoutModel(layout, model.Id, model.ThisNo));
                }
            };

            // Without key 0 nothing is added, even if key 1 holds cards.
            if (!result.ContainsKey(0))
            {
                return;
            }

            if (result[0] != null)
            {
                foreach (var card in result[0])
                {
                    if (string.IsNullOrEmpty(card.AccountNumber))
                    {
                        continue;
                    }
                    if (result[1] != null)
                    {
                        // Matching is by Id, and the match is removed from result[1] so the
                        // right-side pass skips it. Example: result[0] = {A, B} and result[1] =
                        // {B, C}, with B sharing an Id, gives A left, C right and B top.
                        var same = result[1].FirstOrDefault(t => t.Id == card.Id);
                        if (same != null)
                        {
                            bothSides.Add(card);
                            result[1].Remove(same);
                            continue;
                        }
                    }
                    addCard(card, "LayoutLeft");
                }
            }

            if (result.ContainsKey(1))
            {
                // Right-side cards are added after all left ones, so an account number already
                // placed on the left is not repeated here.
                result[1].ForEach(card => addCard(card, "LayoutRight"));
            }

            if (bothSides.Count > 0)
            {
                // Cards found in both lists are added last; if another card already placed their
                // account number left or right, that layout stays.
                bothSides.ForEach(card => addCard(card, "LayoutTop"));
            }

            // The collected models, their layout entries and the queried account numbers go to
            // AddToDiagram together with a fixed title.
            AddToDiagram(bankCardInfoModelList, mapModels, accountNumbers, "快进快出分析");
        }
    }
}
