/*
 * Edit and view dialog for one bank account archive, driven by commands and opened through the
 * navigation service. InitParm works on a JSON copy of the incoming BankCardInfoModel and binds
 * the tag list box to the copy's tag collection. When the model has no Id it fetches the full
 * record in the background; otherwise it refreshes the account and bank names synchronously. The
 * person commands link the card to an owner through BankCardUser and PersonID. Confirm validates
 * the remark, stamps the copy and hands it to ConfirmComplated, while cancel and disposal report
 * its OperationType through CancleComplated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.Diagram.Object;
using Newtonsoft.Json;

namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// 银行卡档案界面
    /// </summary>
    public partial class AddBankCardArchivesView : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; all behaviour sits in the view model below.
        /// </summary>
        public AddBankCardArchivesView()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// Window view model whose state is filled by InitParm; the host gets results only through the
    /// public delegates declared below.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(AddBankCardArchivesView), "AddBankCardArchivesViewModel")]
    public class AddBankCardArchivesViewModel : RsWindowBase
    {
        #region property and field

        /// <summary>
        /// 银行卡是否可编辑
        /// </summary>
        public bool CanEdit { get; set; } = true;

        //是否是只读
        public bool IsReadonly { get; set; }

        /// <summary>
        /// 当前任务id
        /// </summary>
        public string TaskId { get; set; }

        private Diagram.Object.BankCardInfoModel _BankCardModel;
        /// <summary>
        /// 银行卡信息
        /// </summary>
        public Diagram.Object.BankCardInfoModel BankCardModel
        {
            get { return _BankCardModel; }
            set
            {
                _BankCardModel = value;
                OnPropertyChanged("BankCardModel");
            }
        }

        /// <summary>
        /// Holds the person most recently created by AddPersonCommand or ChangePersonCommand;
        /// picking an existing person never changes it.
        /// </summary>
        public PersonInfoModel AddPerson { get; set; }  

        private TagListBoxViewModel _TagListBox;
        public TagListBoxViewModel TagListBox
        {
            get { return _TagListBox; }
            set
            {
                _TagListBox = value;
                OnPropertyChanged("TagListBox");
            }
        }
        /// <summary>
        /// 所属人名称
        /// </summary>
        private string _PersonName { get; set; }

        /// <summary>
        /// 是否允许点击交易记录明细区域
        /// </summary>
        public bool CanShowPhoneDetails { get; set; }
        #endregion

        #region ctor and init

        public AddBankCardArchivesViewModel()
        {
            this.Width = 500;
            this.Height = 480;
            this.CanMaxBox = true;

            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
            DeletedTagCommand = new DelegateCommand(DeletedTagCommandExecute);
            SelectPersonCommand = new DelegateCommand(SelectPersonCommandExecute);
            AddPersonCommand = new DelegateCommand(AddPersonCommandExecute);
            ShowBankCardDetailsCommand = new DelegateCommand(ShowBankCardDetailsCommandExecute);
            ChangePersonCommand = new DelegateCommand(ChangePersonCommandExecute);
        }

        /// <summary>
        /// Host hooks: ConfirmComplated receives the edited copy, CancleComplated receives its
        /// OperationType, and ValidateNameEvent is forwarded to the add-person window for its name
        /// check.
        /// </summary>
        public System.Action<Diagram.Object.BankCardInfoModel> ConfirmComplated;
        public System.Action<int> CancleComplated;
        public System.Func<string, bool> ValidateNameEvent;


        /// <summary>
        /// Reads the optional keys "taskid", "canedit" and "data"; with a null param the defaults
        /// stay (CanEdit true, a new empty model). "canedit" goes through bool.Parse, so text that
        /// is not a boolean literal throws FormatException.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            this.Name = "编辑银行账户档案";
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }

                if (param.ContainsKey("canedit"))
                {
                    this.CanEdit = bool.Parse(param["canedit"].ToString());
                }

                if (param.ContainsKey("data") && param["data"] != null)
                {
                    var bankcardmodel = (BankCardInfoModel)param["data"];
                    if (bankcardmodel != null)
                    {
                        // The JSON round trip builds a separate object graph, so edits in this
                        // dialog leave the caller's model untouched until ConfirmComplated hands
                        // the copy back.
                        string objjson = JsonConvert.SerializeObject(bankcardmodel);
                        this.BankCardModel = JsonConvert.DeserializeObject<BankCardInfoModel>(objjson);
                    }

                }
            }
            // Ensures a model and a tag collection exist before the tag box and the server calls
            // below read them.
            if (this.BankCardModel == null)
            {
                this.BankCardModel = new BankCardInfoModel();
            }

            if (this.BankCardModel.TagList == null)
            {
                this.BankCardModel.TagList = new ObservableCollection<TagTitleAplyViewModel>();
            }

            this.TagListBox = new TagListBoxViewModel();
            // ConfirmExecute reads TagListBox.TagList back into the model, so the box's collection
            // is the one that is handed to the host.
            this.TagListBox.TagList = BankCardModel.TagList;
            this.TagListBox.TaskId = this.TaskId;
            this.TagListBox.TagType = TagTypeEnum.BankAccount;
            this.TagListBox.CanEdit = true;

            // Any record count above zero (e.g. 3) sets CanShowPhoneDetails; a count of 0 leaves
            // the details area disabled.
            var bankrecordcount = RelationshipServiceProxy.Instance.GetBankCardDetailsCount(this.TaskId, this.BankCardModel.AccountNumber);

            this.CanShowPhoneDetails = bankrecordcount > 0;
            // A model without an Id switches to read-only viewing and loads the full record in the
            // background; IsBusy stays set until GetBankCardComplated clears it.
            if (this.BankCardModel.Id == null)//查看
            {

                this.Name = "查看银行账户档案";
                IsBusy = true;
                IsReadonly = true;
                var proxy = ProxyFactory.CreateAsyncProxy<BankCardDto>();
                proxy.BeginInvoke(() =>
                {
                    return RelationshipServiceProxy.Instance.GetBankCardInfoByNO(this.TaskId, this.BankCardModel.AccountNumber);
                }, GetBankCardComplated);
            }
            else  // 刷新
            {
                // With an Id, the existing data is kept and only AccountName and BankName are
                // refreshed on the calling thread; a null result leaves both unchanged.
                var bank = RelationshipServiceProxy.Instance.GetBankCardInfoByNO(this.TaskId, this.BankCardModel.AccountNumber);
                if (bank != null)
                {
                    this.BankCardModel.AccountName = bank.AccountName;
                    this.BankCardModel.BankName = bank.BankName;
                }
            }
        }

        /// <summary>
        /// Callback for the background lookup. A result counts only if it has an Id; it then
        /// replaces BankCardModel via MapToModel, and the tag box is rebound on the UI thread to
        /// the new model's tag collection. IsBusy is cleared after the try/catch, so it resets
        /// whether the call succeeded, returned nothing or failed.
        /// </summary>
        private void GetBankCardComplated(IAsyncResult ar, ProxyAsync<BankCardDto>.AsyncTask fun)
        {
            try
            {
                
                BankCardDto bank = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                if (bank != null && bank.Id != null)
                {
                    this.BankCardModel = RelationshipDepict.Diagram.Object.BankCardInfoModel.MapToModel(bank);
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        if (this.BankCardModel.TagList == null)
                        {
                            this.BankCardModel.TagList = new ObservableCollection<TagTitleAplyViewModel>();
                        }
                        this.TagListBox.TagList = BankCardModel.TagList;
                    });
                }
            }
            catch (Exception exp)
            {
                if (string.IsNullOrWhiteSpace(exp.Message))
                {
                    ExceptionHelper.Show(exp);
                }
                else
                {
                    ExceptionHelper.Show(exp, "获取银行卡档案失败！");
                }
            }
            this.IsBusy = false;
        }
        #endregion

        #region command

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand DeletedTagCommand { get; set; }

        public DelegateCommand AddTagCommand { get; set; }

        public DelegateCommand AddPersonCommand { get; set; }

        public DelegateCommand SelectPersonCommand { get; set; }

        public DelegateCommand ShowBankCardDetailsCommand { get; set; }

        //修改用户信息
        public DelegateCommand ChangePersonCommand { get; set; }

        /// <summary>
        /// Removes the tag given as the command parameter; a null or non-tag parameter and a null
        /// list are ignored.
        /// </summary>
        private void DeletedTagCommandExecute(object obj)
        {
            var tag = obj as TagTitleAplyViewModel;
            if (tag != null)
            {
                if (BankCardModel.TagList != null)
                {
                    BankCardModel.TagList.Remove(tag);
                }
            }
        }

        //新增人员档案
        private void AddPersonCommandExecute(object obj)
        {

            // Seeds a blank person with a fresh GUID id and passes it as data to the add-person
            // window, whose view model is configured in the callback.
            PersonInfoModel model = new PersonInfoModel();
            model.Id = Guid.NewGuid().ToString();
            model.Initial();
            base.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddPersonArchivesViewModel?taskid=" + TaskId), para =>
            {
                AddPersonArchivesViewModel context = para as AddPersonArchivesViewModel;
                if (context != null)
                {
                    // With no handler attached here, the forwarded check returns false.
                    context.ValidateNameEvent = (name) => { return ValidateNameEvent?.Invoke(name) ?? false; };
                    // On confirm, the new person becomes the owner: its display name and id go to
                    // the card and the person is kept in AddPerson.
                    context.ConfirmComplated = (PersonInfoModel data) =>
                    {
                        if (data != null)
                        {
                            var person = data;
                            this.BankCardModel.BankCardUser = person.DisplayName;
                            this.BankCardModel.PersonID = person.Id;
                            this.AddPerson = person;
                        }
                    };
                }
            }, model);
        }

        private void SelectPersonCommandExecute(object obj)
        {
            var list = new ObservableCollection<PersonInfoModel>();
            // An empty list is handed to the single-select picker and read after OpenWindow
            // returns; if it holds any person, the first becomes the owner, otherwise the owner
            // stays unchanged.
            base.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectPersonViewModel?selectedmult=false&sourcetype=bank&taskid=" + TaskId), para =>
            {
            }, list);
            if (list.Count > 0)
            {
                this.BankCardModel.BankCardUser = list[0].DisplayName;
                this.BankCardModel.PersonID = list[0].Id;
            }
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            try
            {
                // Only the remark is checked, against a 1 to 200 character range; a non-empty
                // message is shown and the dialog stays open.
                var str = Miverio.IA.Infrastructure.Core.ValidateHelper.ValidateStringLength(BankCardModel.Remark, "描述", new int[] { 1, 200 }, false);
                if (str.Length > 0)
                {
                    ToolDialog.ShowInfo(str);
                    return;
                }

                // Stamps the task id, the tag box's collection and OperationType.Update onto the
                // copy, then hands it over and closes.
                this.BankCardModel.TaskId = TaskId;
                this.BankCardModel.TagList = TagListBox.TagList;
                this.BankCardModel.OperationType = OperationType.Update;
                ConfirmComplated?.Invoke(this.BankCardModel);
                Windowbase.Close();
            }
            catch (Exception exp)
            {
                // Shows the error, titled with the window name unless the exception message is
                // blank.
                IsBusy = false;
                if (string.IsNullOrWhiteSpace(exp.Message))
                {
                    ExceptionHelper.Show(exp);
                }
                else
                {
                    ExceptionHelper.Show(exp, this.Name + "失败。");
                }
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Reports the current OperationType and closes; Dispose reports it again.
            CancleComplated?.Invoke(this.BankCardModel.OperationType);
            Windowbase.Close();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs after base disposal, so CancleComplated also fires when the window is torn
            // down, not only on cancel.
            CancleComplated?.Invoke(this.BankCardModel.OperationType);
        }

        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            // Opens the transaction details for this card alone: type 0, no person id, the account
            // number as bankcard0 and an empty bankcard1.
            base.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowBankCardDetailsViewModel?type=0&taskid=" + this.TaskId + "&personid=&bankcard0=" + this.BankCardModel.AccountNumber + "&bankcard1="));
        }

        /// <summary>
        /// Uses the first person returned for the task and AccountName as the owner. If none is
        /// found, it builds a new person from the account name and number, links the card to it and
        /// stores it in AddPerson without opening any window.
        /// </summary>
        private void ChangePersonCommandExecute(object obj)
        {
            var data = this.BankCardModel;
            if (data != null)
            {
                var people = RelationshipServiceProxy.Instance.GetPersonListByDisplaName(this.TaskId, data.AccountName);
                if (people != null && people.Count > 0)
                {
                    this.BankCardModel.BankCardUser = people[0].Name;
                    this.BankCardModel.PersonID = people[0].Id;
                    return;
                }
                //显示新增人员窗口
                PersonInfoModel model = new PersonInfoModel();
                model.Id = Guid.NewGuid().ToString();
                model.Initial();
                model.Name = this.BankCardModel.AccountName;
                model.BankAccount = this.BankCardModel.AccountNumber;
                this.BankCardModel.BankCardUser = model.Name;
                this.BankCardModel.PersonID = model.Id;
                this.AddPerson = model;
                return;
            }
        }

        #endregion
    }
}
