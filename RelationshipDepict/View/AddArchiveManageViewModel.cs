/*
 * Backs the dialog that creates a survey archive or edits an existing one. InitParm takes the
 * archive passed under "data" and works on a JSON round-tripped copy, so edits stay off the
 * caller's object until a save succeeds. InitParm and Initialized then set the title and the
 * window height. Confirm validates the input and calls SaveSurveyArchive through an async proxy.
 * On success, SaveSurveyArchiveComplated writes the returned id into the copy, hands the copy to
 * ConfirmComplated and closes the window. Toggling encryption resizes the dialog, or turns
 * encryption back off when the product validity date is 0.
 */
using System;
using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.View
{
    [RegisterViewModelUrl(typeof(AddArchiveManageView),"AddArchiveManageViewModel")]
    public class AddArchiveManageViewModel : RsWindowBase
    {
        #region constructor
        public AddArchiveManageViewModel()
            : base()
        {
            // These are only starting values: InitParm sets height 220 for a new archive, and
            // Initialized sets 400 or 220 for an existing one.
            this.Width = 540;
            this.Height = 480;
            this.CancelCommand = new DelegateCommand(CancelExecute);
            this.ConfirmCommand = new DelegateCommand(ConfirmExecute);
            this.SwitchEncryptionCommand = new DelegateCommand(SwitchEncryptionCommandExecute);
        }
        #endregion
        /// <summary>
        /// 事件处理
        /// </summary>
        public Action<TaskInfoModel> ConfirmComplated;

        #region property

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        private TaskInfoModel _TaskModel;

        /// <summary>
        /// 档案基本信息实体
        /// </summary>
        public TaskInfoModel TaskModel
        {
            get { return _TaskModel; }
            set
            {
                _TaskModel = value;
                OnPropertyChanged(() => TaskModel);
            }
        }
        #endregion
        #region 方法重载

        public override void InitParm(System.Collections.Generic.Dictionary<string, Object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("data"))
                {
                    if (param["data"] != null)
                    {
                        // A "data" value that is not a TaskInfoModel throws InvalidCastException
                        // here, which InitParm does not catch.
                        TaskInfoModel oldTask = (TaskInfoModel)param["data"];
                        if (oldTask != null)
                        {
                            string strTask = Newtonsoft.Json.JsonConvert.SerializeObject(oldTask);
                            //Json返序列化，创建一个新的对象，防止原有对象的改变
                            TaskModel = Newtonsoft.Json.JsonConvert.DeserializeObject<TaskInfoModel>(strTask);

                            //因为TaskInfoModel的Thumbnail属性为Object类型，Json序列化和反序列化后为byte[]类型，所以在赋值新对象时，必须重新赋值Thumbnail属性
                            TaskModel.Thumbnail = oldTask.Thumbnail;
                        }
                    }

                    if (param["type"] != null)
                    {
                        Type = param["type"].ToString();
                    }
                }
            }
            // Without usable "data", the dialog works on a fresh empty archive and so opens in add
            // mode.
            if (TaskModel == null)
            {
                TaskModel = new TaskInfoModel();
            }
            // Seeds the confirmation field from the stored password, so an unchanged encrypted
            // archive passes the equality check in ValidateInput without retyping.
            if (TaskModel.IsEncryption)
            {
                TaskModel.Password2 = TaskModel.Password;
            }
            // A null or empty Id means the archive has not been saved yet. Name is set to the add
            // or edit title here, and it later prefixes the save-failure message.
            if (string.IsNullOrEmpty(TaskModel.Id))
            {
                Name = "新增调查档案";
                this.Width = 540;
                // Height 220 is the unencrypted layout, the same value
                // SwitchEncryptionCommandExecute uses; Initialized leaves the height alone when Id
                // is empty.
                this.Height = 220;
            }
            else
            {
                Name = "编辑调查档案";
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // Only existing archives are resized here: 400 when encrypted and 220 when not,
            // matching the values used when encryption is toggled.
            if (!string.IsNullOrEmpty(TaskModel.Id))
            {
                if (TaskModel.IsEncryption)
                {
                    this.Height = 400;
                }
                else
                {
                    this.Height = 220;
                }

            }

        }
        #endregion
        #region command
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand SwitchEncryptionCommand { get; set; }
        #endregion
        #region load data
        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            //调查档案名称非空验证
            string notice = ValidateInput();
            // ValidateInput returns an empty string when every check passes; otherwise it returns
            // the first failing check's message, and nothing is sent.
            if (notice.Length > 0)
            {
                ToolDialog.ShowInfo(notice);
                return;
            }
            // Set only after validation passes; SaveSurveyArchiveComplated clears it whether the
            // save succeeds, fails or throws.
            IsBusy = true;
            ProxyFactory.CreateAsyncProxy<string>()
                            .BeginInvoke(() =>
                            {
                                // Sends the DTO mapped from the working copy. The proxy returns
                                // the saved archive's id, and SaveSurveyArchiveComplated receives
                                // it.
                                return RelationshipDepictProxy.Instance.SaveSurveyArchive(TaskModel.MapToDto());
                            }
            , SaveSurveyArchiveComplated);
        }

        private void SaveSurveyArchiveComplated(IAsyncResult ar, ProxyAsync<string>.AsyncTask fun)
        {
            try
            {
                var result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();

                // A null or empty id is the failure signal; the message reads as Name followed by
                // the failure suffix.
                if (string.IsNullOrEmpty(result))
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo(Name + "失败！");
                    });
                }
                else
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        // Gives a newly created archive its id before the copy reaches
                        // ConfirmComplated. Closing comes last, so the window is still open while
                        // the callback runs.
                        TaskModel.Id = result;
                        ConfirmComplated?.Invoke(TaskModel);
                        Windowbase.Close();
                    });
                }
            }
            catch (Exception ex)
            {
                // A blank exception message falls back to the generic communication error;
                // otherwise the exception's own text is shown.
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    ToolDialog.ShowInfo(ex.Message);
                }
            }
            IsBusy = false;
        }

        private string ValidateInput()
        {
            string notice = "";
            // {1, 100} is the allowed length range. Checks run in order and stop at the first
            // failure: name, then, only when encrypted, code (1–100), password (6–12) and
            // confirmation (6–12).
            notice = ValidateHelper.ValidateStringLength(TaskModel.Name, "档案名称", new int[] { 1, 100 }, true);
            if (notice.Length > 0)
            {
                return notice;
            }
            if (TaskModel.IsEncryption)
            {
                notice = ValidateHelper.ValidateStringLength(TaskModel.Code, "代号", new int[] { 1, 100 }, true);
                if (notice.Length > 0)
                {
                    return notice;
                }
                notice = ValidateHelper.ValidateStringLength(TaskModel.Password, "密码", new int[] { 6, 12 }, true);
                if (notice.Length > 0)
                {
                    return notice;
                }
                notice = ValidateHelper.ValidateStringLength(TaskModel.Password2, "确认密码", new int[] { 6, 12 }, true);
                if (notice.Length > 0)
                {
                    return notice;
                }
                // Ordinal, case-sensitive comparison. For example, "abc123" and "ABC123" both pass
                // the 6–12 length checks and then fail here.
                if (!TaskModel.Password.Equals(TaskModel.Password2))
                {
                    notice = "两次输入的密码不一致！";
                    return notice;
                }
            }
            return notice;
        }
        /// <summary>
        /// 取消操作
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes without calling ConfirmComplated. Because edits were made on the copy, the
            // caller's archive stays unchanged.
            this.Windowbase.Close();
        }

        private void SwitchEncryptionCommandExecute(object obj)
        {
            // With a validity date of 0, encryption is forced off and the purchase window opens
            // instead; the height is not changed.
            if (SystemContext.Product.ValidityDate == 0)
            {
                TaskModel.IsEncryption = false;
                NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://PurchaseInfoViewModel"));
            }
            else
            {
                // Reads IsEncryption as it stands when the command runs: true gives 400, false
                // gives 220.
                this.Height = TaskModel.IsEncryption ? 400 : 220;
            }
        }
        #endregion
    }
}
