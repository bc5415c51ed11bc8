/*
 * Adds diagram nodes for persons, phone numbers or bank cards, and returns the nodes it created or
 * made visible again. Only one list drives node creation, checked in order: persons first, then
 * phones, then bank cards. The phone and card paths look up each number's owner in personsDic. An
 * owner not yet shown is added as a person node; otherwise the bare phone or card node is added,
 * or an existing hidden one is shown again. Relation links are then fetched and merged, limited to
 * links that touch the requested numbers. Afterwards, every supplied model that differs from its
 * stored copy is written back through undoable commands. All of this runs in one undo transaction,
 * with an optional relayout at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Diagram;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto.Enum;
using Newtonsoft.Json;
using System.Windows.Forms;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls.Diagrams;
using System.Windows;
using System.Windows.Input;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using Object = RelationshipDepict.Diagram.Object;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 新增显示人和通讯的相关元素
        /// </summary>
        /// <param name="personInfos">人员信息</param>
        /// <param name="phoneInfos">通讯信息</param>
        private List<RelationshipNode> AddDiagramObjects(List<Object.PersonInfoModel> personInfos, List<Object.PhoneInfoModel> phoneInfos,
            List<Object.BankCardInfoModel> bankCardModels,
            bool isAutoLayout = false, bool isMergeSameName = true)
        {
            // Collects only nodes created or re-shown by this call; nodes added indirectly by
            // PersonRelationAnalysis or the link merges are not included.
            List<RelationshipNode> relationshipNodes = new List<RelationshipNode>();
            // The using block groups every node addition and update command below into one
            // undo/redo transaction, which ends when the block exits.
            using (GetUndoRedoService().BeginTransaction(""))
            {
                #region 添加新的节点
                //基于人员 分析
                if (personInfos?.Count > 0)
                {
                    //首先添加节点，添加完成后再建立联系
                    foreach (var item in personInfos)
                    {
                        // Skips persons whose Id already belongs to a diagram item, so repeated
                        // calls with the same person add no second node.
                        if (DiagramSource.InternalItems.FirstOrDefault(p => p.Id == item.Id) == null)
                        {
                            RelationshipNode personNode = DiagramSource.AddNodeItem(item);
                            relationshipNodes.Add(personNode);
                        }
                    }

                    // Receives the Ids of all requested persons, including those already on the
                    // diagram.
                    PersonRelationAnalysis(personInfos?.Select(a => a.Id)?.ToList());
                }
                //基于通讯 分析
                else if (phoneInfos?.Count > 0)
                {
                    // The requested numbers; later used to filter links and to pick the persons to
                    // merge, while phoneList below is the wider search set.
                    List<string> phones = phoneInfos.Select(a => a.PhoneNO).ToList();
                    //根据手机号查询该用户所有信息
                    var relationPerson = DiagramSource.InternalItems.Where(T => T.Content is Object.PersonInfoModel).Select(T => T.Content as Object.PersonInfoModel).ToDictionary(K => K.Id, V => V);
                    // Keyed by number, so each phone number may appear on only one diagram node;
                    // ToDictionary throws on a repeated key.
                    var relationPhones = DiagramSource.InternalItems.Where(T => T.Content is Object.PhoneInfoModel).Select(T => T.Content as Object.PhoneInfoModel).ToDictionary(K => K.PhoneNO, V => V);
                    // Numbers that personPhones records for persons currently on the diagram; the
                    // null check below gives an empty list when nothing matches.
                    var OtherInPersonPhones = personPhones.Where(a => relationPerson.Any(b => b.Key == a.Key))?.SelectMany(a => a.Value)?.Select(a => a.EValue)?.Distinct()?.ToList();
                    if (OtherInPersonPhones == null) OtherInPersonPhones = new List<string>();
                    // phoneList serves both as the set of numbers already represented on the
                    // diagram and as the search list. It starts as a union without duplicates, but
                    // the AddRange and Add calls below can add repeats.
                    List<string> phoneList = OtherInPersonPhones.Union(relationPhones.Values.Select(a => a.PhoneNO)).Union(OtherInPersonPhones).ToList();
                    //推导出一起的人员的手机列表，防止新加的人员包含已有的手机
                    foreach (var e in relationPerson)
                    {
                        if (e.Value.PhoneList != null && e.Value.PhoneList.Count > 0)
                        {
                            phoneList.AddRange(e.Value.PhoneList);
                        }
                    }
                    //手机的号码
                    foreach (var item in phoneInfos)
                    {
                        // Owner lookup: the first person in personsDic with a PHONE element equal
                        // to this number; null when no known person holds it.
                        PersonDto personDto = personsDic.Values.FirstOrDefault(a => a.ElementList.Any(b => b.EType == ElementTypeEnum.PHONE.ToString() && b.EValue == item.PhoneNO));
                        //所有人里面包含这个号码，但是没有加载
                        if (personDto != null && !relationPerson.ContainsKey(personDto.Id))
                        {
                            // The owner is added instead of a bare phone node. Registering the
                            // owner in relationPerson means a second requested number of the same
                            // person (e.g. X then Y, both owned by P) does not add P twice.
                            RelationshipNode personNode = DiagramSource.AddNodeItem(personDto);
                            relationshipNodes.Add(personNode);
                            //这个是与人相关的手机号，第一次加入整数会影响计算
                            phoneList.Add(item.PhoneNO);
                            var person = personNode.Content as Object.PersonInfoModel;
                            if (person != null)
                            {
                                relationPerson.Add(person.Id, person);
                            }
                        }
                        //人里面不包含这个号码，但是人身上包含的手机也包含这个手机号码。显示一下本身
                        else if (personDto == null && !phoneList.Contains(item.PhoneNO))
                        {
                            // A bare phone node is added only when no known person owns the number
                            // and it is not already represented.
                            RelationshipNode phoneNode = DiagramSource.AddNodeItem(item);
                            relationshipNodes.Add(phoneNode);
                            //与人相关的手机号已经加入了
                            phoneList.Add(item.PhoneNO);
                        }
                        //之前添加未成功的
                        else if (relationPhones.ContainsKey(item.PhoneNO))
                        {
                            // Reached when the number is already a phone node on the diagram,
                            // including when its owner is already shown.
                            var phone = relationPhones[item.PhoneNO];
                            var existPhone = DiagramSource.InternalItems.FirstOrDefault(t => t.Content == phone);
                            if (existPhone != null)
                            {
                                // Only hidden nodes are made visible and returned; an already
                                // visible node is left as is and not added to the result.
                                if (existPhone.Visibility != Visibility.Visible || existPhone.IsHide)
                                {
                                    existPhone.Visibility = Visibility.Visible;
                                    existPhone.IsHide = false;
                                    relationshipNodes.Add(existPhone);
                                }
                            }
                        }
                    }

                    // The search covers every represented number, so links between requested
                    // numbers and numbers already on the diagram can be found.
                    PhoneRelationSearchDto searchDto = new PhoneRelationSearchDto()
                    {
                        TaskId = TaskId,
                        PhoneList = phoneList?.ToList()
                    };
                    // Keeps only links with one end in the requested numbers. Example: with phones
                    // = [A] and phoneList = [A, B, C], a link B–C is dropped and A–C is kept.
                    var links = GetPhoneRelation(searchDto).Where(a => phones.Any(b => b == a.SourceId) || phones.Any(b => b == a.TargetId))?.ToList();
                    // Persons owning any requested number, including persons already on the
                    // diagram.
                    var persons = personsDic.Where(a => a.Value.ElementList.Any(b => b.EType == ElementTypeEnum.PHONE.ToString() && phones.Any(c => c == b.EValue))).Select(a => a.Value);
                    if (isMergeSameName)
                    {
                        MergeSameNamePerson(persons.ToList());
                    }

                    // The flag is passed through unchanged to MergePhoneRelationLinks.
                    MergePhoneRelationLinks(links, phones, false);
                }
                //基于银行卡 分析
                else if (bankCardModels?.Count > 0)
                {
                    //获取卡号列表
                    List<string> bankCards = bankCardModels.Select(a => a.AccountNumber).ToList();
                    // Card numbers that already have a visible node while merging by name is off;
                    // these are left out of the search and of the link merge.
                    var removeCodsList = new List<string>();
                    //根据银行卡查询该用户所有信息
                    var relationPerson = DiagramSource.InternalItems.Where(T => T.Content is Object.PersonInfoModel).Select(T => T.Content as Object.PersonInfoModel).ToDictionary(K => K.Id, V => V);
                    // Keyed by account number, so two card nodes with the same number, or a null
                    // number, make ToDictionary throw.
                    var relationBanks = DiagramSource.InternalItems.Where(T => T.Content is Object.BankCardInfoModel).Select(T => T.Content as Object.BankCardInfoModel).ToDictionary(K => K.AccountNumber, V => V);
                    var OtherInPersonBanks = personBanks.Where(a => relationPerson.Any(b => b.Key == a.Key))?.SelectMany(a => a.Value)?.Select(a => a.EValue)?.Distinct()?.ToList();
                    if (OtherInPersonBanks == null) OtherInPersonBanks = new List<string>();
                    // Unlike the phone path, the known card numbers are combined with a single
                    // Union.
                    var bankList = OtherInPersonBanks.Union(relationBanks.Values.Select(a => a.AccountNumber)).ToList();
                    //推导出一起的人员的卡号列表，防止新加的人员包含已有的卡号
                    foreach (var e in relationPerson)
                    {
                        if (e.Value.BankAccountList != null && e.Value.BankAccountList.Count > 0)
                        {
                            bankList.AddRange(e.Value.BankAccountList);
                        }
                    }

                    //银行卡的卡号
                    foreach (var item in bankCardModels)
                    {
                        // Owner lookup by an ACCOUNT element equal to the card number; null when
                        // no known person holds the card.
                        PersonDto personDto = personsDic.Values.FirstOrDefault(a => a.ElementList.Any(b => b.EType == ElementTypeEnum.ACCOUNT.ToString() && b.EValue == item.AccountNumber));
                        //所有人里面包含这个号码，但是没有加载
                        if (personDto != null)
                        {
                            // The newly added owner is registered in relationPerson so later cards
                            // of the same person fall into the branches below.
                            if (!relationPerson.ContainsKey(personDto.Id))
                            {
                                RelationshipNode personNode = DiagramSource.AddNodeItem(personDto);
                                relationshipNodes.Add(personNode);
                                //这个是与人相关的卡号，第一次加入整数会影响计算
                                bankList.Add(item.AccountNumber);
                                var person = personNode.Content as Object.PersonInfoModel;
                                if (person != null)
                                {
                                    relationPerson.Add(person.Id, person);
                                }
                            }
                            else if (item.AccountNumber != null && relationBanks.ContainsKey(item.AccountNumber))
                            {
                                // The owner is shown and the card already has its own node.
                                var bank = relationBanks[item.AccountNumber];
                                var existPhone = DiagramSource.InternalItems.FirstOrDefault(t => t.Content == bank);
                                if (existPhone != null)
                                {
                                    // Re-showing a hidden card node skips the removeCodsList step
                                    // through continue, so that card still takes part in the
                                    // search.
                                    if (existPhone.Visibility != Visibility.Visible || existPhone.IsHide)
                                    {
                                        existPhone.Visibility = Visibility.Visible;
                                        existPhone.IsHide = false;
                                        relationshipNodes.Add(existPhone);
                                        continue;
                                    }
                                }
                                // A card node that is already visible is returned again. When name
                                // merging is off, its number is also queued for exclusion from the
                                // search.
                                relationshipNodes.Add(existPhone);
                                if (!isMergeSameName)
                                {
                                    removeCodsList.Add(item.AccountNumber);
                                }
                            }
                            else
                            {
                                // The owner is shown but the card has no node; the shown person
                                // listing the card is returned instead. FirstOrDefault on the
                                // dictionary yields a default pair whose Value is null when no
                                // person matches.
                                var person = relationPerson.FirstOrDefault(t => t.Value.BankAccountList != null && t.Value.BankAccountList.Contains(item.AccountNumber));
                                var personInfoModel = person.Value;
                                if (personInfoModel != null)
                                {
                                    var addPerson = DiagramSource.InternalItems.FirstOrDefault(t => t.Content == personInfoModel);
                                    if (addPerson != null)
                                    {
                                        relationshipNodes.Add(addPerson);
                                    }
                                }
                            }
                        }
                        //人里面不包含这个卡号，也未加入卡号列表。显示一下本身
                        else if (personDto == null && item.AccountNumber != null && !bankList.Contains(item.AccountNumber))
                        {
                            // A bare card node is added only when no known person owns the card
                            // and it is not already represented.
                            RelationshipNode bankNode = DiagramSource.AddNodeItem(item);
                            relationshipNodes.Add(bankNode);
                            //与人相关的卡号已经加入了
                            bankList.Add(item.AccountNumber);
                        }
                        //之前添加未成功的
                        else if (item.AccountNumber != null && relationBanks.ContainsKey(item.AccountNumber))
                        {
                            // No known owner, but the card already has a node: the same re-show
                            // and exclusion handling as above.
                            var bank = relationBanks[item.AccountNumber];
                            var existPhone = DiagramSource.InternalItems.FirstOrDefault(t => t.Content == bank);
                            if (existPhone != null)
                            {
                                if (existPhone.Visibility != Visibility.Visible || existPhone.IsHide)
                                {
                                    existPhone.Visibility = Visibility.Visible;
                                    existPhone.IsHide = false;
                                    relationshipNodes.Add(existPhone);
                                    continue;
                                }
                            }
                            relationshipNodes.Add(existPhone);
                            if (!isMergeSameName)
                            {
                                removeCodsList.Add(item.AccountNumber);
                            }
                        }
                    }
                    // The card search list is rebuilt here from the diagram state after the
                    // additions above, rather than taken from bankList.
                    var cards = new List<string>();
                    //已经加载的
                    var hisNodes = DiagramSource.InternalItems.Where(T => !T.IsHide && T.Visibility == Visibility.Visible)?.ToList();
                    //已经移除的
                    var hideNodes = DiagramSource.InternalItems.Where(T => T.IsHide || T.Visibility != Visibility.Visible)?.ToList();
                    var hisPersonInfos = hideNodes.Where(t => t.Content is Object.PersonInfoModel).Select(t => t.Content as Object.PersonInfoModel).ToList();
                    var hisBankInfos = hideNodes.Where(t => t.Content is Object.BankCardInfoModel).Select(t => t.Content as Object.BankCardInfoModel).ToList();
                    // Starts from the requested card numbers, without empty entries or duplicates.
                    cards = bankCardModels.Where(t => !string.IsNullOrEmpty(t.AccountNumber)).Select(a => a.AccountNumber)?.ToList();
                    cards = cards.Distinct().ToList();
                    // Cards held by hidden persons are dropped. Example: if A belongs to a hidden
                    // person, a request for [A, B] becomes [B].
                    if (hisPersonInfos != null && hisPersonInfos.Count > 0)
                    {
                        foreach (Object.PersonInfoModel dpi in hisPersonInfos)
                        {
                            if (dpi.BankAccountList != null && dpi.BankAccountList.Count > 0)
                            {
                                foreach (var bc in dpi.BankAccountList)
                                {
                                    cards.Remove(bc);
                                }
                            }
                        }
                    }
                    // Cards whose own node is hidden are dropped as well.
                    if (hisBankInfos != null && hisBankInfos.Count > 0)
                    {
                        foreach (Object.BankCardInfoModel dpi in hisBankInfos)
                        {
                            cards.Remove(dpi.AccountNumber);
                        }
                    }
                    var currentPersionInfos = hisNodes.Where(t => t.Content is Object.PersonInfoModel).Select(t => t.Content as Object.PersonInfoModel).ToList();
                    var currentCardInfos = hisNodes.Where(t => t.Content is Object.BankCardInfoModel).Select(t => t.Content as Object.BankCardInfoModel).ToList();
                    // Then every card of every visible person is added. In the example, a visible
                    // person holding C gives [B, C].
                    if (hisNodes != null && hisNodes.Count > 0)
                    {
                        foreach (Object.PersonInfoModel dpi in currentPersionInfos)
                        {
                            if (dpi.BankAccountList != null && dpi.BankAccountList.Count > 0)
                            {
                                foreach (var bc in dpi.BankAccountList)
                                {
                                    cards.Add(bc);
                                }
                            }
                        }
                    }
                    // Cards with visible nodes of their own are added as well, even if they were
                    // not requested.
                    if (currentCardInfos != null && currentCardInfos.Count > 0)
                    {
                        foreach (Object.BankCardInfoModel dpi in currentCardInfos)
                        {
                            cards.Add(dpi.AccountNumber);
                        }
                    }
                    // Duplicates from the additions above are removed before the exclusions, so
                    // each excluded number disappears completely.
                    cards = cards.Distinct().ToList();
                    // Removes the cards queued for exclusion because their nodes were already
                    // visible while name merging is off.
                    if (removeCodsList.Count > 0)
                    {
                        removeCodsList = removeCodsList.Distinct().ToList();
                        foreach (var item in removeCodsList)
                        {
                            cards.Remove(item);
                        }
                    }
                    BankRelationSearchDto searchDto = new BankRelationSearchDto()
                    {
                        TaskId = TaskId,
                        BankCodeList = cards.Distinct().ToList()
                    };
                    // Keeps only links with one end in the requested cards, matching the filter
                    // used in the phone path.
                    var links = GetBankRelation(searchDto).Where(a => bankCards.Any(b => b == a.SourceId) || bankCards.Any(b => b == a.TargetId))?.ToList();
                    // Persons owning any requested card, merged by name when isMergeSameName is
                    // set.
                    var persons = personsDic.Where(a => a.Value.ElementList.Any(b => b.EType == ElementTypeEnum.ACCOUNT.ToString() && bankCards.Any(c => c == b.EValue))).Select(a => a.Value);
                    if (isMergeSameName)
                    {
                        MergeSameNamePerson(persons.ToList());
                    }

                    // Unlike the phone path, links are merged only when at least one was found.
                    if (links.Count > 0)
                    {
                        if (removeCodsList.Count > 0)
                        {
                            // Excluded cards are also removed from the requested set before the
                            // merge, so links are not merged for them.
                            bankCards = bankCards.Where(t => !removeCodsList.Contains(t)).ToList();
                        }
                        MergeBankRelationLinks(links, bankCards, false, false);
                    }
                }
                #endregion

                #region 包含修改内容在中
                // Runs for all three lists, whichever branch created the nodes above.
                if (personInfos != null)
                {
                    foreach (var item in personInfos)
                    {
                        // The stored object with the same Id; the update is queued only when it
                        // differs by Equals from the supplied model.
                        Object.PersonInfoModel obj = ModelContainer.Current.GetObject(item.Id) as Object.PersonInfoModel;
                        if (!item.Equals(obj))
                        {
                            // The state before the update is copied into a DTO so the undo step
                            // can rebuild it; if no stored person exists, obj?. yields null.
                            PersonDto newdto = obj?.MapToDto();
                            // Redo writes the supplied model into the container; undo builds a new
                            // model from the earlier DTO and writes that back.
                            var command = new UndoableDelegateCommand(UpdateItem,
                            (redo) =>
                            {
                                ModelContainer.Current.UpdateObject(item);
                            },
                            (undo) =>
                            {
                                Object.PersonInfoModel model = new Object.PersonInfoModel();
                                model.MapToModel(newdto);
                                ModelContainer.Current.UpdateObject(model);
                            });
                            // Passing the command to ExcuteCommand inside the open transaction
                            // makes it part of the same undo step as the node additions.
                            ExcuteCommand(command);
                        }
                    }
                }
                // Same update-with-undo pattern for phone models, using the static MapToDto to
                // take the snapshot.
                if (phoneInfos != null)
                {
                    foreach (var item in phoneInfos)
                    {
                        Object.PhoneInfoModel obj = ModelContainer.Current.GetObject(item.Id) as Object.PhoneInfoModel;
                        if (!item.Equals(obj))
                        {
                            PhoneDto newdto = Object.PhoneInfoModel.MapToDto(obj);
                            var command = new UndoableDelegateCommand(UpdateItem,
                                (redo) =>
                                {
                                    ModelContainer.Current.UpdateObject(item);
                                },
                                (undo) =>
                                {
                                    Object.PhoneInfoModel model = new Object.PhoneInfoModel();
                                    model.MapToModel(newdto);
                                    ModelContainer.Current.UpdateObject(model);
                                });
                            ExcuteCommand(command);
                        }
                    }
                }
                // Same pattern for bank card models; here the undo rebuilds the model through
                // ToModel.
                if (bankCardModels != null)
                {
                    foreach (var item in bankCardModels)
                    {
                        Object.BankCardInfoModel obj = ModelContainer.Current.GetObject(item.Id) as Object.BankCardInfoModel;
                        if (!item.Equals(obj))
                        {
                            BankCardDto newdto = Object.BankCardInfoModel.MapToDto(obj);
                            var command = new UndoableDelegateCommand(UpdateItem,
                                (redo) =>
                                {
                                    ModelContainer.Current.UpdateObject(item);
                                },
                                (undo) =>
                                {
                                    Object.BankCardInfoModel model = new Object.BankCardInfoModel();
                                    model.ToModel(newdto);
                                    ModelContainer.Current.UpdateObject(model);
                                });
                            ExcuteCommand(command);
                        }
                    }
                }
                #endregion
                // Relayout runs last, so positions account for every node added or re-shown above;
                // the argument is passed to Layout as is.
                if (isAutoLayout)
                {
                    //分析完成后修正布局
                    Layout(6);
                }
            }
            // Returned after the transaction block has closed.
            return relationshipNodes;
        }
    }
}
