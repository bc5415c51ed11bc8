/*
 * Hosts the "通话对象分析" window, which shows one tab per phone number and loads a
 * PhoneportaitRivalViewModel for the selected tab into the ClientContent frame. InitParm reads the
 * task id and the incoming data and fills PhoneTabItemList. Initialized then opens the first tab,
 * and each tab's command opens its own number the same way. The navigation callback keeps the
 * loaded rival view model in a field. ConfirmExecute reads that model's checked rows, loads each
 * phone through RelationshipServiceProxy, hands the results to ExtendToDiagrimComplated and closes
 * the window.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using RelationshipDepict.Diagram;
namespace RelationshipDepict.Analysis.View
{
    [RegisterViewModelUrl(typeof(PhoneAnalysisManagerView), "PhoneAnalysisManagerViewModel",false)]
    public class PhoneAnalysisManagerViewModel : RsWindowBase
    {
        /// <summary>
        /// Names that PatchBankCardDetailsList compares against the own-side and counterpart
        /// account names of each bank card detail.
        /// </summary>
        List<PersonDto> _personList = new List<PersonDto>();

        string _currentTabName = "话单";

        ViewModelBase _clientContent;

        PhoneDto _PhoneModel;

        /// <summary>
        /// Filled from the "taskid" parameter and sent as the taskid query value in every
        /// navigation URI; when the parameter is absent it stays null, and the interpolated URI
        /// then carries an empty value.
        /// </summary>
        public string TaskId { get; set; }


        public string CurrentTabName
        {
            get { return _currentTabName; }
            set
            {
                _currentTabName = value;
                OnPropertyChanged("CurrentTabName");
            }
        }

        /// <summary>
        /// Backing field of PhoneTabItemList; tabs are added to this collection in place, so a
        /// bound view is told of each addition through ObservableCollection change notifications.
        /// </summary>
        public ObservableCollection<PhoneTabItem> _phoneTabItemList = new ObservableCollection<PhoneTabItem>();

        /// <summary>
        /// Receives the view model navigated into the "ClientContent" frame, as routed by Navigate.
        /// </summary>
        public ViewModelBase ClientContent
        {
            get { return _clientContent; }
            set
            {
                _clientContent = value;
                OnPropertyChanged("ClientContent");
            }
        }

        public PhoneDto PhoneModel
        {
            get { return _PhoneModel; }
            set
            {
                _PhoneModel = value;
                OnPropertyChanged("PhoneModel");
            }
        }

        public ObservableCollection<PhoneTabItem> PhoneTabItemList
        {
            get { return _phoneTabItemList; }
            set
            {
                _phoneTabItemList = value;
                OnPropertyChanged("PhoneTabItemList");
            }
        }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand NaviAccountportaitRivalCommand { get; set; }

        public DelegateCommand OkCommand { get; set; }

        public DelegateCommand ConfirmCommand { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PhoneAnalysisManagerViewModel()
        {
            this.CanMaxBox = true;
            base.Width = 1040;
            base.Height = 600;
            this.CanMaxBox = true;

            CancelCommand = new DelegateCommand(CancelExecute);
            NaviAccountportaitRivalCommand = new DelegateCommand(NaviAccountportaitRivalCommandExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }

        /// <summary>
        /// Diagram model taken from the "data" parameter; it is passed as the extra argument of
        /// every tab navigation, and stays null when the data was a bare PhoneDto.
        /// </summary>
        CurrentRelationDiagramModel curCurrent;

        /// <summary>
        /// The PhoneDto as received; its Id becomes the tab's EId, while PhoneModel holds a
        /// separate copy of it.
        /// </summary>
        PhoneDto Source_phoneModel;
        /// <summary>
        /// Builds one tab per phone number. A PhoneDto, directly or inside
        /// CurrentRelationDiagramModel.Data, gives a single selected tab. A PersonDto gives one tab
        /// per "PHONE" element, with the first tab selected. A bare PhoneDto also sets PhoneModel
        /// and adds its tab.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.Initialized();
            base.Name = "通话对象分析";
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }
                // The type of "data" decides where tabs come from; a null or any other type leaves
                // the tab list empty, and so does a diagram model whose Data is neither a PhoneDto
                // nor a PersonDto.
                if (param.ContainsKey("data") && (param["data"] != null))
                {
                    if (param["data"] is CurrentRelationDiagramModel)
                    {
                        curCurrent = (CurrentRelationDiagramModel)param["data"];
                        if (curCurrent != null)
                        {
                            if (curCurrent.Data is PhoneDto)
                            {
                                Source_phoneModel = (PhoneDto)curCurrent.Data;
                                if (Source_phoneModel != null)
                                {
                                    // The JSON round trip gives PhoneModel its own object, so
                                    // changes made through PhoneModel do not reach
                                    // Source_phoneModel.
                                    var strPhone = JsonConvert.SerializeObject(Source_phoneModel);
                                    PhoneModel = JsonConvert.DeserializeObject<PhoneDto>(strPhone);

                                    PhoneTabItemList.Add(new PhoneTabItem() { EId = Source_phoneModel.Id, CurrentTabName = PhoneModel.PhoneNo, IsSelected = true, NaviAccountportaitRivalCommand = new DelegateCommand(NaviAccountportaitRivalCommandExecute) });

                                }

                            }
                            else  //人员详细模型 非 图表模型
                            {
                                var person = curCurrent.Data as PersonDto;
                                if (person != null)
                                {
                                    // Each "PHONE" element becomes one tab, named by its EValue
                                    // and keyed by its EId. A person with no such elements gives
                                    // no tabs, and no tab is selected.
                                    foreach (var element in person.ElementList.Where(t => t.EType == "PHONE"))
                                    {
                                        PhoneTabItemList.Add(new PhoneTabItem() { EId = element.EId, CurrentTabName = element.EValue, NaviAccountportaitRivalCommand = new DelegateCommand(NaviAccountportaitRivalCommandExecute) });
                                    }
                                    var firstTaskModel = PhoneTabItemList.FirstOrDefault();
                                    if (firstTaskModel != null)
                                    {
                                        firstTaskModel.IsSelected = true;
                                    }

                                }
                            }
                        }
                    }
                    else if (param["data"] is PhoneDto)
                    {
                        Source_phoneModel = (PhoneDto)param["data"];
                        if (Source_phoneModel != null)
                        {
                            var strPhone = JsonConvert.SerializeObject(Source_phoneModel);
                            PhoneModel = JsonConvert.DeserializeObject<PhoneDto>(strPhone);
                            PhoneTabItemList.Add(new PhoneTabItem() { EId = Source_phoneModel.Id, CurrentTabName = PhoneModel.PhoneNo, IsSelected = true, NaviAccountportaitRivalCommand = new DelegateCommand(NaviAccountportaitRivalCommandExecute) });
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sets IsSourceInPerson when AccountName equals the Name of a person in _personList, and
        /// IsOtherInPerson when OtherAccountName does. Flags are only ever set to true here; rows
        /// with no match keep their current values.
        /// </summary>
        private void PatchBankCardDetailsList(List<Dto.BankCardDetailsDto> result)
        {
            foreach (var item in result)
            {
                //如果本方
                var personModel = _personList.Find(t => t.Name == item.AccountName);
                if (personModel != null)
                {
                    item.IsSourceInPerson = true;
                }

                //如果对方
                var otherPersonModel = _personList.Find(t => t.Name == item.OtherAccountName);
                if (otherPersonModel != null)
                {
                    item.IsOtherInPerson = true;
                }
            }
        }

        /// <summary>
        /// Opens the first tab's view. With no tabs, FirstOrDefault gives null and the navigate
        /// method does nothing.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            NaviAccountportaitRivalCommandExecute(PhoneTabItemList.FirstOrDefault());
        }


        void CancelExecute(object obj)
        {
            Windowbase.Close();
        }

        /// <summary>
        /// Navigations aimed at the "ClientContent" frame are shown through the bound ClientContent
        /// property; content for every other frame goes to the base window.
        /// </summary>
        public override void Navigate(HViewModelBase content, string frame_name)
        {
            if (frame_name == "ClientContent")
            {
                ClientContent = content;
                return;
            }
            base.Navigate(content, frame_name);
        }


        void NaviAccountportaitRivalCommandExecute(object obj)
        {

            PhoneTabItem targetViewModel = obj as PhoneTabItem;
            if (targetViewModel != null)
            {
                // Tabs are deselected by comparing phone numbers, not references, so another tab
                // with the same number stays selected. The target's own IsSelected is not set
                // here.
                foreach (var item in PhoneTabItemList)
                {
                    if (item.CurrentTabName != targetViewModel.CurrentTabName)
                    {
                        item.IsSelected = false;
                    }
                }

                // The URI carries the task id and the tab's phone number. The callback keeps the
                // created PhoneportaitRivalViewModel for ConfirmExecute; content of any other type
                // leaves the earlier one in place.
                this.NavigationService.Navigate(new Uri($"tortavio://PhoneportaitRivalViewModel?taskid={TaskId}&phoneno={targetViewModel.CurrentTabName}", UriKind.RelativeOrAbsolute), "ClientContent",
                    (obj2) =>
                    {
                        var rivalViewModel = obj2 as PhoneportaitRivalViewModel;
                        if (rivalViewModel != null)
                        {
                            currentPhoneportaitRivalViewModel = rivalViewModel;
                        }
                    }, curCurrent);
            }
        }

        PhoneportaitRivalViewModel currentPhoneportaitRivalViewModel;

        /// <summary>
        /// Set by whoever opens the window; it receives the phones chosen in ConfirmExecute.
        /// </summary>
        public Action<List<PhonePortraitInfoModel>> ExtendToDiagrimComplated;

        private void ConfirmExecute(object obj)
        {
            //扩展图表
            List<PhonePortraitInfoModel> extendPhones = new List<PhonePortraitInfoModel>();

            if (currentPhoneportaitRivalViewModel != null)
            {
                // Only rows that are both checked and enabled are extended, and each is looked up
                // by its TaskId and Id. For example, three checked rows where one is disabled and
                // one lookup returns null give a list of one phone.
                currentPhoneportaitRivalViewModel.PhoneInfoModelList.Where(p => p.IsChecked && p.IsEnabled).ToList()
                .ForEach(p =>
                {
                    var model = RelationshipServiceProxy.Instance.GetPhone(p.TaskId, p.Id);
                    if (model != null)
                    {
                        var phoneInfo = PhonePortraitInfoModel.BindToModel(model);
                        extendPhones.Add(phoneInfo);
                    }
                });
            }
              // The callback runs only when at least one phone was found. The window closes either
              // way, including when no rival view was ever loaded.
              if (extendPhones.Count !=0 && ExtendToDiagrimComplated !=null)
                  ExtendToDiagrimComplated(extendPhones);
            Windowbase.Close();
        }
    }
}
