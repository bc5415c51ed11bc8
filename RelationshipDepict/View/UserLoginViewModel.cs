/*
 * Signs the user in when the view is initialized, then stores the session on the shared
 * SystemContext.User and finishes by confirming and closing the hosting window. WebApiClient.Login
 * gets a callback and the cancellation token. That callback runs these steps in order: read the
 * profile and photo, update or create SystemContext.User with the token under Data["LoginToken"],
 * raise the Login change, query the activation code for this machine, and post the machine's login
 * details. While sign-in is pending, UserToken's event supplies what the view shows through
 * ViewContent. Dispose cancels the token passed to Login.
 */
using System;
using Miverio.IA.Client.Common;
using System.IO;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Threading;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Controls;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Newtonsoft.Json;

namespace RelationshipDepict.View
{
    [RegisterViewModelUrlAttribute(typeof(UserLoginView))]
    public class UserLoginViewModel : HViewModelBase
    {
        private object _viewContent;
        // Cancelled when the view is disposed, so a sign-in still waiting for its redirect ends.
        private readonly CancellationTokenSource _loginCancellation = new CancellationTokenSource();
        /// <summary>
        /// Bound by the view. The setter always raises a change notification, even when the same
        /// object is assigned again.
        /// </summary>
        public object ViewContent
        {
            get { return _viewContent; }
            set
            {
                _viewContent = value;
                this.OnPropertyChanged(() => this.ViewContent);
            }
        }


        /// <summary>
        /// Every ViewContentChangedEvent from UserToken replaces ViewContent, which lets the
        /// sign-in flow decide what the login page displays.
        /// </summary>
        public UserLoginViewModel()
        {
            UserToken.ViewContentChangedEvent += UserToken_ViewContentChangedEvent;
        }

        private void UserToken_ViewContentChangedEvent(object obj)
        {
            ViewContent = obj;
        }

