/*
 * Backs a dialog that creates or edits a network record. The opener passes a task id, an add flag
 * and the model through InitParm, which sets the window caption and enables confirming. Confirm
 * validates the model, stamps it with the task id, marks untouched records as updates, hands the
 * model to ConfirmComplated and closes the window. Cancel only closes the window.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Archives
{
    [RegisterViewModelUrl(typeof(AddNetworkArchivesView), "AddNetworkArchivesViewModel", false)]
    public class AddNetworkArchivesViewModel : RsWindowBase
    {
        /// <summary>
        /// Set only by parsing the "isadd" parameter. bool.TryParse writes false on any unparseable
        /// text, so only strings such as "True" or "false" (in any case) can select the add
        /// caption.
        /// </summary>
        private bool isAdd = false;
        public string TaskId { get; set; }
        public bool CanEdit { get; set; }

        private NetworkInfoModel _NetworkModel;
        public NetworkInfoModel NetworkModel
        {
            get
            {
                return _NetworkModel;
            }
            set
            {
                _NetworkModel = value;
                OnPropertyChanged("NetworkModel");
            }
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        /// <summary>
        /// Receives the validated model just before the window closes. When "data" was passed, this
        /// is that same instance, now carrying TaskId and an operation type.
        /// </summary>
        public System.Action<NetworkInfoModel> ConfirmComplated;
        public System.Action<int> CancleComplated;

        public AddNetworkArchivesViewModel()
        {
            Width = 670;
            Height = 450;
            CanMaxBox = true;

            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);

        }

        /// <summary>
        /// Reads the keys "taskid", "isadd" and "data", and a missing key leaves its value
        /// unchanged. A null dictionary leaves CanEdit false, so confirming then does nothing.
        /// </summary>
        public override void InitParm(System.Collections.Generic.Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    TaskId = param["taskid"].ToString();
                }
                Name = "修改网络";
                if (param.ContainsKey("isadd"))
                {
                    // Because of the as-cast, a boxed bool is ignored: passing true rather than
                    // "true" keeps the edit caption.
                    string str = param["isadd"] as string;
                    if (str != null)
                    {
                        if (bool.TryParse(str, out isAdd))
                        {
                            if (isAdd)
                                Name = "新增网络";
                        }
                    }
                }
                CanEdit = true;

                if (param.ContainsKey("data"))
                {
                    // Only a non-null entry replaces the model, so an existing NetworkModel is
                    // kept when "data" holds null.
                    if (param["data"] != null)
                    {
                        NetworkInfoModel data = (NetworkInfoModel)param["data"];
                        if (data != null)
                        {
                            NetworkModel = data;
                        }
                    }
                }
            }
        }

        public override void Initialized()
        {
            base.Initialized();
        }

        private void ConfirmExecute(object obj)
        {
            try
            {
                if (CanEdit)
                {
                    // An empty string means the input is valid. Otherwise the first message found
                    // is shown and the dialog stays open.
                    var error = ValidateInput();
                    if (error.Length > 0)
                    {
                        Miverio.IA.Client.Windows.ToolDialog.ShowInfo(error);
                        return;
                    }
                    NetworkModel.TaskId = TaskId;
                    // A record that already carries any other operation type keeps it. Only
                    // records still at None become Update.
                    if (NetworkModel.OperationType == OperationType.None)
                    {
                        NetworkModel.OperationType = OperationType.Update;
                    }
                    // Runs before Close, so if the receiver throws, the window stays open and the
                    // error is reported through the catch below.
                    if (ConfirmComplated != null)
                    {
                        ConfirmComplated(NetworkModel);
                    }
                    this.Windowbase.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Clears the busy indicator and prefixes the message with the window caption,
                // which is the add or edit caption chosen in InitParm.
                this.IsBusy = false;

                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    Miverio.IA.Client.Windows.ExceptionHelper.Show(ex);
                }
                else
                {
                    string operateStr = this.Name;
                    Miverio.IA.Client.Windows.ExceptionHelper.Show(ex, operateStr + "失败。");
                }
            }
        }

        private void CancelExecute(object obj)
        {
            // Closes without invoking either callback, so the opener receives no result.
            this.Windowbase.Close();
        }

        private string ValidateInput()
        {
            string result = string.Empty;

            // Trims in place, so the caller also receives the trimmed name. A null name becomes
            // empty and fails the next check.
            NetworkModel.Name = (NetworkModel.Name ?? "").Trim();
            if (string.IsNullOrEmpty(NetworkModel.Name))
            {
                return "名称不能为空！";
            }
            if (!string.IsNullOrEmpty(NetworkModel.Remark))
            {
                // Counted in string characters: a 500-character remark passes and a 501-character
                // remark fails.
                if (NetworkModel.Remark.Length > 500)
                {
                    return "描述不能超过500字！";
                }

            }
            return result;
        }

    }
}
