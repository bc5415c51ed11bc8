using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;

namespace Miverio.IA.Client.Windows
{
    public class TViewModelBase : RsWindowBase
    {
        public TViewModelBase()
        {
            Versions = Versions = Assembly.GetEntryAssembly().GetName().Version.ToString();
            Windowbase = new WindowModelBase();

            Name = Assembly.GetEntryAssembly().GetName().Name;
        }

        /// <summary>
        /// The new modifier hides the base property but forwards to it, so both see the same
        /// object.
        /// </summary>
        public new WindowModelBase Windowbase { get => base.Windowbase; set => base.Windowbase = value; }

        public object ExtraData { get; set; }

        public string LogoText { get; set; }

        public string Versions { get; set; }

        /// <summary>
        /// Runs the base initialization first, then copies an optional "data" entry to ExtraData
        /// and a "title" entry into Name; a null param leaves both unchanged.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            if (param != null)
            {
                if (param.ContainsKey("data"))
                {
                    ExtraData = param["data"];
                }
                if (param.ContainsKey("title"))
                {
                    this.Name = param["title"].ToString();
                }
            }
        }
        #region ====> 导航命令定义

        /// <summary>
        /// 导航到新视图
        /// </summary>
        public void NavigateTo(string newViewModelName, Action<HViewModelBase> newViewInitializedAction = null, object extraData = null)
        {
            NavigationService.Navigate(new Uri(string.Format("tortavio://{0}", newViewModelName)), newViewInitializedAction, extraData);
        }
        /// <summary>
        /// 导航到新视图
        /// </summary>
        public void NavigateTo(string newViewModelName, string frameName, Action<HViewModelBase> newViewInitializedAction = null, object extraData = null)
        {
            NavigationService.Navigate(new Uri(string.Format("tortavio://{0}", newViewModelName)), frameName, newViewInitializedAction, extraData);
        }
        #endregion

        #region  弹出窗口
        /// <summary>
        /// 弹出窗口
        /// </summary>
        /// <param name="popupViewModelName"></param>
        /// <param name="title"></param>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="popupWindowInitializedCallback"></param>
        /// <param name="data"></param>
        /// <param name="isResize"></param>
        /// <param name="isModel"></param>
        public void PopupWindow(string popupViewModelName, string title, string id = null, string type = null, Action<HViewModelBase> popupWindowInitializedCallback = null, object data = null, bool isResize = false, bool isModel = true)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("tortavio://{0}?", popupViewModelName));
            if (!string.IsNullOrWhiteSpace(title))
            {
                sb.Append(string.Format("title={0}&", title));
            }
            if (!string.IsNullOrWhiteSpace(id))
            {
                sb.Append(string.Format("id={0}&", id));
            }
            if (!string.IsNullOrWhiteSpace(type))
            {
                sb.Append(string.Format("type={0}&", type));
            }
            string str = null;
            // Trims the trailing '&'; with no parameters the URI ends in a bare '?'.
            if (sb.ToString().Last() == '&')
            {
                str = sb.ToString().Substring(0, sb.ToString().Length - 1);
            }
            else
            {
                str = sb.ToString();
            }
            // Opens an RsToolWindow for the URI and passes the callback, data and isModel through;
            // false is always sent for the fourth argument.
            NavigationService.OpenWindow<RsToolWindow>(new Uri(str), popupWindowInitializedCallback, data, false, isModel);
        }
        #endregion
    }
}
