/*
 * Models one entry mapped to and from SurveyArchiveDto, for display and JSON serialization.
 * DisplayName is derived from IsEncryption, Name and Code, and the Name and Code setters raise its
 * notification as well as their own. InitContextMenu builds the context menu from delegates the
 * owner assigns beforehand; those delegates, the menu and the thumbnail are excluded from JSON.
 * MapToDto sends Code and Password only for an encrypted entry, while MapToModel turns the dto's
 * integer top flag into a bool and converts its thumbnail bytes into an image.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Controls;
using Newtonsoft.Json;

namespace RelationshipDepict
{
    /// <summary>
    /// OptOut serialization includes every public member not marked JsonIgnore, so the public field
    /// Key and getter-only values such as DisplayName and OpenTimeShow are written too.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class TaskInfoModel : ViewModelBase
    {
        /// <summary>
        /// 构造函数向 <see cref="TaskInfoModel"/> 添加新初始化程序行。
        /// </summary>
        public TaskInfoModel()
        {
        }
        /// <summary>
        /// A new GUID string for each instance; neither mapping copies it, so every model built by
        /// MapToModel gets a fresh value.
        /// </summary>
        public String Key = Guid.NewGuid().ToString();
        #region Notify Properties

        private string _id;
        /// <summary>
        ///  档案ID
        ///  来自与服务器
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// 档案名称
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); OnPropertyChanged("DisplayName"); }
        }


        /// <summary>
        /// Returns Code for an encrypted entry and Name otherwise, e.g. IsEncryption true, Code
        /// "A1" and Name "X" give "A1".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (IsEncryption) return Code;

                return Name;
            }

        }
        /// <summary>
        /// 档案加密码时名称
        /// </summary>
        private string _Code;
        public string Code
        {
            get { return _Code; }
            set { _Code = value; OnPropertyChanged("Code"); OnPropertyChanged("DisplayName"); }
        }
        /// <summary>
        ///  档案密码
        /// </summary>
        private string _Password;
        public string Password
        {
            get { return _Password; }
            set { _Password = value; OnPropertyChanged("Password"); }
        }
        /// <summary>
        /// 用于修改档案密码的旧密码
        /// </summary>
        private string _Password2;
        public string Password2
        {
            get { return _Password2; }
            set { _Password2 = value; OnPropertyChanged("Password2"); }
        }
        /// <summary>
        /// 临时档案密码 
        /// </summary>
        private string _TempPassword;
        public string TempPassword
        {
            get { return _TempPassword; }
            set { _TempPassword = value; OnPropertyChanged("TempPassword"); }
        }
        /// <summary>
        ///  档案打开时间
        ///  来自与服务器
        /// </summary>
        private DateTime _OpenTime;
        public DateTime OpenTime
        {
            get { return _OpenTime; }
            set { _OpenTime = value; OnPropertyChanged("OpenTime"); }
        }
        /// <summary>
        /// 档案上次打开时间 格式化成"yyyy-MM-dd HH:mm"
        /// </summary>
        /// <returns></returns>
        public string OpenTimeShow { get { return OpenTime.ToString("yyyy-MM-dd HH:mm"); } }

        private bool _IsChecked;
        /// <summary>
        /// 根据IsChecked来选择右边快速打开档案
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }


        private bool _IsTop;
        /// <summary>
        /// 档案是否置顶
        /// 来自与服务器
        /// </summary>
        public bool IsTop
        {
            get { return _IsTop; }
            set { _IsTop = value; OnPropertyChanged("IsTop"); }
        }
        private bool _IsEncryption;
        /// <summary>
        /// 档案是否加密
        /// 来自与服务器
        /// </summary>
        public bool IsEncryption
        {
            get { return _IsEncryption; }
            set { _IsEncryption = value; OnPropertyChanged("IsEncryption"); }
        }
        /// <summary>
        /// app端的右键菜单
        /// </summary>
        private ObservableCollection<ContextMenuItem> _ContextMenuList;
        [JsonIgnore]
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get { return _ContextMenuList; }
            set { _ContextMenuList = value; OnPropertyChanged("ContextMenuList"); }
        }
        /// <summary>
        /// 档案的缩略图
        /// </summary>
        private ImageSource _Thumbnail;

        [JsonIgnore]
        public ImageSource Thumbnail
        {
            get { return _Thumbnail; }
            set { _Thumbnail = value; OnPropertyChanged("Thumbnail"); }
        }

        private bool _IsCheckingPassword;
        /// <summary>
        /// 点击档案加密打开档案是否正在验证
        /// </summary>
        public bool IsCheckingPassword
        {
            get { return _IsCheckingPassword; }
            set { _IsCheckingPassword = value; OnPropertyChanged("IsCheckingPassword"); }
        }

        #endregion

        #region Command property

        /// <summary>
        ///右键菜单设置是否置顶的委托
        /// </summary>
        [JsonIgnore]
        public Action<Object> SetIsTopCommandExecute { get; set; }

        /// <summary>
        ///右键菜单修改档案的委托
        /// </summary>
        [JsonIgnore]
        public Action<Object> ModifyTaskCommandExecute { get; set; }

        /// <summary>
        ///右键菜单删除档案的委托
        /// </summary>
        [JsonIgnore]
        public Action<Object> DeleteTaskCommandExecute { get; set; }

        /// <summary>
        ///右键菜单取消档案加密的委托
        /// </summary>
        [JsonIgnore]
        public Action<Object> CancleEncryptionCommandExecute { get; set; }
        #endregion

        #region Method

        /// <summary>
        /// Wraps the delegate in a DelegateCommand and appends the item; ContextMenuList must
        /// already exist, which InitContextMenu ensures before its first call, otherwise Add throws
        /// a NullReferenceException.
        /// </summary>
        private void AddContextMenuItem(string header, Action<object> execute)
        {
            ContextMenuItem item = new ContextMenuItem() { Header = header };
            item.ClickedCommand = new DelegateCommand(execute);
            ContextMenuList.Add(item);
        }

        /// <summary>
        /// Replaces the whole menu with a new collection on each call, so calling it again after
        /// IsTop changes rebuilds the first entry's header. The result has three entries: one whose
        /// header depends on IsTop and runs SetIsTopCommandExecute, then the modify entry and the
        /// delete entry. Assign the delegates before calling, because each DelegateCommand takes
        /// the delegate value at that moment and later reassignment does not reach it.
        /// </summary>
        public void InitContextMenu()
        {
            ContextMenuList = new System.Collections.ObjectModel.ObservableCollection<ContextMenuItem>();
            if (IsTop)
            {
                string header = "取消置顶";
                AddContextMenuItem(header, SetIsTopCommandExecute);
            }
            else
            {
                string header = "置顶";
                AddContextMenuItem(header, SetIsTopCommandExecute);
            }
            {
                string header = "修改档案";
                AddContextMenuItem(header, ModifyTaskCommandExecute);
            }
            {
                string header = "删除档案";
                AddContextMenuItem(header, DeleteTaskCommandExecute);
            }
        }


        #endregion

        /// <summary>
        /// Always copies Id and Name; for an unencrypted entry Code and Password are set to null
        /// whatever the model holds. OpenTime, IsTop, the thumbnail and the other password fields
        /// are left at the dto's defaults.
        /// </summary>
        public SurveyArchiveDto MapToDto()
        {
            var dto = new SurveyArchiveDto();
            dto.Id = Id;
            dto.Name = Name;
            if (IsEncryption)
            {
                dto.Code = Code;
                dto.Password = Password;
            }
            else
            {
                dto.Code = null;
                dto.Password = null;
            }
            return dto;
        }

        /// <summary>
        /// Unlike the other MapToModel methods in these files, a null dto yields a new empty model
        /// rather than null. IsTop is true only when the dto value is exactly 1, so 0, 2 or any
        /// other number gives false. Password is not read from the dto.
        /// </summary>
        public static TaskInfoModel MapToModel(SurveyArchiveDto dto)
        {
            var taskInfo = new TaskInfoModel();
            if (dto == null)
                return taskInfo;
            taskInfo.Id = dto.Id;
            taskInfo.Name = dto.Name;
            taskInfo.Code = dto.Code;
            taskInfo.OpenTime = dto.Opentime;
            taskInfo.IsTop = dto.IsTop == 1;
            taskInfo.IsEncryption = dto.IsEncryption;
            taskInfo.Thumbnail = BitmapImageHelper.Byte2BitmapImage(dto.Thumbnail);
            return taskInfo;
        }
    }
}
