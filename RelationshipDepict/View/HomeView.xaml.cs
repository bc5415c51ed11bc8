/*
 * Pairs the home page control with its view model. The view model owns the user panel and splits
 * navigation between the base class's default handling and its own FullContent property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 主页：承载 analysis/home/... 下的页面
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 主窗口的页面：打开时显示档案列表；导航到 "FullContent" 的页面（如打开的档案）盖在上面，
    /// 其余页面显示在 Content。返回首页（SystemContext.GoBackHome）时移去 FullContent，重新显示档案列表。
    /// </summary>
    [RegisterViewModelUrl(typeof(HomeView), "analysis/home")]
    public class HomeViewModel : HViewModelBase
    {
        private HViewModelBase _fullContent;

        private UserViewModel _user;

        public HomeViewModel()
        {
            NavigateCommand = new DelegateCommand(NavigateCommandExecute);
            // Assigns the handler rather than adding it, so GoBackHome clears only the most
            // recently created HomeViewModel; setting FullContent to null is what uncovers the
            // archive list again.
            SystemContext.GoBackHomeEvent = () => FullContent = null;
        }

        /// <summary>
        /// 打开 CommandParameter 给出地址（tortavio://...）的页面，显示在 Content
        /// </summary>
        public DelegateCommand NavigateCommand { get; private set; }

        /// <summary>
        /// 用户面板：登录、用户信息、产品/版本/购买信息
        /// </summary>
        public UserViewModel User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged(() => User);
            }
        }

        public HViewModelBase FullContent
        {
            get { return _fullContent; }
            set
            {
                _fullContent = value;
                OnPropertyChanged(() => FullContent);
            }
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Only the optional "name" parameter is read, and base.InitParm is not called here.
            if (param != null && param.ContainsKey("name") && param["name"] != null)
            {
                Name = param["name"].ToString();
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            // The archive list is requested on every Initialized call, before the user panel is
            // created.
            NavigationService.Navigate(new Uri("tortavio://analysis/home/SurveyArchiveManage"));
            User = new UserViewModel();
        }

        private void NavigateCommandExecute(object obj)
        {
            // obj must be a non-null absolute URI string; null throws from ToString, and a
            // relative string throws from the Uri constructor.
            NavigationService.Navigate(new Uri(obj.ToString()));
        }

        public override void Navigate(HViewModelBase content, string frame_name)
        {
            // The comparison is exact and case-sensitive; any other frame name, null included,
            // goes to the base class.
            if (frame_name == "FullContent")
            {
                FullContent = content;
            }
            else
            {
                base.Navigate(content, frame_name);
            }
        }
    }
}
