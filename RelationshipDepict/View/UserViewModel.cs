/*
 * Keeps the signed-in user's profile, login state and product licence status in sync between the
 * bindable properties, the shared SystemContext and a binary file in the per-user app data folder.
 * The constructor wires the commands and subscribes to SystemContext.AppDataChangedEvent, then
 * Init loads the saved UserInfo on a background task. Once loading finishes, a continuation
 * records client usage, refreshes login and machine data and the avatar from the server, starts
 * the template download and community message managers, and compares the server's current version
 * with the installed one. Every SystemContext change event updates the properties and rewrites the
 * file, under a lock shared with the reader. Commands open navigation windows or web pages, upload
 * a new avatar and log out.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.WebApiClient;
using Miverio.IA.WebApiClient.Model;
using Newtonsoft.Json;
using RelationshipDepict.Controls;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 登录用户视图模型
    /// </summary>
    public class UserViewModel : HViewModelBase
    {
        #region Property

        /// <summary>
        /// 用户数据文件名
        /// </summary>
        private const string dataPath = "user.data";

        /// <summary>
        /// 图片绑定源
        /// </summary>
        private ImageSource photo;

        /// <summary>
        /// 用户名
        /// </summary>
        private string userName;

        /// <summary>
        /// 电话号码
        /// </summary>
        private string phone;

        /// <summary>
        /// 是否保持打开状态
        /// </summary>
        private bool staysOpen;

        /// <summary>
        /// 设置按钮可见性
        /// </summary>
        private Visibility visibility;

        /// <summary>
        /// 存储用户登录状态数据
        /// </summary>
        private AppUserInfo userLogin;

        /// <summary>
        /// 是否已经登录
        /// </summary>
        private bool isLogin;

        /// <summary>
        /// 添加文件命令
        /// </summary>
        public ICommand AddFileCommand { get; set; }

        /// <summary>
        /// 修改用户信息命令
        /// </summary>
        public ICommand UpdateUserInfoCommand { get; set; }

        /// <summary>
        /// Set to true by the UserName setter, by picking an avatar and by every SystemContext
        /// change event. It is cleared after the initial load and when UpdateUserInfoCommandExecute
        /// runs, so that command only saves when something changed since then.
        /// </summary>
        private bool IsChanged { get; set; }

        /// <summary>
        /// 图片绑定源
        /// </summary>
        public ImageSource Photo
        {
            get { return photo; }
            set
            {
                photo = value;
                // Only Photo is notified; the saved UserInfo.PhotoId is updated separately through
                // the PhotoChange event.
                OnPropertyChanged(() => Photo);
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                // Any assignment counts as a change, even the same name, so loading the file or a
                // server sync also sets IsChanged.
                IsChanged = true;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// 手机
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                OnPropertyChanged(() => Phone);
            }
        }

        /// <summary>
        /// 是否保持打开状态
        /// </summary>
        public bool StaysOpen
        {
            get { return staysOpen; }
            set
            {
                staysOpen = value;
                OnPropertyChanged(() => StaysOpen);
            }
        }

        /// <summary>
        /// 设置按钮可见性
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                OnPropertyChanged(() => Visibility);
            }
        }

        /// <summary>
        /// 获取或设置用户信息
        /// </summary>
        public UserInfo User { get; private set; }

        /// <summary>
        /// 获取或设置用户登录状态数据
        /// </summary>
        public AppUserInfo UserLogin
        {
            get { return userLogin; }
            set
            {
                userLogin = value;
                OnPropertyChanged(() => UserLogin);
            }
        }

        /// <summary>
        /// 获取或设置是否已经登录
        /// </summary>
        public bool IsLogin
        {
            get { return isLogin; }
            set
            {
                isLogin = value;
                OnPropertyChanged(() => IsLogin);
            }
        }

        /// <summary>
        /// Starts true, so the user counts as being on the top edition until Init's version check
        /// sets it to false; nothing in this class sets it back to true.
        /// </summary>
        private bool isMaxVersion = true;

        /// <summary>
        /// 当前用户是否是当前版本的最高版本，高级版，专业版（除企业版）
        /// </summary>
        public bool IsMaxVersion
        {
            get => isMaxVersion;
            set
            {
                isMaxVersion = value;
                OnPropertyChanged(() => IsMaxVersion);
                // Subscribers are told the new value on every assignment, even when it equals the
                // old one.
                GetNewVersionCallbackEvent?.Invoke(value);
            }
        }

        /// <summary>
        /// Holds the default edition text until Init copies SystemContext.Product.VersionType into
        /// it.
        /// </summary>
        private string _versionType = "专业版";

        /// <summary>
        /// 版本类型
        /// </summary>
        public string VersionType
        {
            get => _versionType;
            set
            {
                _versionType = value;
                OnPropertyChanged(nameof(VersionType));
            }
        }

        /// <summary>
        /// 版本显示
        /// </summary>
        public string Version
        {
            get
            {

                // Because of the null-conditional, a missing Product makes the lifted comparison
                // false and the trial text is shown; a positive ValidityDate shows ValidityTime as
                // yyyy-MM-dd followed by the expiry word.
                if (SystemContext.Product?.ValidityDate > 0)
                    return string.Format("{0}到期", SystemContext.Product.ValidityTime?.ToString("yyyy-MM-dd"));
                else
                    return "试用版本";
            }
            // The assigned value is ignored; assigning anything only makes bindings re-read
            // Version and IsValidity.
            set
            {
                OnPropertyChanged(() => Version);
                OnPropertyChanged(() => IsValidity);
            }
        }


        /// <summary>
        /// 是否有效（是否授权）
        /// </summary>
        public bool IsValidity
        {
            get
            {

                // Uses the same test as Version, so IsValidity is true exactly when Version shows
                // an expiry date rather than the trial text.
                if (SystemContext.Product?.ValidityDate > 0)
                {
                    return true;
                }
                return false;
            }
            // The value is discarded, and assigning only raises a refresh notification.
            set
            {
                OnPropertyChanged(() => IsValidity);
            }
        }

        /// <summary>
        /// 个人信息页面地址
        /// </summary>
        public string UserInfoAddress { get; set; }

        /// <summary>
        /// 产品购买页面地址
        /// </summary>
        public string BuyProductAddress { get; set; }

        /// <summary>
        /// 反馈页面地址
        /// </summary>
        public string FeedbackAddress { get; set; }

        #endregion Property

        #region Event

        /// <summary>
        /// 获取到新版本回调  参数表示是否是高级版等
        /// </summary>
        public event Action<bool> GetNewVersionCallbackEvent;

        #endregion Event

        #region Member

        /// <summary>
        /// Ends with a path separator, because ReadData and WriteData build the file path by plain
        /// string concatenation with dataPath.
        /// </summary>
        private static readonly string appDataDir = Path.Combine(Miverio.IA.Client.Common.AppContext.UserAppDataPath, "ThinkTool\\");
        /// <summary>
        /// Static, so every UserViewModel instance reads and writes the user data file under the
        /// same lock.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// 官网地址
        /// </summary>
        private string mainAddress = ApplicationSettingsFactory.GetApplicationSettings().MainWebSite;

        #endregion

        #region 代码

        #region 构造函数

        /// <summary>
        /// The subscription comes before Init so that events raised during startup, such as
        /// PhotoChange from UpdatePhoto, already reach this view model and get saved.
        /// </summary>
        public UserViewModel()
        {
            AddFileCommand = new DelegateCommand(AddFileCommandExecute);
            UpdateUserInfoCommand = new DelegateCommand(UpdateUserInfoCommandExecute);
            OpenProductInfoCommand = new DelegateCommand(OpenProductInfoCommandExecute);
            OpenVersionInfoCommand = new DelegateCommand(OpenVersionInfoCommandExecute);
            OpenProductWebsiteCommand = new DelegateCommand(OpenProductWebsiteCommandExecute);
            LoginCommand = new DelegateCommand(LoginCommandExecute);
            UnLoginCommand = new DelegateCommand(UnLoginCommandExecute);
            User = new UserInfo();
            OpenPurchaseInfoCommand = new DelegateCommand(OpenPurchaseInfoCommandExecute);
            EditUserInfoInfoCommand = new DelegateCommand(EditUserInfoInfoCommandExecute);
            EditFeedbackInfoCommand = new DelegateCommand(EditFeedbackInfoCommandExecute);

            SystemContext.AppDataChangedEvent += AppDataChangedEvent;

            Init();
        }

        /// <summary>
        /// Starts at construction time, so an edit-info click in the same second-of-minute as
        /// construction is ignored by EditUserInfoInfoCommandExecute.
        /// </summary>
        public DateTime ClickTime { get; set; } = DateTime.Now;

        #endregion 构造函数

        #region Method

        #region 事件

        /// <summary>
        /// Maps each SystemContext change onto the bound properties and the local UserInfo.
        /// Whatever the case, including values not listed, User is written to disk and IsChanged is
        /// set afterwards.
        /// </summary>
        private void AppDataChangedEvent(UserStatueExecuteEnum @enum)
        {
            switch (@enum)
            {

                case UserStatueExecuteEnum.ProductChanged:
                    // nameof yields just "Version", so this notifies this class's Version
                    // property, and the licence text refreshes.
                    OnPropertyChanged(nameof(SystemContext.Product.Version));
                    OnPropertyChanged(() => IsValidity);
                    break;
                case UserStatueExecuteEnum.Login:
                case UserStatueExecuteEnum.AccessTokenChanged:
                    // A Login or token event without a token is ignored here, but the user file is
                    // still rewritten below.
                    if (!string.IsNullOrEmpty(SystemContext.User.AccessToken))
                    {
                        UserLogin = SystemContext.User;
                        UserName = UserLogin.UserName;
                        Phone = UserLogin.Phone;
                        // Copying the values into User makes the WriteData call after the switch
                        // persist the new login, name and phone.
                        User.Login = UserLogin;
                        User.Name = UserName;
                        User.Phone = Phone;
                        IsLogin = true;
                        OnPropertyChanged(() => Version);
                        OnPropertyChanged(() => IsValidity);
                    }
                    break;

                case UserStatueExecuteEnum.UserNameChanged:
                    UserLogin = SystemContext.User;
                    break;

                case UserStatueExecuteEnum.LoginOut:
                    // UserLogin is re-read from SystemContext.User rather than cleared, so the
                    // bindings show whatever state logout left there.
                    IsLogin = false;
                    UserLogin = SystemContext.User;
                    User.Login = UserLogin;
                    OnPropertyChanged(() => Version);
                    OnPropertyChanged(() => IsValidity);
                    break;

                case UserStatueExecuteEnum.PhotoChange:
                    // PhotoChange is raised after SystemContext.User.Photo is set (by UpdatePhoto
                    // or AddFileCommandExecute); copying it here lets LoadUserImage show it and
                    // WriteData save it.
                    User.PhotoId = SystemContext.User.Photo;
                    User.PhotoTag = SystemContext.User.PhotoTag;
                    LoadUserImage();
                    break;

                case UserStatueExecuteEnum.LimitsChanged:

                    OnPropertyChanged(nameof(SystemContext.Product.Version));

                    OnPropertyChanged(() => IsValidity);
                    break;

                case UserStatueExecuteEnum.LimitTypeChange:

                    OnPropertyChanged(nameof(SystemContext.Product.Version));

                    OnPropertyChanged(() => IsValidity);
                    break;
            }
            WriteData(User);
            this.IsChanged = true;
        }

        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Both handlers are attached before the managers are started further down, so
            // completion results produced right after start are not missed.
            downloadManager.AllFinishAct += HandleReceiveData;
            communityMsgManager.AllFinishAct += HandleCommunityRemind;

            // ReadData runs off the UI thread; the continuation runs only after it finishes, so
            // User and SystemContext.User are loaded before InitUserView and the server calls read
            // them.
            Task.Run(() =>
            {
                ReadData();

                // ReadData goes through the UserName setter, which marks the model changed;
                // resetting here keeps loaded values from counting as user edits.
                IsChanged = false;
            }).ContinueWith(result =>
            {
                try
                {
                    InitUserView();

                    #region 免费版次数版本监控客户端记录

                    // Taken from the product before building the usage record, so the record and
                    // the bound VersionType show the same edition.
                    VersionType = SystemContext.Product.VersionType;

                    //客户端使用记录
                    var ip = ComputerInfo.Computer.GetInternalIP();

                    // AccountID is sent as an empty string when there is no access token, so
                    // anonymous launches are recorded without a user id.
                    var clientUseInfo = new ClientUseDto()
                    {
                        AccountID = string.IsNullOrEmpty(User?.Login?.AccessToken) ? "" : User?.Login?.UserID,
                        IpV4 = ip?.MapToIPv4().ToString(),
                        IpV6 = ip?.MapToIPv6().ToString(),
                        ProductCode = SystemContext.Product.ProductId,
                        ClientVersion = SystemContext.Product.InstalledVersion.ToString(),
                        ComputerName = ComputerInfo.Computer.ComputerName,
                        SystemVersion = ComputerInfo.Computer.GetWindowVersion(),
                        MachineCode = SystemContext.MachineCode,
                        ClientState = SystemContext.Product.ValidityDate > 0 ? "1" : "0",
                        OperaType = "open",
                        VersionType = VersionType
                    };
                    // Set outside the initializer, after the other fields.
                    clientUseInfo.Version = SystemContext.Product.Version;

                    Task.Run(() =>
                    {
                        // The post runs on its own task and its result is not observed, so a
                        // failure here does not stop the steps below.
                        WebApiClient.PostAsync<bool>("Common/api/services/app/ClientStatistics/RecordClientInfo", null, clientUseInfo, null);
                    });
                    #endregion

                    // Runs only with a stored token: first the server login status is refreshed,
                    // then the machine's last login time, then the profile and avatar sync.
                    RefreshUserLogin();
                    RefreshMachineLoginTime();
                    GetNewUserStatu();

                    #region 下载模板逻辑

                    #region 获取下载数据

                    // These parameters are passed to the GetCurrentVersion request below.
                    var pParams = new Dictionary<string, object>
                    {
                                      { "productId",  SystemContext.Product.ProductId},
                                      { "type", "1"},
                                      { "systemDigit", "1"}
                    };
                    // Starts template downloading and community message polling; their results
                    // come back through HandleReceiveData and HandleCommunityRemind.
                    TemplateDownloadStart();
                    communityMsgManager.Start();

                    #endregion

                    #endregion
                    #region 获取新版本的最新版本号

                    // The response is read dynamically; if data or version is missing, the access
                    // throws and the catch below shows the error.
                    dynamic version = WebApiClient.Request<dynamic>("Product/api/services/app/Product/GetCurrentVersion", pParams);
                    // IsMaxVersion becomes false only when the server version parses, is higher
                    // than the installed one and the product edition is the personal one. For
                    // example, with 2.1.0 on the server and 2.0.5 installed on the personal
                    // edition the property turns false; an unparsable string changes nothing.
                    if (System.Version.TryParse((string)version.data.version, out var ver))
                    {
                        if (ver > SystemContext.Product.InstalledVersion && (string)SystemContext.Product.VersionType == "个人版" && (string)SystemContext.Product.VersionType == "个人版")
                        {
                            IsMaxVersion = false;
                        }
                    }

                    #endregion

                }
                catch (Exception ex)
                {
                    // Any failure in the startup sequence is shown and stops the steps after it;
                    // ReadData's results are kept.
                    LoggerHelper.ShowLocalError(ex);
                }

            });
        }

        #region 刷新登录状态
        /// <summary>
        /// Tells the server the stored login is still in use; the response is ignored and errors
        /// are only logged.
        /// </summary>
        private void RefreshUserLogin()
        {
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                var parems = new Dictionary<string, object>();
                var headers = new Dictionary<string, string>();
                // AuthenticationHeader.CreateAuthenticationHeader builds the Authorization header
                // value from the stored access token; the other authenticated calls here send the
                // same kind of header.
                headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(User.Login.AccessToken));
                try
                {
                    WebApiClient.Post<object>("privilege/api/services/app/Account/RefreshLoginStatue", null, null, headers);
                }
                catch (Exception ex)
                {
                    LoggerHelper.ShowLocalError(ex);
                }
            }
        }
        #endregion

        #region 修改最后登录时间
        /// <summary>
        /// Reports this machine's code, names and device type to the server as JSON under the
        /// machineInfoJSON key, only when a token is stored.
        /// </summary>
        private void RefreshMachineLoginTime()
        {
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                var machineCode = SystemContext.MachineCode;
                var machineInfo = new MachineInfo()
                {
                    Id = "null",
                    Code = machineCode,
                    ComputerName = ComputerInfo.Computer.ComputerName,
                    Name = ComputerInfo.Computer.DeviceName,
                    Type = ComputerInfo.Computer.DeviceType,
                    AccountID = "null",
                };

                Dictionary<string, object> parm = new Dictionary<string, object>();
                parm.Add("machineInfoJSON", JsonConvert.SerializeObject(machineInfo));

                var headers = new Dictionary<string, string>();
                headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(User?.Login?.AccessToken));

                // The asynchronous request is started without being awaited, so its result and any
                // error are not seen here.
                WebApiClient.RequestAsync<string>("Product/api/services/app/Product/UpdateMachineLoginTime", parm, headers);
            }
        }
        #endregion

        #region 获取最新缓存的用户信息
        /// <summary>
        /// 获取最新缓存的用户信息
        /// </summary>
        private void GetNewUserStatu()
        {
            if (!string.IsNullOrEmpty(User?.Login?.AccessToken))
            {
                var parems = new Dictionary<string, object>();
                var headers = new Dictionary<string, string>();
                headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(User.Login.AccessToken));
                try
                {
                    dynamic data = WebApiClient.Request<dynamic>("privilege/api/services/app/Account/GetUserInfoForPC", null, headers);
                    #region 同步个人中心信息

                    // Both User and the bound properties are set: User is what WriteData saves,
                    // the properties are what the view shows.
                    User.Name = data.nickName;
                    UserName = data.nickName;
                    User.Phone = data.mobile;
                    Phone = data.mobile;
                    User.PhotoTag = data.picETag;

                    // Always called after a successful profile fetch, even when the tag did not
                    // change.
                    UpdatePhoto(User.PhotoTag, User.Login.AccessToken);

                    #endregion
                }
                catch (Exception ex)
                {
                    LoggerHelper.ShowLocalError(ex);
                }
            }
        }
        #endregion

        #region 修改头像
        /// <summary>
        /// Turns the server's avatar into a locally uploaded file id. An empty tag clears the
        /// photo; otherwise the avatar URL is fetched, the image is downloaded to a temp file, that
        /// file is uploaded, and the returned FileID and tag are stored and announced.
        /// </summary>
        private void UpdatePhoto(string pictag, string token)
        {
            if (string.IsNullOrEmpty(pictag))
            {
                SystemContext.User.Photo = null;
                SystemContext.User.PhotoTag = null;
                // Raising PhotoChange sends the cleared values through AppDataChangedEvent, which
                // sets Photo to null and saves the file.
                SystemContext.AppDataChanged(UserStatueExecuteEnum.PhotoChange);
                return;
            }
            var headers = new Dictionary<string, string>();
            headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(token));
            // If the server returns no URL, nothing is downloaded and the current photo stays.
            string photoUrl = WebApiClient.Request<string>("privilege/api/services/app/Account/GetUserPicInfo", null, headers);
            var fileName = Path.GetTempFileName();

            if (!string.IsNullOrEmpty(photoUrl))
            {

                WebApiClient.DownFile(photoUrl, fileName, null, (cannel, error) =>
                  {
                      // A cancelled download ends silently; a failed one is only logged, and the
                      // stored photo is kept in both cases.
                      if (cannel)
                      {
                          return;
                      }
                      if (error != null)
                      {
                          LoggerHelper.LogLocalError(error);
                          return;
                      }
                      // The callback stores the tag passed in, not a new one, so the saved tag
                      // matches the server's picture that was downloaded.
                      NewAttachHelper.BeginUploadFileRetrunFullName(fileName, (dto, e, a, isUsed) =>
                            {
                                SystemContext.User.Photo = dto.FileID;
                                SystemContext.User.PhotoTag = pictag;
                                SystemContext.AppDataChanged(UserStatueExecuteEnum.PhotoChange);
                            }).ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    // A faulted task without an exception object still gets a
                                    // fallback exception logged.
                                    LoggerHelper.LogLocalError(t.Exception ?? new Exception("上传图片未知错误!"));
                                }
                            });

                  });
            }

        }
        #endregion

        /// <summary>
        /// Sets IsLogin only when a stored token exists and its expiration is known and still in
        /// the future; an expired token or a missing expiration leaves IsLogin unchanged.
        /// </summary>
        private void InitUserView()
        {
            if (User != null && User.Login != null && !string.IsNullOrEmpty(User.Login.AccessToken))
            {
                if (User.Login.AccessTokenExpiration.HasValue)
                {
                    if (User.Login.AccessTokenExpiration.Value > DateTime.Now)
                    {
                        IsLogin = true;
                    }
                }
            }
        }

        /// <summary>
        /// Photo is set from the download callback when the image arrives; with no PhotoId it is
        /// cleared at once.
        /// </summary>
        private void LoadUserImage()
        {
            if (User?.PhotoId?.Length > 0)
            {
                DownLoadImageHelper.DownLoad(User.PhotoId, (img) =>
                {
                    Photo = img;
                });
            }
            else
            {
                Photo = null;
            }
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        private void ReadData()
        {
            // Loads the saved UserInfo and makes its Login the shared SystemContext.User. Any read
            // or deserialization error is logged without a dialog, leaving User as the empty
            // instance from the constructor.
            try
            {
                // Shares the static lock with WriteData, so a save from an event cannot overlap
                // this read.
                Monitor.Enter(lockObj);

                string filePath = appDataDir + dataPath;
                if (File.Exists(filePath))
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        BinaryFormatter serializer = new BinaryFormatter();
                        object obj = serializer.Deserialize(fs);
                        // The bound properties are filled from the file before LoadUserImage,
                        // which needs User.PhotoId.
                        User = obj as UserInfo;

                        UserName = User?.Name;
                        Phone = User?.Phone;
                        LoadUserImage();

                        fs.Close();
                        fs.Dispose();
                    }
                }
                else
                {
                    // With no saved file, a blank UserInfo is used, and so a fresh AppUserInfo
                    // below.
                    User = new UserInfo();
                }

                // When the file has a Login, SystemContext.User is that same object, so later
                // changes to SystemContext.User are also in User.Login when WriteData saves it.
                SystemContext.User = User.Login == null ? new AppUserInfo() : User.Login;
                // The commands call Data.TryGetValue on SystemContext.User, so Data is made
                // non-null here.
                if (SystemContext.User.Data == null)
                {
                    SystemContext.User.Data = new Dictionary<string, object>();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "初始化用户信息", false);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }
        #endregion

        /// <summary>
        /// 写配置文件
        /// </summary>
        private void WriteData(UserInfo user)
        {
            try
            {
                Monitor.Enter(lockObj);

                #region create

                // The folder may not exist on first use, and opening the file there would fail
                // without it.
                if (!Directory.Exists(appDataDir))
                {
                    Directory.CreateDirectory(appDataDir);
                }

                #endregion create

                #region stream

                string pPath = appDataDir + dataPath;
                using (FileStream fs2 = new FileStream(pPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(fs2, user);
                    fs2.Close();
                    fs2.Dispose();
                }

                #endregion stream
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "初始化用户信息", false);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }
        #endregion

        /// <summary>
        /// 修改用户信息命令
        /// </summary>
        /// <param name="obj">参数</param>
        private void UpdateUserInfoCommandExecute(object obj)
        {
            // Nothing is saved unless a name change, avatar pick or SystemContext event happened
            // since the last save.
            if (!IsChanged) return;
            if (User != null)
            {
                User.Name = UserName;
                User.Phone = Phone;
            }
            // Cleared before the background save, so a second invocation while the save is running
            // returns early instead of queuing another write.
            IsChanged = false;

            // The save runs through an asynchronous proxy so the caller's thread does not wait on
            // file I/O; the returned 1 only fills the proxy's int result.
            ProxyFactory.CreateAsyncProxy<int>().BeginInvoke(() =>
            {
                WriteData(User);
                // Only when no shared user exists is one built from the saved name and photo; an
                // existing SystemContext.User is left as it is.
                if (SystemContext.User == null)
                {
                    SystemContext.User = new AppUserInfo()
                    {
                        UserName = User.Name,
                        PhotoTag = User.PhotoTag,
                        Photo = User.PhotoId
                    };
                }
                return 1;
            });
        }

        /// <summary>
        /// 添加文件命令
        /// </summary>
        /// <param name="obj">参数</param>
        private void AddFileCommandExecute(object obj)
        {
            try
            {
                // StaysOpen and Visibility are changed while the file dialog is open, and the
                // finally block restores them whatever happens, including the early returns.
                StaysOpen = true;
                Visibility = Visibility.Collapsed;

                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = "图片支持|*.jpg;*.jpeg;*.png;*.bmp;*.tiff";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    IsChanged = true;
                    string path = openFileDialog.FileName;
                    string name = openFileDialog.SafeFileName;
                    var fileInfo = new FileInfo(path);
                    if (fileInfo != null)
                    {
                        // Files of 0 bytes and files over 1,048,576 bytes are rejected with a
                        // message; a file of exactly 1,048,576 bytes passes, one of 1,048,577
                        // bytes is refused.
                        if (fileInfo.Length == 0)
                        {
                            TORTAVIOMessageBox.Show("提示", "不能上传空照片!");
                            return;
                        }
                        else if (fileInfo.Length > 1024 * 1024)
                        {
                            TORTAVIOMessageBox.Show("提示", "图片大小不能超过1M!");
                            return;
                        }
                    }

                    // The upload is started and not awaited, so the finally block runs while it is
                    // still in progress.
                    NewAttachHelper.BeginUploadFileRetrunFullName(path, (dto, e, a, isUsed) =>
                     {
                         ViewModelBase.InvokeOnUIThread(() =>
                         {
                             // An upload without a FileID changes nothing.
                             if (string.IsNullOrEmpty(dto.FileID)) return;
                             SystemContext.User.Photo = dto.FileID;
                             // A picture picked locally has no server tag, so the tag is cleared;
                             // PhotoChange then loads the new image and saves the file through
                             // AppDataChangedEvent.
                             SystemContext.User.PhotoTag = null;
                             SystemContext.AppDataChanged(UserStatueExecuteEnum.PhotoChange);
                         });
                     }).ContinueWith(t =>
                     {
                         if (t.IsFaulted)
                         {
                             LoggerHelper.LogLocalError(t.Exception ?? new Exception("上传图片未知错误!"));
                         }
                     });
                }

            }
            catch (MiverioException ex)
            {
                // Errors of the application's own exception type show their own message; any other
                // error shows a general failure text.
                LoggerHelper.ShowLocalError(ex, ex.Message);
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "添加图片失败！");
            }
            finally
            {
                StaysOpen = false;
                Visibility = Visibility.Visible;
            }
        }

        #region 我的订单

        /// <summary>
        /// 我的订单命令
        /// </summary>
        public ICommand OpenPurchaseInfoCommand { get; set; }

        /// <summary>
        /// 编辑用户信息命令
        /// </summary>
        public ICommand EditUserInfoInfoCommand { get; set; }

        /// <summary>
        /// 编辑反馈信息命令
        /// </summary>
        public ICommand EditFeedbackInfoCommand { get; set; }

        /// <summary>
        /// 我的订单命令的命令Execute方法
        /// </summary>
        /// <param name="obj">参数</param>
        private void OpenPurchaseInfoCommandExecute(object obj)
        {
            // When MainViewModel is null, nothing opens; the other window commands below behave
            // the same way.
            SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://PurchaseInfoViewModel"));
        }

        /// <summary>
        /// 编辑反馈信息命令的Execute方法
        /// </summary>
        /// <param name="obj">参数</param>
        private void EditFeedbackInfoCommandExecute(object obj)
        {
            object userToken = null;
            // Opens the feedback page only when the shared user's Data holds a LoginToken entry;
            // with no shared user, the ?? false makes the test fail and nothing happens.
            if (SystemContext.User?.Data.TryGetValue("LoginToken", out userToken) ?? false)
            {
                WebApiClient.Navigate(mainAddress + "/feedback", userToken as UserToken);
            }
        }

        /// <summary>
        /// 编辑用户信息命令的Execute方法
        /// </summary>
        /// <param name="obj">参数</param>
        private void EditUserInfoInfoCommandExecute(object obj)
        {
            // Drops the click when the seconds field of the last recorded click equals the current
            // one; with ClickTime at 10:00:05.2, a click at 10:00:05.9 has the same 5 and is
            // ignored.
            if (ClickTime.Second == DateTime.Now.Second)
                return;

            object userToken = null;

            if (SystemContext.User?.Data.TryGetValue("LoginToken", out userToken) ?? false)
            {
                // The page is opened with the user id in the query and the stored login token, and
                // ClickTime is updated only after the check above passes.
                WebApiClient.Navigate(mainAddress + "/editInfo?id=" + SystemContext.User?.UserID, userToken as UserToken);
            }
            ClickTime = DateTime.Now;
        }

        #endregion 我的订单

        #region 版本信息

        /// <summary>
        /// 产品信息命令
        /// </summary>
        public ICommand OpenProductInfoCommand { get; set; }

        /// <summary>
        /// 版本信息命令
        /// </summary>
        public ICommand OpenVersionInfoCommand { get; set; }

        /// <summary>
        /// 打开产品官网命令
        /// </summary>
        public ICommand OpenProductWebsiteCommand { get; set; }

        /// <summary>
        /// 产品信息命令Execute
        /// </summary>
        /// <param name="obj"></param>
        private void OpenProductInfoCommandExecute(object obj)
        {
            SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://ProductInfoViewModel"));
        }

        /// <summary>
        /// 版本信息命令Execute
        /// </summary>
        /// <param name="obj"></param>
        private void OpenVersionInfoCommandExecute(object obj)
        {
            SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://VersionInfoViewModel"));
        }

        /// <summary>
        /// 打开官网命令Execute
        /// </summary>
        /// <param name="obj"></param>
        private void OpenProductWebsiteCommandExecute(object obj)
        {
            object userToken = null;
            // With a stored LoginToken the site opens with that token; otherwise it opens
            // anonymously if an address is configured, and nothing happens when the address is
            // empty.
            if (SystemContext.User?.Data.TryGetValue("LoginToken", out userToken) ?? false)
            {
                WebApiClient.Navigate(mainAddress, userToken as UserToken);
                return;
            }
            else if (!string.IsNullOrEmpty(mainAddress))
            {
                WebApiClient.Navigate(mainAddress);
                return;

            }
        }

        #endregion 版本信息

        #region 授权

        /// <summary>
        /// 登录命令
        /// </summary>
        public ICommand LoginCommand { get; set; }

        /// <summary>
        /// 退出登录命令
        /// </summary>
        public ICommand UnLoginCommand { get; set; }

        /// <summary>
        /// 登录命令Execute
        /// </summary>
        /// <param name="obj"></param>
        private void LoginCommandExecute(object obj)
        {
            // Login itself happens in the opened window, which reports success through
            // SystemContext events handled by AppDataChangedEvent.
            SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://UserLoginViewModel"));
        }

        /// <summary>
        /// 退出登录命令Execute
        /// </summary>
        /// <param name="obj"></param>
        private void UnLoginCommandExecute(object obj)
        {
            // The token is read with the Data indexer, so it must have been stored under
            // LoginToken before logging out.
            WebApiClient.LogOut(SystemContext.User?.Data["LoginToken"] as UserToken);
            UserLogin = null;
            IsLogin = false;
            // The tokens are cleared on the shared user object, which is what later token checks
            // in this class read.
            SystemContext.User.AccessToken = string.Empty;
            SystemContext.User.AccessTokenExpiration = null;
            SystemContext.User.RefreshToken = string.Empty;
            OnPropertyChanged(() => Version);

            // UserNameChanged makes AppDataChangedEvent reset UserLogin from SystemContext.User
            // and save User; when User.Login is the same object as SystemContext.User, as ReadData
            // and the Login event set it up, the cleared tokens are what gets saved.
            SystemContext.AppDataChanged(UserStatueExecuteEnum.UserNameChanged);
        }

        #endregion 授权

        #region 推送

        /// <summary>
        /// 桌面提醒管理器
        /// </summary>
        private RadDesktopAlertManager desktopAlertManager = new RadDesktopAlertManager(AlertScreenPosition.TopLeft, 5);

        /// <summary>
        /// 打开时弹出所有要弹出的
        /// </summary>
        private void HandleReceiveData(object obj)
        {
            // Only a list of DirectionAlertDto is handled; any other payload is ignored.
            if (obj is List<DirectionAlertDto> dtos)
            {
                // The alert is built on the UI thread because the handler is called from the
                // download manager.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    var datas = new List<HDesktopAlertShowDataModel>();
                    dtos.ForEach(t =>
                    {
                        datas.Add(new HDesktopAlertShowDataModel()
                        {
                            ShowFileName = t.FileName,
                            UploadTime = t.UpLoadTime,
                        });
                    });
                    var alert = new HDesktopAlert();

                    // All downloaded files go into one alert, each shown by file name and upload
                    // time.
                    alert.ShowDates = datas;
                    alert.Click += (o, e) =>
                    {
                    };
                    // With int.MaxValue the alert effectively stays until the user closes it.
                    alert.ShowDuration = int.MaxValue;
                    alert.Opacity = 1;
                    // The alert's own close event tells the manager to remove it, since it does
                    // not time out.
                    alert.HDesktopAlertClosed += () =>
                    {
                        desktopAlertManager.CloseAlert(alert, true);
                    };
                    desktopAlertManager.ShowAlert(alert, true);

                });
            }
        }
        #endregion

        #region 社区提醒
        /// <summary>
        /// 社区提醒（他人对本人所发布图谱的点赞与使用）
        /// </summary>
        private RelationshipDepict.Community.Model.CommunityMsgManager communityMsgManager = new RelationshipDepict.Community.Model.CommunityMsgManager();

        /// <summary>
        /// 有提醒时在桌面提醒条数
        /// </summary>
        private void HandleCommunityRemind(object obj)
        {
            // Only a list of remind DTOs is handled, and the alert shows how many entries it
            // holds.
            if (obj is List<RelationshipDepict.Dto.Community.WPFNotifyRemindOutputDto> reminders)
            {
                ViewModelBase.InvokeOnUIThread(() => desktopAlertManager.ShowAlert(new RadDesktopAlert { Header = "图谱社区", Content = $"您发布的图谱有{reminders.Count}条新动态" }, true));
            }
        }
        #endregion

        #region 模板下载
        /// <summary>
        /// 下载管理器
        /// </summary>
        private TemplateDownloadManager downloadManager = new TemplateDownloadManager(TemplateSourceEnum.ReduceVersion);

        /// <summary>
        /// 模板下载方法开始
        /// </summary>
        private void TemplateDownloadStart()
        {
            // The manager is started here after Init attached HandleReceiveData to AllFinishAct.
            downloadManager.Init();
        }

        #endregion

        #region 用户信息

        /// <summary>
        /// 本地保存的用户信息
        /// </summary>
        [Serializable]
        public class UserInfo
        {
            /// <summary>
            /// 用户名
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// 头像文件Id
            /// </summary>
            public string PhotoId { get; set; }

            /// <summary>
            /// 头像标记
            /// </summary>
            public string PhotoTag { get; set; }

            /// <summary>
            /// 手机
            /// </summary>
            public string Phone { get; set; }

            /// <summary>
            /// 登录状态数据
            /// </summary>
            public AppUserInfo Login { get; set; }

            /// <summary>
            /// The explicit parameterless constructor keeps the type creatable with new when no
            /// saved file exists.
            /// </summary>
            public UserInfo()
            {
            }
        }

        #endregion
    }
}
