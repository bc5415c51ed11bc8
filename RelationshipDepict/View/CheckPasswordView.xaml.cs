/*
 * Asks for an archive's password before the caller proceeds. The view focuses its password box
 * whenever the box's visibility changes. The view model gets the archive under "data" as the same
 * object the caller holds, not a copy. Initialized clears that object's Password, so only what the
 * user types is checked. Confirm sends the archive's Id and the typed password to CheckPassword. A
 * true result goes to ConfirmComplated, and a false one shows an incorrect-password message.
 * "Forgot password" opens the reset window with the same Type and archive, then closes this
 * window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Controls;
using RelationshipDepict;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 调查档案检验密码
    /// </summary>
    public partial class CheckPasswordView : UserControl
    {
        public CheckPasswordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires on both show and hide, and requests focus each time, so the user can type without
        /// clicking the box first.
        /// </summary>
        private void txtPassword_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((PasswordBox)sender).Focus();
        }
    }
 
    [RegisterViewModelUrlAttribute(typeof(CheckPasswordView), "CheckPasswordViewModel")]
    public class CheckPasswordViewModel : RsWindowBase
    {
        public Action<bool> ConfirmComplated;

        #region constructor
        public CheckPasswordViewModel()
            : base()
        {
            this.Width = 390;
            this.Height = 360;
            this.CancelCommand = new DelegateCommand(CancelExecute);
            this.ConfirmCommand = new DelegateCommand(ConfirmExecute);
            this.ForgetPasswordCommand = new DelegateCommand(ForgetPasswordCommandExecute);
        }
        #endregion
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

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

                // Unlike the add dialog, the archive is not copied, so changes made here, such as
                // the password clearing below, also reach the caller's object.
                if (param.ContainsKey("data"))
                {
                    if (param["data"] != null)
                    {
                        TaskModel = (TaskInfoModel)param["data"];
                    }
                }
            }
            if (TaskModel == null)
            {
                TaskModel = new TaskInfoModel();
            }
            // Name is reused as the prefix of the failure text in CheckPasswordComplated.
            this.Name = "档案密码校验";
        }

        public override void Initialized()
        {
            base.Initialized();
            // Runs after InitParm, so it also clears the password on the caller's archive object.
            TaskModel.Password = null;
        }
        #endregion
        #region command
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand ForgetPasswordCommand { get; set; }
        #endregion
        #region load data
        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="obj"></param>
        private void ConfirmExecute(object obj)
        {
            // No local validation happens; an empty or null password is sent to CheckPassword as
            // is.
            IsBusy = true;
            ProxyFactory.CreateAsyncProxy<bool>()
                            .BeginInvoke(() =>
                            {
                                return RelationshipDepictProxy.Instance.CheckPassword(TaskModel.Id, TaskModel.Password);
                            }
            , CheckPasswordComplated);
        }

        private void CheckPasswordComplated(IAsyncResult ar, ProxyAsync<bool>.AsyncTask fun)
        {
            try
            {
                var result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();

                // Only a true result reaches ConfirmComplated. This method does not close the
                // window in either case.
                if (result)
                {
                    ConfirmComplated?.Invoke(result);
                }
                else
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo("密码不正确！");
                    });
                }
            }
            catch (Exception ex)
            {
                // A blank message gets the generic communication error; otherwise the error is
                // shown with Name plus the failure suffix.
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, Name + "失败！");
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Forwards Type in the URI query and the archive as the extra argument to the reset window
        /// registered under "ResetPasswordViewModel", then closes this window.
        /// </summary>
        private void ForgetPasswordCommandExecute(object obj)
        {
            //打开重置密码界面
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ResetPasswordViewModel?type=" + this.Type), null, TaskModel);
            this.Windowbase.Close();
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        /// <param name="obj"></param>
        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
        #endregion
    }
}
