using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;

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
    /// 其余页面显示在 Content。
    /// </summary>
    [RegisterViewModelUrl(typeof(HomeView), "analysis/home")]
    public class HomeViewModel : HViewModelBase
    {
        private HViewModelBase _fullContent;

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
            if (param != null && param.ContainsKey("name") && param["name"] != null)
            {
                Name = param["name"].ToString();
            }
        }

        public override void Initialized()
        {
            base.Initialized();
            NavigationService.Navigate(new Uri("tortavio://analysis/home/SurveyArchiveManage"));
        }

        public override void Navigate(HViewModelBase content, string frame_name)
        {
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
