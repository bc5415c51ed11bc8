/*
 * Loads payment bill records between accounts or persons and lets the user tag selected rows.
 * InitParm copies the navigation parameters into properties, and Initialized reads them, so
 * InitParm has to run first. Initialized uses Type to choose the account and counterparty lists
 * for one service query. It then filters the result by Direction, sorts it by trade date and
 * publishes it as WXBillList. AddTagsCommand turns the selected rows into tag-apply models and
 * opens AddTagBox; when that box confirms, the chosen titles are saved through CustomTagClient.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(WeChatPortaitDetailView))]
    public class WeChatPortaitDetailViewModel : TViewModelBase
    {
        /// <summary>
        /// Starts as an empty collection, so bindings have a non-null list until Initialized
        /// replaces it.
        /// </summary>
        private ObservableCollection<WXBillModel> _WXBillList = new ObservableCollection<WXBillModel>();

        public WeChatPortaitDetailViewModel()
        {
            AddTagsCommand = new DelegateCommand(AddTagsCommandExecute);
        }
        
        /// <summary>
        /// Takes the command parameter as a sequence of selected items. Each bill, account-tag or
        /// bank-card item with a non-empty Id becomes one model, with an empty title list and a
        /// fixed ObjectType (1, 4 or 6). Other items, and items without an Id, are skipped. A
        /// non-sequence or null parameter does nothing.
        /// </summary>
        private void AddTagsCommandExecute(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var datas = obj as IEnumerable<object>;
            if (datas == null) return;
            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();
            // Holds each item's current tag titles, keyed by TagValue; when TagValue repeats, the
            // first item's titles are kept.
            Dictionary<string, List<string>> returnTags = new Dictionary<string, List<string>>();
            foreach (var compare in datas)
            {
                var wxData = compare as WXBillModel;
                if (wxData != null && !string.IsNullOrEmpty(wxData.Id))
                {
                    ModifyApplyCustomTagModel Id = new ModifyApplyCustomTagModel();
                    Id.TagValue = wxData.Id;
                    Id.TitleNames = new List<string>();
                    // Stores the enum member's numeric value as text, not its name.
                    Id.TitleType = ((int)TagTypeEnum.Detail).ToString();
                    Id.ObjectType = 1;
                    TagApplyModels.Add(Id);
                    // This is null when TagObject or Tags is null, and then nothing goes into
                    // returnTags for this item.
                    var withoutSamTags = wxData.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (!string.IsNullOrEmpty(wxData.TagValue) && withoutSamTags != null && !returnTags.ContainsKey(wxData.TagValue))
                    {
                        returnTags.Add(wxData.TagValue, withoutSamTags);
                    }
                }
                var wXAccountTagModel = compare as WXAccountTagModel;
                if (wXAccountTagModel != null && !string.IsNullOrEmpty(wXAccountTagModel.Id))
                {
                    ModifyApplyCustomTagModel Id = new ModifyApplyCustomTagModel();
                    Id.TagValue = wXAccountTagModel.Id;
                    Id.TitleNames = new List<string>();
                    Id.TitleType = ((int)TagTypeEnum.WeChatAccount).ToString();
                    Id.ObjectType = 4;
                    TagApplyModels.Add(Id);
                    var withoutSamTags = wXAccountTagModel.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (!string.IsNullOrEmpty(wXAccountTagModel.TagValue) && withoutSamTags != null && !returnTags.ContainsKey(wXAccountTagModel.TagValue))
                    {
                        returnTags.Add(wXAccountTagModel.TagValue, withoutSamTags);
                    }
                }
                var bankCardPersonform = compare as BankCardFormPersonTagModel;
                if (bankCardPersonform != null && !string.IsNullOrEmpty(bankCardPersonform.Id))
                {
                    ModifyApplyCustomTagModel Id = new ModifyApplyCustomTagModel();
                    Id.TagValue = bankCardPersonform.Id;
                    Id.TitleNames = new List<string>();
                    Id.TitleType = ((int)TagTypeEnum.IdCard).ToString();
                    Id.ObjectType = 6;
                    TagApplyModels.Add(Id);
                    var withoutSamTags = bankCardPersonform.TagObject?.Tags?.Select(t => t.Title).ToList();
                    if (!string.IsNullOrEmpty(bankCardPersonform.TagValue) && withoutSamTags != null && !returnTags.ContainsKey(bankCardPersonform.TagValue))
                    {
                        returnTags.Add(bankCardPersonform.TagValue, withoutSamTags);
                    }
                }
                
            }
            // With no taggable item selected, no window opens.
            if (TagApplyModels.Count > 0)
            {
                // The query passes type=2 and the task id to the tag box. The callback wires
                // ConfirmComplated on the box's view model, and the models are passed along as the
                // last argument.
                this.NavigationService.OpenWindow<AddTagBox>(
            new Uri($"tortavio://AddTagBoxModel?type=2&taskId={this.TaskId}"),
                viewModel =>
                {
                    var param = viewModel as AddTagBoxModel;
                    if (param != null)
                    {
                        param.ConfirmComplated = data =>
                        {
                            // Every model gets the same confirmed list instance. All of them are
                            // then sent in one call, and a failure is logged, not shown to the
                            // user.
                            TagApplyModels.ForEach(c => c.TitleNames = data);
                            try
                            {
                                CustomTagClient.Instance.CreateOrUpdateTags(TagApplyModels, TaskId);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.CatchAndLog(ex);
                            }
                        };
                    }
                }, TagApplyModels);
            }
        }

        public DelegateCommand AddTagsCommand { get; set; }

        /// <summary>
        /// Selects which query Initialized builds. Only 0 to 3 are handled; any other value loads
        /// an empty list.
        /// </summary>
        public int Type { get; set; }
        public string TaskId { get; set; }

        public string PersonID_0 { get; set; }
        public string PersonID_1 { get; set; }

        public string BankCardNO_0 { get; set; }
        public string BankCardNO_1 { get; set; }

        public ObservableCollection<WXBillModel> WXBillList
        {
            get { return _WXBillList; }
            set { _WXBillList = value; this.OnPropertyChanged("WXBillList"); }
        }
        /// <summary>
        /// These filters are set only by InitParm; null means no bound on that side.
        /// </summary>
        DateTime? BeginDate { get; set; }
        DateTime? EndDate { get; set; }
        decimal? StartMoney { get; set; }
        decimal? EndMoney { get; set; }
        int? Direction { get; set; }

        /// <summary>
        /// Every key is optional, and a missing key leaves its property unchanged. int.Parse throws
        /// when "type" is not an integer.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.Name = "财付通交易明细";

            if (param != null)
            {
                if (param.ContainsKey("type"))
                {
                    Type = int.Parse(param["type"].ToString());
                }
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }
                if (param.ContainsKey("personid0"))
                {
                    PersonID_0 = param["personid0"].ToString();
                }
                if (param.ContainsKey("personid1"))
                {
                    PersonID_1 = param["personid1"].ToString();
                }
                if (param.ContainsKey("bankcard0"))
                {
                    BankCardNO_0 = param["bankcard0"].ToString();
                }
                if (param.ContainsKey("bankcard1"))
                {
                    BankCardNO_1 = param["bankcard1"].ToString();
                }
                if (param.ContainsKey("begindate"))
                {
                    BeginDate = Convert.ToDateTime(param["begindate"]);
                    // Convert.ToDateTime turns a null value into DateTime.MinValue, which is
                    // mapped back to null here so the search gets no date bound.
                    if (BeginDate == DateTime.MinValue)
                    {
                        BeginDate = null;
                    }
                }
                if (param.ContainsKey("enddate"))
                {
                    EndDate = Convert.ToDateTime(param["enddate"]);
                    if (EndDate == DateTime.MinValue)
                    {
                        EndDate = null;
                    }
                }
                if (param.ContainsKey("startmoney"))
                {
                    StartMoney = Convert.ToDecimal(param["startmoney"]);
                }
                if (param.ContainsKey("endmoney"))
                {
                    EndMoney = Convert.ToDecimal(param["endmoney"]);
                }
                if (param.ContainsKey("direction"))
                {
                    Direction = Convert.ToInt32(param["direction"]);
                }
            }
        }
        /// <summary>
        /// Any exception, whether from the service or from a null person, is caught, shown to the
        /// user, and leaves WXBillList unchanged.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            try
            {
                // IsBusy is cleared on success and also after an exception.
                IsBusy = true;
                List<WXBillDto> WXBText = new List<WXBillDto>();

                {
                    if (Type == 0)
                    {
                        // Type 0 searches only BankCardNO_0 as the account, with no counterparty,
                        // date, amount or direction filter.
                        WXBillSearchDto searchDto = new WXBillSearchDto
                        {
                            TaskId = TaskId,
                            AccountList = new List<string>() { BankCardNO_0 },
                            ShowPersonSource = true
                        };

                        List<WXBillDto> result0 = RelationshipServiceProxy.Instance.GetWXBillListByFilter(searchDto);
                        WXBText.AddRange(result0);
                    }

                    if (Type == 1)
                    {
                        var p0elements = RelationshipServiceProxy.Instance.GetPerson(PersonID_0);
                        var p1elements = RelationshipServiceProxy.Instance.GetPerson(PersonID_1);
                        // Only elements whose EType equals the PHONE member's name are used;
                        // person 0's phones are the account side and person 1's are the
                        // counterparty side.
                        List<string> p0 = p0elements.ElementList.Where(p => p.EType == ElementTypeEnum.PHONE.ToString()).Select(p => p.EValue).ToList();
                        List<string> p1 = p1elements.ElementList.Where(p => p.EType == ElementTypeEnum.PHONE.ToString()).Select(p => p.EValue).ToList();
                        WXBillSearchDto searchDto = new WXBillSearchDto
                        {
                            TaskId = TaskId,
                            AccountList = p0,
                            OtherNumberList = p1,
                            BeginDate = this.BeginDate,
                            EndDate = this.EndDate,
                            StartMoney = this.StartMoney,
                            EndMoney = this.EndMoney
                        };

                        List<WXBillDto> result1 = RelationshipServiceProxy.Instance.GetWXBillListByFilter(searchDto);
                        // Direction is judged from person 0's side, the accounts in p0.
                        WXBText.AddRange(FilterByDirection(result1, p0));
                    }

                    if (Type == 2)
                    {
                        var p0elements = RelationshipServiceProxy.Instance.GetPerson(PersonID_0);
                        // Person 0's ACCOUNT elements are matched against the single card
                        // BankCardNO_1.
                        List<string> p0 = p0elements.ElementList.Where(p => p.EType == ElementTypeEnum.ACCOUNT.ToString()).Select(p => p.EValue).ToList();
                        List<string> p1 = new List<string> { BankCardNO_1 };
                        WXBillSearchDto searchDto = new WXBillSearchDto
                        {
                            TaskId = TaskId,
                            AccountList = p0,
                            OtherNumberList = p1,
                            BeginDate = this.BeginDate,
                            EndDate = this.EndDate,
                            StartMoney = this.StartMoney,
                            EndMoney = this.EndMoney
                        };

                        List<WXBillDto> result2 = RelationshipServiceProxy.Instance.GetWXBillListByFilter(searchDto);
                        WXBText.AddRange(FilterByDirection(result2, p0));
                    }

                    if (Type == 3)
                    {
                        // Both sides are single cards: BankCardNO_0 as the account and
                        // BankCardNO_1 as the counterparty.
                        List<string> p0 = new List<string> { BankCardNO_0 };
                        List<string> p1 = new List<string> { BankCardNO_1 };
                        WXBillSearchDto searchDto = new WXBillSearchDto
                        {
                            TaskId = TaskId,
                            AccountList = p0,
                            OtherNumberList = p1,
                            BeginDate = this.BeginDate,
                            EndDate = this.EndDate,
                            StartMoney = this.StartMoney,
                            EndMoney = this.EndMoney
                        };

                        List<WXBillDto> result3 = RelationshipServiceProxy.Instance.GetWXBillListByFilter(searchDto);
                        WXBText.AddRange(FilterByDirection(result3, p0));
                    }
                }

                // OrderBy is stable, so records with the same TradeDate keep the service's order.
                // Each mapped row is then stamped with this view model's TaskId.
                List<WXBillModel> result = AutoMapperHelper.MapToList<WXBillModel>(WXBText.OrderBy(t => t.TradeDate));
                result.ForEach(t => { t.TaskId = this.TaskId; });
                // Going through the setter raises a change notification, so bound views pick up
                // the new collection.
                this.WXBillList = new ObservableCollection<WXBillModel>(result);

                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                this.IsBusy = false;
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// Direction 1 keeps the records in which the accounts of p0 pay, direction 0 those in
        /// which they receive; the service matches either side, so both cases are checked. No
        /// direction, or any other value, keeps every record.
        /// </summary>
        private List<WXBillDto> FilterByDirection(List<WXBillDto> list, List<string> p0)
        {
            // Example with p0 = {A}: a record with AccountNumber A and TradeDirection true passes
            // under 1, and so does one with OtherAccountNumber A and TradeDirection false.
            // Reversing both flags makes those records pass under 0.
            if (Direction == 1)
                return list.Where(t => (t.TradeDirection && p0.Contains(t.AccountNumber)) || (!t.TradeDirection && p0.Contains(t.OtherAccountNumber))).ToList();
            if (Direction == 0)
                return list.Where(t => (!t.TradeDirection && p0.Contains(t.AccountNumber)) || (t.TradeDirection && p0.Contains(t.OtherAccountNumber))).ToList();
            // The input list itself is returned, not a copy.
            return list;
        }
    }
}
