/*
 * Lets the user set a new archive password after entering the super password. The archive arrives
 * under "data" by reference. Initialized sets SysSuperPassword and clears Password and Password2
 * on that shared object. Confirm runs ValidateInput first. If every check passes, it calls
 * UpdatePassword with the archive Id and the new password through an async proxy.
 * UpdatePasswordComplated then moves to the UI thread, and either reports success and closes the
 * window or shows the Name-based failure text. Note that the new-password range here is 6–20,
 * while the add dialog allows 6–12.
 */
using System;
using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;
using RelationshipDepict;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 调查档案重设密码
    /// </summary>
    public partial class ResetPasswordView : UserControl
    {
        public ResetPasswordView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Registered under "ResetPasswordViewModel", the key in the URI that CheckPasswordViewModel's
    /// forgot-password command opens.
    /// </summary>
    [RegisterViewModelUrlAttribute(typeof(ResetPasswordView), "ResetPasswordViewModel")]
    public class ResetPasswordViewModel : RsWindowBase
    {
        #region constructor
        public ResetPasswordViewModel()
            : base()
        {
            this.Width = 380;
            this.Height = 330;
            this.CancelCommand = new DelegateCommand(CancelExecute);
            this.ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }
        #endregion
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 系统超级密码
        /// </summary>
        public string SysSuperPassword { get; set; }

        private string _SuperPassword;
        /// <summary>
        /// 超级密码
        /// </summary>
        public string SuperPassword
        {
            get { return _SuperPassword; }
            set
            {
                _SuperPassword = value;
                OnPropertyChanged("SuperPassword");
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
        #region 方法重载

        public override void InitParm(System.Collections.Generic.Dictionary<string, Object> param = null)
        {
            if (param != null)
            {
                if (param["type"] != null)
                {
                    Type = param["type"].ToString();
                }

                if (param.ContainsKey("data"))
                {
                    if (param["data"] != null)
                    {
                        // The caller's archive object is used directly, so clearing the password
                        // fields in Initialized also affects the caller.
                        TaskModel = (TaskInfoModel)param["data"];
                    }
                }
            }
            if (TaskModel == null)
            {
                TaskModel = new TaskInfoModel();
            }
            this.Name = "重设密码";
        }

        public override void Initialized()
        {
            base.Initialized();
            SysSuperPassword = "SUPER_PASSWORD_PLACEHOLDER";
            // Both fields start empty, so the user must type the new password twice.
            TaskModel.Password = null;
            TaskModel.Password2 = null;
        }
        #endregion
        #region command
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        #endregion
        #region load data
        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            try
            {
                // Busy is raised before validation, which is why the validation-failure branch
                // must lower it again before returning.
                IsBusy = true;               
                string notice = ValidateInput();
                if (notice.Length > 0)
                {
                    ToolDialog.ShowInfo(notice);
                    IsBusy = false;
                    return;
                }
                ProxyFactory.CreateAsyncProxy<bool>()
                                .BeginInvoke(() =>
                                {
                                    // Sends only the Id and the new password; the super password
                                    // is checked locally in ValidateInput and is not sent.
                                    return RelationshipDepictProxy.Instance.UpdatePassword(TaskModel.Id, TaskModel.Password);
                                }
                , UpdatePasswordComplated);
            }
            catch (Exception)
            {
            }
           
        }

        private void UpdatePasswordComplated(IAsyncResult ar, ProxyAsync<bool>.AsyncTask fun)
        {
            try
            {
                var result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                // The whole result is handled on the UI thread: true shows the success message and
                // then closes the window, false leaves the window open with the failure text.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    if (result)
                    {
                        ToolDialog.ShowInfo("重设密码成功！");
                        this.Windowbase.Close();
                    }
                    else
                    {
                        ToolDialog.ShowInfo(Name + "失败！");
                    }
                });
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, Name + "失败！");
                }
            }
            // Reached after both the success path and the catch, so the busy state never stays
            // raised after the call completes.
            IsBusy = false;
        }

        private void OpenArchive(string taskID)
        {
            //记录时间
            ProxyFactory.CreateAsyncProxy<bool>()
                          .BeginInvoke(() =>
                          {
                              return RelationshipDepictProxy.Instance.UpdateOpenTime(taskID);
                          }
             , null);
            //打开档案
            ViewModelBase.InvokeOnUIThread(() =>
            {
                Parent.NavigationService.Navigate(new Uri("tortavio://analysis/diagram?taskid=" + taskID), "FullContent", null, null);
            });
        }

        private string ValidateInput()
        {
            string notice = "";
            // The super password is required and must be 1–40 characters. Checks stop at the first
            // failure, so a wrong super password is reported before any new-password problem.
            notice = ValidateHelper.ValidateStringLength(SuperPassword, "超级密码", new int[] { 1, 40 }, true);
            if (notice.Length > 0)
            {
                return notice;
            }
            // Ordinal, case-sensitive comparison with the value Initialized assigned to
            // SysSuperPassword.
            if (!SysSuperPassword.Equals(SuperPassword))
            {
                notice = "超级密码不正确!";
                return notice;
            }
            // Both entries must be 6–20 characters. For example, "abcdef" and "abcdeg" pass both
            // length checks and then fail the equality check below.
            notice = ValidateHelper.ValidateStringLength(TaskModel.Password, "密码", new int[] { 6, 20 }, true);
            if (notice.Length > 0)
            {
                return notice;
            }
            notice = ValidateHelper.ValidateStringLength(TaskModel.Password2, "确认密码", new int[] { 6, 20 }, true);
            if (notice.Length > 0)
            {
                return notice;
            }
            if (!TaskModel.Password.Equals(TaskModel.Password2))
            {
                notice = "两次输入的密码不一致！";
                return notice;
            }
            return notice;
        }
        /// <summary>
        /// 取消操作
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            // Closes without calling UpdatePassword, but Password and Password2 stay cleared on
            // the shared archive from Initialized.
            this.Windowbase.Close();
        }
        #endregion
    }
}
