/*
 * Drives a phone portrait window that shows an info, a detail or a rival sub-view inside one
 * ClientContent frame and passes edits back to its caller through callback delegates. InitParm
 * reads taskid, canedit, type, phoneno and an optional diagram model from the parameter
 * dictionary. It keeps a JSON copy of the diagram's phone data as the editable PhoneModel and asks
 * the relationship service for detail and rival counts. Initialized then opens the rival or info
 * sub-view depending on SelectedIndex. The info sub-view reports person changes into PhoneModel,
 * and OK copies them to the source model and raises ConfirmComplated. The extend command collects
 * checked rival phones and raises ExtendToDiagrimComplated.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram;


namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// Registers this view model with PhonePortraitView as its view.
    /// </summary>
    [RegisterViewModelUrl(typeof(PhonePortraitView))]
    public class PhonePortraitViewModel : RsWindowBase
    {
      

        #region fild
        /// <summary>
        /// Backing field for ClientContent, which holds whichever sub-view model was opened last
        /// through the Navigate override.
        /// </summary>
        ViewModelBase _clientContent;
        /// <summary>
        /// Defaults to true. When InitParm sets it false, the OK button is hidden, the info tab no
        /// longer shows it again, and the rival tab no longer turns on the extend-to-diagram
        /// button.
        /// </summary>
        public bool CanEdit { get; set; } = true;
        public Action<int> CancleComplated;
        /// <summary>
        /// Raised by OK with the edited PhoneModel, but only after the info sub-view has reported a
        /// person change.
        /// </summary>
        public Action<PhonePortraitInfoModel> ConfirmComplated;
        /// <summary>
        /// Raised by the extend command with the phone models built from the checked rival rows; it
        /// is not raised when that list is empty.
        /// </summary>
        public Action<List<PhonePortraitInfoModel>> ExtendToDiagrimComplated;
        int _selectedIndex;
        /// <summary>
        /// Working copy that the sub-views edit. When it comes from diagram data it is a separate
        /// object from Source_phoneModel.
        /// </summary>
        PhonePortraitInfoModel _PhoneModel;
        /// <summary>
        /// Diagram model received as "data"; it is passed on to the info and rival sub-views when
        /// they are opened.
        /// </summary>
        CurrentRelationDiagramModel curCurrent;
        /// <summary>
        /// Model mapped from the diagram data; OK writes the changed person fields back into it.
        /// </summary>
        PhonePortraitInfoModel Source_phoneModel;
        /// <summary>
        /// Read by the IsShowExtendToDiagrimButton getter; while it is false the button reports
        /// hidden, whatever value was assigned.
        /// </summary>
        bool _EnableShowExtendToDiagrimButton = true;
        bool _isShowOkButton = true;
        #endregion
        public PhonePortraitViewModel()
            : base()
        {
            this.Height= 790;
            this.CanMaxBox = true;
            // Each navigation command swaps the sub-view shown in ClientContent and adjusts the OK
            // and extend buttons for that tab.
            NaviAccountportaitInfoCommand = new DelegateCommand(NaviAccountportaitInfoCommandExecute);
            NaviAccountportaitDealCommand = new DelegateCommand(NaviAccountportaitDealCommandExecute);
            NaviAccountportaitRivalCommand = new DelegateCommand(NaviAccountportaitRivalCommandExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            OkCommand = new DelegateCommand(OkCommandExecute);
            CloseCommand = new DelegateCommand(CloseCommandExecute);
            this.Name = "手机分析画像";

        }
        public override void Initialized()
        {
            base.Initialized();
            // SelectedIndex comes from the "type" parameter in InitParm. A value of 1 opens the
            // rival sub-view first, while 0 or any negative value opens the info sub-view.
            if (this.SelectedIndex > 0)
            {
                this.NaviAccountportaitRivalCommandExecute(null);
            }
            else
            {
                this.NaviAccountportaitInfoCommandExecute(null);
            }
            // Publishes the window name under the ByryingPoint token on the shared message bus
            // once the window has been set up.
            Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(Miverio.IA.Client.Windows.MessageTokens.ByryingPoint, "手机分析画像", null);
        }
        #region 属性
        public ViewModelBase ClientContent
        {
            get { return _clientContent; }
            set
            {
                _clientContent = value;
                this.OnPropertyChanged("ClientContent");
            }
        }
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }
        public bool IsReadonly
        {
            get;
            set;
        }
        public string TaskId
        {
            get;
            set;
        }
        public string PhoneNO { get; set; }
        public PhonePortraitInfoModel PhoneModel
        {
            get { return _PhoneModel; }
            set { _PhoneModel = value; OnPropertyChanged("PhoneModel"); }
        }
        public UserPersonModel AddPerson { get; set; }

        public PhonePortraitInfoModel SelectedPhoneModel { get; set; }

        string _PersonName { get; set; }

        private bool _CanShowPhoneDetails = false;
        /// <summary>
        /// True only when the detail query in InitParm returned at least one row.
        /// </summary>
        public bool CanShowPhoneDetails
        {
            get { return _CanShowPhoneDetails; }
            set { _CanShowPhoneDetails = value; this.OnPropertyChanged("CanShowPhoneDetails"); }
        }

        private bool _CanShowChangePerson = false;
        public bool CanShowChangePerson
        {
            get { return _CanShowChangePerson; }
            set { _CanShowChangePerson = value; this.OnPropertyChanged("CanShowChangePerson"); }
        }

        /// <summary>
        /// Holds text such as "(12)" for the detail count; it stays null when the count is zero.
        /// </summary>
        private string _detailsCount = null;
        //详单数隐藏
        public string DetailsCountShow
        {
            get { return _detailsCount; }
            set { _detailsCount = value; this.OnPropertyChanged("DetailsCount"); }
        }

        /// <summary>
        /// Holds text such as "(5)" for the rival count. It is assigned only when the detail count
        /// is above zero, so it stays null otherwise.
        /// </summary>
        private string _rivalCountShow = null;
        //对手详单数隐藏
        public string RivalCountShow
        {
            get { return _rivalCountShow; }
            set { _rivalCountShow = value; this.OnPropertyChanged("RivalCountShow"); }
        }

        bool _isShowExtendToDiagrimButton = false;
        public bool IsShowExtendToDiagrimButton
        {
            // The stored flag only counts while _EnableShowExtendToDiagrimButton is true.
            get
            {
                if (!_EnableShowExtendToDiagrimButton)
                {
                    return false; ;
                }
                return _isShowExtendToDiagrimButton;
            }
            set { _isShowExtendToDiagrimButton = value; this.OnPropertyChanged("IsShowExtendToDiagrimButton"); }
        }

        /// <summary>
        /// Starts false when canedit is false. The info tab sets it back to true only while CanEdit
        /// holds, and the detail and rival tabs always hide it.
        /// </summary>
        public bool IsShowOkButton
        {
            get
            {
                return _isShowOkButton;
            }
            set { _isShowOkButton = value; this.OnPropertyChanged("IsShowOkButton"); }
        }
        #endregion
        #region Comands
        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand NaviAccountportaitInfoCommand { get; set; }
        public DelegateCommand NaviAccountportaitDealCommand { get; set; }
        public DelegateCommand NaviAccountportaitRivalCommand { get; set; }
        public DelegateCommand CloseCommand { get; set; }
        public DelegateCommand OkCommand { get; set; }
        #endregion
        /// <summary>
        /// Reads the navigation parameters, builds PhoneModel and loads the counts shown on the tab
        /// headers. Unknown keys are ignored, and a null dictionary leaves TaskId and PhoneNO unset
        /// before the service calls.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            this.Name = "手机分析画像";
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }
                if (param.ContainsKey("canedit"))
                {
                    // Boolean.Parse accepts only "True" or "False" in any letter case; any other
                    // text throws here.
                    this.CanEdit = Boolean.Parse(param["canedit"].ToString());
                    if (!CanEdit)
                    {
                        this.IsShowOkButton = false;
                    }
                }
                if (param.ContainsKey("type"))
                {
                    // int.Parse throws on non-numeric text; the result later chooses the first tab
                    // in Initialized.
                    this.SelectedIndex = int.Parse(param["type"].ToString());

                }
                if (param.ContainsKey("phoneno"))
                {
                    this.PhoneNO = param["phoneno"].ToString();
                }
                // The is check already rules out null, so only a CurrentRelationDiagramModel
                // instance gets through.
                if (param.ContainsKey("data") && param["data"] != null && param["data"] is CurrentRelationDiagramModel)
                {
                    this.curCurrent = (CurrentRelationDiagramModel)param["data"];
                    if (curCurrent != null)
                    {
                        this.Source_phoneModel= curCurrent.Data.MapTo<PhonePortraitInfoModel>();
                        if (this.Source_phoneModel != null)
                        {
                            // The JSON round trip gives PhoneModel its own object graph. Edits in
                            // the sub-views therefore leave Source_phoneModel unchanged until OK
                            // copies the person fields across.
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(this.Source_phoneModel);
                            this.PhoneModel = Newtonsoft.Json.JsonConvert.DeserializeObject<PhonePortraitInfoModel>(json);
                        }
                    }
                }
            }

            // When no "data" was passed, there is an empty model carrying only the phone number.
            // Source_phoneModel then stays null, and OK skips writing back to it.
            if (this.PhoneModel == null)
            {
                this.PhoneModel = new PhonePortraitInfoModel();
                this.PhoneModel.PhoneNO = this.PhoneNO;
            }
            // Both counts are fetched synchronously on the calling thread. For example, 12 detail
            // rows make CanShowPhoneDetails true and DetailsCountShow "(12)"; 0 rows leave both
            // the detail and rival texts null.
            int detailsCount = RelationshipServiceProxy.Instance.GetPhoneDetailsBasic(this.TaskId, this.PhoneNO).Count;
            this.CanShowPhoneDetails = detailsCount > 0;
            if (detailsCount > 0)
            {
                this.DetailsCountShow = "(" + detailsCount.ToString() + ")";
            }
            int rivalCount = RelationshipServiceProxy.Instance.GetOtherNoTotalByPhone(TaskId, PhoneNO);
            if (detailsCount > 0)
            {
                RivalCountShow = "(" + rivalCount.ToString() + ")";
            }

        }
        #region 获取手机档案信息 回调
        /// <summary>
        /// Completion handler for an asynchronous phone lookup. On success it replaces PhoneModel
        /// with a fresh model filled from the returned PhoneDto; on failure it shows the error.
        /// </summary>
        private void GetPhoneComplated(IAsyncResult ar, ProxyAsync<PhoneDto>.AsyncTask fun)
        {
            try
            {
                PhoneDto result = fun.EndInvoke(ar);
                // Releases the wait handle as soon as EndInvoke has returned the result.
                ar.AsyncWaitHandle.Close();
                if (result != null)
                {
                    // The model is built and assigned on the UI thread so that the PhoneModel
                    // change notification is raised there.
                    InvokeOnUIThread(() =>
                    {
                        var phoneprofileinfomodel = new PhonePortraitInfoModel();
                        phoneprofileinfomodel.MapToModel(result);
                        this.PhoneModel = phoneprofileinfomodel;
                    });
                }
            }
            catch (Exception ex)
            {
                // An exception with a blank message is shown as it is; any other exception is
                // shown with a fixed failure text.
                if (String.IsNullOrWhiteSpace(ex.Message))
                {
                    ExceptionHelper.Show(ex);
                }
                else
                {
                    ExceptionHelper.Show(ex, "获取手机档案失败！");
                }
            }
            // IsBusy is cleared whether the call succeeded, returned null or threw.
            this.IsBusy = false;
        }
        #endregion

      
        
        
        #region 更换当事人信息
        /// <summary>
        /// Assigns a person to PhoneModel from the owner passed in. Matches by display name first
        /// and narrows by ID card when one is given. With no name match, it creates a new person
        /// and keeps it in AddPerson.
        /// </summary>
        void ChangePersonCommandExecute(object obj)
        {
            var curent_selected = obj as PhonePortraitOwnerModel;
            if (curent_selected != null)
            {
                List<PersonDto> personlist = RelationshipServiceProxy.Instance.GetPersonListByDisplaName(TaskId, curent_selected.Name);
                if (personlist != null && personlist.Count > 0)
                {

                    if (!String.IsNullOrEmpty(curent_selected.IDCard))
                    {
                        // If several people share the name, the one with the same IDCard wins.
                        // Without such a match, the first in the list is used, as when no IDCard
                        // is given.
                        var result = personlist.Where(t => t.IDCard == curent_selected.IDCard).FirstOrDefault();
                        if (result != null)
                        {
                            PhoneModel.PhoneUser = result.Name;
                            PhoneModel.PersonID = result.Id;
                        }
                        else
                        {
                            PhoneModel.PhoneUser = personlist[0].Name;
                            PhoneModel.PersonID =personlist[0].Id; ;
                        }
                    }
                    else
                    {
                        PhoneModel.PhoneUser = personlist[0].Name;
                        PhoneModel.PersonID = personlist[0].Id; ;
                    }
                    
                }
                else
                {
                    // The new person gets a fresh Guid as Id, and PersonID points at that Id.
                    var modelpersonadditem = new UserPersonModel
                    {
                        Id = Guid.NewGuid().ToString(),
                        IDCard = curent_selected.IDCard,
                        Phone =curent_selected.Phone,
                        Address = curent_selected.Address,
                        Name=curent_selected.Name
                    };
                    PhoneModel.PhoneUser = modelpersonadditem.DisplayName;
                    PhoneModel.PersonID = modelpersonadditem.Id;
                    this.AddPerson = modelpersonadditem;
                }
                
            }
        }
        #endregion
        /// <summary>
        /// A frame name of "ClientContent" puts the sub-view into this window's ClientContent
        /// property; every other frame goes to the base navigation.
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
        #region 命令响应
        private void NaviAccountportaitInfoCommandExecute(object obj)
        {
            this.IsShowExtendToDiagrimButton = false;
            if (this.CanEdit)
            {
                this.IsShowOkButton = true;
            }
            // The callback receives the created sub-view model, and the diagram model is passed as
            // extra data.
            this.NavigationService.Navigate(
                new Uri("tortavio://PhoneportaitInfoViewModel?taskid=" + this.TaskId + "&phoneno=" + this.PhoneNO),
                "ClientContent",
                sender =>
                {
                    var viewmodel = (sender as PhoneportaitInfoViewModel);
                    if (viewmodel != null)
                    {
                        // Any confirmation from the info sub-view marks the person as edited, even
                        // when it passes null. Only the person fields and AddPerson are copied
                        // into PhoneModel.
                        viewmodel.ConfirmComplated += (param) =>
                        {
                            IsUserPersonEdited = true;
                            var result = param;
                            if (result != null)
                            {
                                PhoneModel.PhoneUser = result.PhoneUser;
                                PhoneModel.PersonID = result.PersonID;
                                PhoneModel.AddPerson = result.AddPerson;
                                
                            }
                        };
                    }
                },this.curCurrent);
        }
        private void NaviAccountportaitDealCommandExecute(object obj)
        {
            this.IsShowExtendToDiagrimButton = false;
            this.IsShowOkButton = false;
            // The detail sub-view gets no callback and no diagram data; both buttons are hidden
            // while it is shown.
            this.NavigationService.Navigate(
                new Uri("tortavio://PhoneportaitDetailViewModel?taskid=" + TaskId + "&phoneno=" + this.PhoneNO),
                "ClientContent",
                null);
        }
        private void NaviAccountportaitRivalCommandExecute(object obj)
        {
            if (this.CanEdit)
            {
                this.IsShowExtendToDiagrimButton = true;
            }
            this.IsShowOkButton = false;
            this.NavigationService.Navigate(
               new Uri("tortavio://PhoneportaitRivalViewModel?taskid=" + this.TaskId + "&phoneno=" + this.PhoneNO),
               "ClientContent",
               para =>
               {
                   var viewmodel = (para as PhoneportaitRivalViewModel);
                   if (viewmodel != null)
                   {
                       // Keeps the rival sub-view so that the extend command can read its checked
                       // rows. It is never cleared, so it stays set after switching to another
                       // tab.
                       this.currentPhoneportaitRivalViewModel = viewmodel;
                   }
               },this.curCurrent);

        }
        #endregion
        private void CloseCommandExecute(object obj)
        {
            // Closes without raising any callback.
            Windowbase.Close();
        }

        /// <summary>
        /// Set only by the info sub-view's confirmation handler; while it is false, OK only closes
        /// the window.
        /// </summary>
        bool IsUserPersonEdited = false;
        private void OkCommandExecute(object obj)
        {
            if (IsUserPersonEdited)
            {
                // The write-back needs a source model from diagram data and a changed PersonID.
                // ConfirmComplated still fires when the PersonID is unchanged.
                if (Source_phoneModel != null && Source_phoneModel.PersonID != PhoneModel.PersonID)
                {
                    Source_phoneModel.PhoneUser = this.PhoneModel.PhoneUser;
                    Source_phoneModel.PersonID = this.PhoneModel.PersonID;
                    Source_phoneModel.AddPerson = this.PhoneModel.AddPerson;
                }
                if (ConfirmComplated != null)
                {
                    this.ConfirmComplated(this.PhoneModel);
                }
            }
            // The window closes whether or not anything was confirmed.
            this.Windowbase.Close();
        }
        private PhoneportaitRivalViewModel currentPhoneportaitRivalViewModel = null;
        /// <summary>
        /// 扩展到画布
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            // Builds models for the rival rows that are both checked and enabled and hands them to
            // ExtendToDiagrimComplated. For example, with 3 rows checked, one disabled and one not
            // found by GetPhone, the list passed on has 1 model.
            List<PhonePortraitInfoModel> newlist = new List<PhonePortraitInfoModel>();
            if (this.currentPhoneportaitRivalViewModel != null)
            {
                var selectedlist = this.currentPhoneportaitRivalViewModel.PhoneInfoModelList.Where(p => p.IsChecked && p.IsEnabled).ToList();
                selectedlist.ForEach(p =>
                {
                    // Each selected row costs one synchronous service call to get the full phone
                    // record by task and id.
                    var model = RelationshipServiceProxy.Instance.GetPhone(p.TaskId, p.Id);
                    if (model != null)
                    {
                        var tobankcard = PhonePortraitInfoModel.BindToModel(model);
                        newlist.Add(tobankcard);
                    }
                });
            }
            // An empty list, including the case where the rival tab was never opened, skips the
            // callback.
            if (newlist.Count > 0)
            {
                if (ExtendToDiagrimComplated != null)
                {
                    this.ExtendToDiagrimComplated(newlist);
                }
            }
            // The window closes even when nothing was extended.
            this.Windowbase.Close();
        }
    }
}
