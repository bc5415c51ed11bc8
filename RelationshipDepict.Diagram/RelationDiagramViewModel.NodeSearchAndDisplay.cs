/*
 * Adds node behaviour to the relationship diagram view model in three parts: moving a person node
 * into a company node when it is dropped there, matching search text against the fields of each
 * kind of node content, and building the per-type lists of fields a user can choose to show on
 * nodes. The drop handler does its work later through the dispatcher, inside a scope where the
 * undo/redo service ignores changes. In that work the person is added to the company's member list
 * and the person's own diagram item is removed. Each Search*Execute method takes the search text
 * and a node and returns true at the first field that contains the text; a node of any other
 * content type gives false. Each Build*Display method reads a saved selection from a service
 * setting only while its cache property is null, stores it there, and uses it to tick a fixed,
 * freshly built list of candidate fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Newtonsoft.Json;
using Telerik.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;

using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Data;
using Telerik.Windows.Diagrams.Core;

using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;

using RelationshipDepict.Interface;
using RelationshipDepict.Dto;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Import;
using System.Linq;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 实体图界面的ViewModel
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region 与对象相关
        /// <summary>
        /// Only a drop that arrives as DragEventArgs is handled. The dropped object is read from
        /// the drag data through DropData. Only a person dropped onto a company node changes
        /// anything; every other pairing of dropped object and target leaves the diagram as it was.
        /// </summary>
        void PersonDropExecute(object obj, RelationshipNode target)
        {
            if (obj is DragEventArgs dargEvent)
            {
                var data = DropData.GetValue(dargEvent.Data);

                var source = DiagramSource.InternalItems.FirstOrDefault(T => T.Content == data);

                // The change is queued at Background priority rather than run inside the drop
                // event, so the diagram items are not changed while the drag/drop event is still
                // being handled.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    // Changes made in this block are not recorded as an undoable step. Because the
                    // ignore scope is held by using, it ends even if one of the steps below
                    // throws.
                    using (GetUndoRedoService().Ignore())
                    {
                        if (data is PersonInfoModel person)
                        {
                            // The target is checked by its content type. Dropping a person onto
                            // another person or onto any non-company node does nothing.
                            if (target.Content is CompanyInfoModel company)
                            {
                                //移动人
                                if (company.PersonList == null)
                                {
                                    // The list is created on demand so that the Add below never
                                    // runs against a null collection.
                                    company.PersonList = new ObservableCollection<PersonInfoModel>();
                                }

                                ModelContainer.Current.GetObject(person, true, company.Id);
                                company.PersonList.Add(person);

                                // DutyValues is keyed by person Id. An empty duty is added only
                                // when the person has no entry yet. A duty that is already stored
                                // is kept, and Dictionary.Add is never called with a key that
                                // already exists, which would throw.
                                if (!company.DutyValues.ContainsKey(person.Id))
                                {
                                    company.DutyValues.Add(person.Id, string.Empty);
                                }
                                // A company with no pending operation is marked as updated so its
                                // changed member list is treated as a change. A company that
                                // already carries another operation type keeps it.
                                if(company.OperationType == OperationType.None)
                                {
                                    company.OperationType = OperationType.Update;
                                }
                                // The person's separate node is taken off the diagram once the
                                // person belongs to the company. First throws if no item has the
                                // person's Id.
                                DiagramSource.RemoveItem(DiagramSource.InternalItems.First(T => T.Id == person.Id));
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Matches a person node against the search text. Each test uses string.Contains, which is
        /// an ordinal, case-sensitive substring test, and the method returns at the first hit. For
        /// example, the text "138" matches a person whose phone value contains "138" even when no
        /// other field does. Content that is not a person gives false.
        /// </summary>
        bool SearchPersonExecute(string text, RelationshipNode target)
        {
            var result = false;

            var person = target.Content;
            if (person is PersonInfoModel personInfoModel)
            {
                if (personInfoModel.Name.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.CarNO != null && personInfoModel.CarNO.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Nickname != null && personInfoModel.Nickname.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.IDCard != null && personInfoModel.IDCard.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Passport != null && personInfoModel.Passport.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Position != null && personInfoModel.Position.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Address != null && personInfoModel.Address.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Remark != null && personInfoModel.Remark.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Tag.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.Phone.Contains(text))
                {
                    return true;
                }
                if (personInfoModel.BankAccount.Contains(text))
                {
                    return true;
                }
                // Nationality stores an Id. The display name of the matching NationalityList entry
                // is what gets searched. If no entry matches, or its name is null, the
                // null-conditional chain gives null, which is not equal to true, so the test
                // counts as a miss.
                if (personInfoModel.NationalityList.FirstOrDefault(T => T.Id == personInfoModel.Nationality)?.Name.Contains(text) == true)
                {
                    return true;
                }
                // Gender is used as an index into three labels: 0 unknown, 1 female, 2 male. For
                // example, Gender 2 gives "男", so searching for "男" finds male persons. An index
                // past the end gives an empty string, which only matches empty text.
                if (GetIndexText(personInfoModel.Gender, new string[] { "未知", "女", "男" }).Contains(text))
                {
                    return true;
                }
                // State is turned into a label in the same way: 0 unknown, 1 in custody, 2 at
                // large.
                if (GetIndexText(personInfoModel.State, new string[] { "未知", "归案", "在逃" }).Contains(text))
                {
                    return true;
                }
                // Only the person types whose IsChecked is set are searched. A type whose name
                // matches but is not checked does not count, and a null type list counts as no
                // match.
                if (personInfoModel.PersonTypeList?.FirstOrDefault(T => T.IsChecked && T.TypeName.Contains(text)) is PersonTypeModel)
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches a company node against the search text. The company's own text fields are
        /// checked first, then its members. Content that is not a company gives false.
        /// </summary>
        bool SearchCompanyExecute(string text, RelationshipNode target)
        {
            var result = false;

            var company = target.Content as CompanyInfoModel;
            if (company != null)
            {
                if (company.Name.Contains(text))
                {
                    return true;
                }
                if (company.EnglishName != null && company.EnglishName.Contains(text))
                {
                    return true;
                }
                if (company.Contact != null && company.Contact.Contains(text))
                {
                    return true;
                }
                if (company.Address != null && company.Address.Contains(text))
                {
                    return true;
                }
                if (company.Position != null && company.Position.Contains(text))
                {
                    return true;
                }
                if (company.Remark != null && company.Remark.Contains(text))
                {
                    return true;
                }
                if (company.Tag.Contains(text))
                {
                    return true;
                }
                if (company.State != null && company.State.Contains(text))
                {
                    return true;
                }
                // A company also matches when any member's Name or Duty contains the text. A
                // search for a person's name therefore hits the company that holds that person as
                // well as the person's own node. Members with null fields are skipped through the
                // null-conditional tests.
                if (company.PersonList?.FirstOrDefault(T => (T.Name?.Contains(text) == true) ||
                                                            (T.Duty?.Contains(text) == true)) is PersonInfoModel)
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches a phone node on its number, ownership place, possible owner, remark, tag and the
        /// names in its owner list. Content that is not a phone gives false.
        /// </summary>
        bool SearchPhoneExecute(string text, RelationshipNode target)
        {
            var result = false;

            var phone = target.Content as PhoneInfoModel;
            if (phone != null)
            {
                if (phone.PhoneNO != null && phone.PhoneNO.Contains(text))
                {
                    return true;
                }
                if (phone.OwnerShipPlace != null && phone.OwnerShipPlace.Contains(text))
                {
                    return true;
                }
                if (phone.MaybeOwner != null && phone.MaybeOwner.Contains(text))
                {
                    return true;
                }
                if (phone.Remark != null && phone.Remark.Contains(text))
                {
                    return true;
                }
                if (phone.Tag.Contains(text))
                {
                    return true;
                }
                // The search hits when any owner in the list has a name containing the text. A
                // null owner list or null names count as no match.
                if (phone.PhoneOwnerList?.FirstOrDefault(T => T.Name?.Contains(text) == true) is PhoneOwnerDto)
                {
                    return true;
                }

            }

            return result;
        }

        /// <summary>
        /// Matches a bank card node on its account name, account number, card user, remark and tag.
        /// Content that is not a bank card gives false.
        /// </summary>
        bool SearchBankCardExecute(string text, RelationshipNode target)
        {
            var result = false;

            var bankcard = target.Content as BankCardInfoModel;
            if (bankcard != null)
            {
                if (bankcard.AccountName != null && bankcard.AccountName.Contains(text))
                {
                    return true;
                }
                if (bankcard.AccountNumber != null && bankcard.AccountNumber.Contains(text))
                {
                    return true;
                }
                if (bankcard.BankCardUser != null && bankcard.BankCardUser.Contains(text))
                {
                    return true;
                }
                if (bankcard.Remark != null && bankcard.Remark.Contains(text))
                {
                    return true;
                }
                if (bankcard.Tag.Contains(text))
                {
                    return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Covers place nodes and several other simple node kinds through a chain of casts. The
        /// first type the content casts to decides which fields are searched. A place is searched
        /// on name, address and remark. Virtual account, custom, describe, goods, event, network,
        /// transport and national flag nodes are searched on Name only. Any other content gives
        /// false.
        /// </summary>
        bool SearchPlaceExecute(string text, RelationshipNode target)
        {
            var result = false;

            var place = target.Content as PlaceInfoModel;
            if (place != null)
            {
                if (place.Name != null && place.Name.Contains(text))
                {
                    return true;
                }
                if (place.Address != null && place.Address.Contains(text))
                {
                    return true;
                }
                if (place.Remark != null && place.Remark.Contains(text))
                {
                    return true;
                }
            }
            else
            {
                // Each else branch is tried only after every type above it has failed to match, so
                // at most one branch's fields are ever searched.
                var vaacount = target.Content as VirtualAccountInfoModel;
                if (vaacount != null)
                {
                    if (vaacount.Name != null && vaacount.Name.Contains(text))
                    {
                        return true;
                    }
                }
                else
                {
                    var custom = target.Content as CustomInfoModel;
                    if (custom != null)
                    {
                        if (custom.Name != null && custom.Name.Contains(text))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var describe = target.Content as DescribeInfoModel;
                        if (describe != null)
                        {
                            if (describe.Name != null && describe.Name.Contains(text))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            var goods = target.Content as GoodsInfoModel;
                            if (goods != null)
                            {
                                if (goods.Name != null && goods.Name.Contains(text))
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                var eventInfo = target.Content as EventInfoModel;
                                if (eventInfo != null)
                                {
                                    if (eventInfo.Name != null && eventInfo.Name.Contains(text))
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    var networkInfo = target.Content as NetworkInfoModel;
                                    if (networkInfo != null)
                                    {
                                        if (networkInfo.Name != null && networkInfo.Name.Contains(text))
                                        {
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        var transport = target.Content as TransportInfoModel;
                                        if (transport != null)
                                        {
                                            if (transport.Name != null && transport.Name.Contains(text))
                                            {
                                                return true;
                                            }
                                        }
                                        else
                                        {
                                            var nationalFlag = target.Content as NationalFlagInfoModel;
                                            if (nationalFlag != null)
                                            {
                                                if (nationalFlag.Name != null && nationalFlag.Name.Contains(text))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the label at the given index, or an empty string when the array has too few
        /// entries. For example, index 3 with three labels gives Count 3 &lt; 4, so the result is
        /// empty. Index 2 gives the last label.
        /// </summary>
        string GetIndexText(int index, params string[] values)
        {
            if (values.Count() < index + 1)
            {
                return string.Empty;
            }
            else
            {
                return values[index];
            }
        }
        #endregion
        #region 默认配置
        /// <summary>
        /// Cache of the saved person field selection. It is null until the first build. While it is
        /// non-null, the setting is not read again.
        /// </summary>
        List<DisplayItem> defaultPersonDisplayItem { get; set; }
        /// <summary>
        /// Builds the person fields that can be shown on nodes, each one ticked according to the
        /// saved selection.
        /// </summary>
        List<DisplayItem> BuildDefaultPersonDisplay()
        {
            if (defaultPersonDisplayItem == null)
            {
                // Reads the stored selection under the person key. A missing setting, or one with
                // an empty value, leaves an empty cache, so every option comes out unticked.
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(PersonDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultPersonDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    // The setting value is a JSON array of DisplayItem. Invalid JSON makes
                    // JsonConvert throw, and the cache then stays null.
                    defaultPersonDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            // A new options list is built on each call, so a caller that changes IsChecked on the
            // result does not change the cached saved selection.
            var options = new List<DisplayItem>();
            options.Add(new DisplayItem() { Key = nameof(PersonInfoModel.IDCard), Name = "身份证" });
            options.Add(new DisplayItem() { Key = nameof(PersonInfoModel.Passport), Name = "护照号" });
            options.Add(new DisplayItem() { Key = nameof(PersonInfoModel.Phone), Name = "手机号" });
            options.Add(new DisplayItem() { Key = nameof(PersonInfoModel.BankAccount), Name = "银行账户" });
            options.Add(new DisplayItem() { Key = nameof(PersonInfoModel.PositionRole), Name = "地位作用" });
            options.Add(new DisplayItem() { Key = nameof(PersonInfoModel.Remark), Name = "描述" });

            foreach (var item in options)
            {
                // An option is ticked only when the saved list has an entry with the same Key
                // whose IsChecked is true. For example, a saved selection of
                // [{Key:"Phone",IsChecked:true},{Key:"Remark",IsChecked:false}] ticks only the
                // phone option. Keys that do not appear in the saved list stay unticked.
                item.IsChecked = defaultPersonDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved place field selection. It is loaded once, the same way as the person
        /// cache.
        /// </summary>
        List<DisplayItem> defaultPlaceDisplayItem { get; set; }
        /// <summary>
        /// Builds the place options, address and remark, ticked from the saved selection read under
        /// the place key.
        /// </summary>
        List<DisplayItem> BuildDefaultPlaceDisplay()
        {
            if (defaultPlaceDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(PlaceDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultPlaceDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultPlaceDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            var options = new List<DisplayItem>();
            options.Add(new DisplayItem() { Key = nameof(PlaceInfoModel.Address), Name = "地址" });
            options.Add(new DisplayItem() { Key = nameof(PlaceInfoModel.Remark), Name = "描述" });

            foreach (var item in options)
            {
                item.IsChecked = defaultPlaceDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }

        /// <summary>
        /// Cache of the saved company field selection. The setting is read only while it is null.
        /// </summary>
        List<DisplayItem> defaultCompanyDisplayItem { get; set; }
        /// <summary>
        /// Builds the company options, organisation type and remark, ticked when the saved company
        /// selection has a checked entry with the same key.
        /// </summary>
        List<DisplayItem> BuildDefaultCompanyDisplay()
        {
            if(defaultCompanyDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(CompanyDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultCompanyDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultCompanyDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }
            
            var options = new List<DisplayItem>();
            options.Add(new DisplayItem() { Key = nameof(CompanyInfoModel.Type), Name = "机构类型" });
            options.Add(new DisplayItem() { Key = nameof(CompanyInfoModel.Remark), Name = "描述" });

            foreach(var item in options)
            {
                item.IsChecked = defaultCompanyDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved phone field selection. It is loaded on the first build of the phone
        /// options.
        /// </summary>
        List<DisplayItem> defaultPhoneDisplayItem { get; set; }
        /// <summary>
        /// Builds the single phone option, the possible owner, ticked from the saved phone
        /// selection.
        /// </summary>
        List<DisplayItem> BuildDefaultPhoneDisplay()
        {
            if (defaultPhoneDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(PhoneDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultPhoneDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultPhoneDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            var options = new List<DisplayItem>();
            options.Add(new DisplayItem() { Key = nameof(PhoneInfoModel.MaybeOwner), Name = "可能使用人" });

            foreach (var item in options)
            {
                item.IsChecked = defaultPhoneDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved bank card field selection. It is filled from the bank card setting
        /// key on first use.
        /// </summary>
        List<DisplayItem> defaultBankCardnDisplayItem { get; set; }
        /// <summary>
        /// Builds the single bank card option, the account name, ticked from the saved bank card
        /// selection.
        /// </summary>
        List<DisplayItem> BuildDefaultBankCardDisplay()
        {
            if (defaultBankCardnDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(BankCardDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultBankCardnDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultBankCardnDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            var options = new List<DisplayItem>();
            options.Add(new DisplayItem() { Key = nameof(BankCardInfoModel.AccountName), Name = "账户名称" });

            foreach (var item in options)
            {
                item.IsChecked = defaultBankCardnDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved goods field selection. It is read once and then reused.
        /// </summary>
        List<DisplayItem> defaultGoodsDisplayItem { get; set; }
        List<DisplayItem> BuildDefaultGoodsDisplay()
        {
            if (defaultGoodsDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(GoodsDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultGoodsDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultGoodsDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            var options = new List<DisplayItem>();
            // The loop below sets IsChecked from the saved selection alone. With no saved entry
            // for this key, the option comes back unticked.
            options.Add(new DisplayItem() { Key = nameof(GoodsInfoModel.Remark), Name = "描述" ,IsChecked = true});

            foreach (var item in options)
            {
                item.IsChecked = defaultGoodsDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved event field selection. It is loaded on the first build of the event
        /// options.
        /// </summary>
        List<DisplayItem> defaultEventInfoDisplayItem { get; set; }
        List<DisplayItem> BuildDefaultEventInfoDisplay()
        {
            if (defaultEventInfoDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(EventInfoDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultEventInfoDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultEventInfoDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            var options = new List<DisplayItem>();
            // As with goods, the ticks on these two options come only from the loop below. A
            // missing or empty setting returns both of them unticked.
            options.Add(new DisplayItem() { Key = nameof(EventInfoModel.EventTime), Name = "发生时间", IsChecked = true });
            options.Add(new DisplayItem() { Key = nameof(EventInfoModel.Remark), Name = "描述", IsChecked = true });

            foreach (var item in options)
            {
                item.IsChecked = defaultEventInfoDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved network field selection. It is read from the network setting key
        /// while it is null.
        /// </summary>
        List<DisplayItem> defaultNetworkInfoDisplayItem { get; set; }
        List<DisplayItem> BuildDefaultNetworkInfoDisplay()
        {
            if (defaultNetworkInfoDisplayItem == null)
            {
                var systemSetting = RelationshipServiceProxy.Instance.GetSetting(NetworkInfoDisplayItemKey);
                if (systemSetting == null || string.IsNullOrEmpty(systemSetting.Value))
                {
                    defaultNetworkInfoDisplayItem = new List<DisplayItem>();
                }
                else
                {
                    defaultNetworkInfoDisplayItem = JsonConvert.DeserializeObject<List<DisplayItem>>(systemSetting.Value);
                }
            }

            var options = new List<DisplayItem>();
            // The remark option's final tick comes from the saved network selection, which the
            // loop below applies.
            options.Add(new DisplayItem() { Key = nameof(NetworkInfoModel.Remark), Name = "描述", IsChecked = true });

            foreach (var item in options)
            {
                item.IsChecked = defaultNetworkInfoDisplayItem.FirstOrDefault(T => T.Key == item.Key)?.IsChecked == true;
            }

            return options;
        }


        /// <summary>
        /// Cache of the saved transport field selection. It plays the same role as the other
        /// display caches.
        /// </summary>
        List<DisplayItem> defaultTransportInfoDisplayItem { get; set; }
        #endregion
    }
}