        /// <summary>
        /// The outer catch only sees exceptions thrown while starting Login. Failures inside the
        /// callback go to the inner catch, which also logs the token out.
        /// </summary>
        public override void Initialized()
        {
            try
            {
                WebApiClient.Login((logintoken, error) =>
                {
                    try
                    {
                        if (error != null)
                        {
                            // Rethrowing sends a reported login error through the same
                            // logout-and-report path as any later failure.
                            throw error;
                        }
                        // If the view was disposed while waiting, the callback stops here, before
                        // SystemContext is touched and without logging out.
                        if (this.DisposeState) return;
                        var userInfo = new Miverio.IA.Client.Common.AppUserInfo
                        {
                            UserAccount = logintoken.UserAccount,
                            Password = logintoken.Password,
                            AccessToken = logintoken.AccessToken,
                            UserName = "王警官",
                        };
                        // Clears whatever the sign-in flow was showing once a token has arrived.
                        ViewContent = null;
                        {
                            //获取个人信息
                            Dictionary<string, object> param = new Dictionary<string, object>();
                            Dictionary<string, string> header = new Dictionary<string, string>();
                            header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(logintoken.AccessToken));
                            // The profile comes back as a dynamic object. Its nickName and mobile
                            // replace the values set above, and picETag decides whether a photo is
                            // fetched.
                            var res = WebApiClient.Request<dynamic>("privilege/api/services/app/Account/GetUserInfoForPC", null, header, "");
                            userInfo.UserName = res.nickName;
                            userInfo.Phone = res.mobile;
                            var rtg = (string)res.picETag;
                            // The photo update writes straight to SystemContext.User and raises
                            // its own ChangeUserInfo notification, separate from the Login
                            // notification below.
                            UpdatePhoto(rtg, logintoken.AccessToken);


                        }
                        // An existing user object is updated field by field rather than replaced,
                        // so anything holding that reference sees the new session. LoginToken is
                        // overwritten if present and added otherwise.
                        if (SystemContext.User != null)
                        {
                            {

                                SystemContext.User.AccessToken = userInfo.AccessToken;
                                SystemContext.User.UserAccount = userInfo.UserAccount;
                                SystemContext.User.UserID = logintoken.UserId;
                                SystemContext.User.RefreshToken = logintoken.RefreshToken;
                                SystemContext.User.AccessTokenExpiration = logintoken.AccessTokenExpiration;
                                SystemContext.User.UserName = userInfo.UserName;
                                SystemContext.User.Phone = userInfo.Phone;
                                if (SystemContext.User.Data.ContainsKey("LoginToken"))
                                {
                                    SystemContext.User.Data["LoginToken"] = logintoken;
                                }
                                else
                                {
                                    SystemContext.User.Data.Add("LoginToken", logintoken);
                                }
                            }
                        }
                        else
                        {
                            // With no current user, the newly built record becomes the current
                            // user and its Data gets the token.
                            SystemContext.User = userInfo;

                            SystemContext.User.Data.Add("LoginToken", logintoken);
                        }
                        // Raised after the user is fully filled in, so listeners see the new token
                        // and account before the activation and machine requests run.
                        SystemContext.AppDataChanged(UserStatueExecuteEnum.Login);





                        {
                            var code = SystemContext.MachineCode;


                            {
                                Dictionary<string, object> param = new Dictionary<string, object>();
                                param.Add("machineCode", code);
                                param.Add("exchangeCode", "");
                                Dictionary<string, string> header = new Dictionary<string, string>();
                                header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(logintoken.AccessToken));
                                var res = WebApiClient.Request<dynamic>("Product/api/services/app/Product/GetActiveCode", param, header, "");

                                // Success is tested as the text "True". Any other value resets the
                                // activation info to an empty code.
                                if (res.success == "True")
                                {
                                    string ActiveCode = res.data;
                                    VerificationHelper.ActivateCode.UpdateActivateInfo(ActiveCode);
                                }
                                else
                                {
                                    VerificationHelper.ActivateCode.UpdateActivateInfo(string.Empty);
                                }
                            }

                            // The machine description goes to the server as a single JSON string
                            // in the machineInfoJSON parameter.
                            var machineInfo = new MachineInfo()
                            {
                                Id = "null",
                                Code = code,
                                ComputerName = ComputerInfo.Computer.ComputerName,
                                Name = ComputerInfo.Computer.DeviceName,
                                Type = ComputerInfo.Computer.DeviceType,
                                AccountID = "null"
                            };
                            Dictionary<string, object> param1 = new Dictionary<string, object>();
                            param1.Add("machineInfoJSON", JsonConvert.SerializeObject(machineInfo));
                            Dictionary<string, string> header1 = new Dictionary<string, string>();
                            header1.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(logintoken.AccessToken));
                            // The result of this request is not used, and the flow goes straight
                            // on to confirming the window.
                            WebApiClient.RequestAsync<string>("Product/api/services/app/Product/UpdateMachineLoginTime", param1, header1, null, "");
                        }
                        // The confirm command receives SystemContext.User. Both calls are
                        // null-conditional, so without a hosting window the login still completes
                        // silently.
                        Windowbase?.ConfirmCommand?.Execute(SystemContext.User);
                        Windowbase?.Close();
                    }
                    catch (Exception ex)
                    {
                        // Any failure after a token was issued logs that token out, and the
                        // message is shown only while the view is still alive.
                        WebApiClient.LogOut(logintoken);
                        if (!this.DisposeState) LoggerHelper.ShowCommunicationError(ex, "登录失败。");
                        
                    }
                }, _loginCancellation.Token);
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowCommunicationError(ex, "连接登录服务失败。");
            }
        }


        /// <summary>
        /// Only cancels the pending login, which the callback's DisposeState check backs up if it
        /// still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _loginCancellation.Cancel();
        }

        /// <summary>
        /// An empty tag clears Photo and PhotoTag. Otherwise the picture path is requested, the
        /// file is downloaded to a temp file, and that file is uploaded. Photo then holds the
        /// uploaded FileID, and PhotoTag holds the tag.
        /// </summary>
        private void UpdatePhoto(string pictag, string token)
        {
            if (String.IsNullOrEmpty(pictag))
            {
                SystemContext.User.Photo = null;
                SystemContext.User.PhotoTag = null;
                SystemContext.AppDataChanged(UserStatueExecuteEnum.ChangeUserInfo);
                return;
            }
            try
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(token));
                var photoPath = WebApiClient.Request<string>("privilege/api/services/app/Account/GetUserPicInfo", null, header, "");
                // GetTempFileName creates an empty file on disk and returns its path. This happens
                // before the check below, so the file exists even when no path comes back.
                var fileName = Path.GetTempFileName();

                if (!string.IsNullOrEmpty(photoPath))
                {
                    WebApiClient.DownFile(photoPath, fileName,null, (cannel, error) =>
                    {
                        // A cancelled download ends quietly, leaving the previous photo in place.
                        if (cannel) return;
                        if (error != null)
                        {
                            LoggerHelper.LogLocalError(error);
                            return;
                        }
                        // The callback runs after the upload, so Photo stores the attachment's
                        // FileID rather than the local temp path.
                        NewAttachHelper.BeginUploadFileRetrunFullName(fileName, (dto, d, a, isUsed) =>
                        {
                            SystemContext.User.Photo = dto.FileID;
                            SystemContext.User.PhotoTag = pictag;
                            SystemContext.AppDataChanged(UserStatueExecuteEnum.ChangeUserInfo);
                        }).ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                            {
                                LoggerHelper.LogLocalError(t.Exception ?? new Exception("上传图片未知错误!"));
                            }
                        });
                        });
                }
            }
            catch (Exception ex)
            {
                // Errors from the path request or the download setup are logged here, and the
                // login that called this method carries on.
                ExceptionHelper.CatchAndLog(ex);
            }
        }
    }
}
