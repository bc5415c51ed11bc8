/*
 * Drives a fixed-size rename dialog. SurveyName holds the typed text. The confirm command checks
 * it, then passes it to the ConfirmComplated callback and closes the window. Blank text, or text
 * containing any of nine characters not allowed in Windows file names, instead sets TipsName to
 * the matching message and makes NullName visible. InitParm can prefill the name from a "data"
 * entry.
 */
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RelationshipDepict.ThinkingMap
{
    [RegisterViewModelUrl(typeof(UpdateSnergyNameView), null, false)]
    public class UpdateSnergyNameViewModel : RsWindowBase
    {

        private Telerik.Windows.Controls.DelegateCommand _cancelCommand;
        private Telerik.Windows.Controls.DelegateCommand _confirmCommand;
        /// <summary>
        /// Starts empty, so confirming before anything is typed shows the blank-name message.
        /// </summary>
        private string surveyName = string.Empty;
        /// <summary>
        /// 调研名称
        /// </summary>
        public string SurveyName
        {
            get { return this.surveyName; }
            set
            {
                this.surveyName = value;
                this.OnPropertyChanged("SurveyName");
            }
        }

        /// <summary>
        /// The default hint is the same text as the blank-name message.
        /// </summary>
        private string tipsName = "请输入名称";
        /// <summary>
        /// 提示
        /// </summary>
        public string TipsName
        {
            get { return this.tipsName; }
            set
            {
                this.tipsName = value;
                this.OnPropertyChanged("TipsName");
            }
        }


        /// <summary>
        /// Collapsed at start. Each failed confirm sets it to Visible.
        /// </summary>
        private Visibility nullName = Visibility.Collapsed;
        /// <summary>
        /// 提示
        /// </summary>
        public Visibility NullName
        {
            get { return this.nullName; }
            set
            {
                this.nullName = value;
                this.OnPropertyChanged("NullName");
            }
        }

        /// <summary>
        /// Receives the checked name just before the window closes. It may be left null, since it
        /// is called with ?.
        /// </summary>
        public Action<string> ConfirmComplated { get; set; }

        public Telerik.Windows.Controls.DelegateCommand CancelCommand
        {
            get
            {
                // Created on first read and cached, so bindings always get the same instance.
                return this._cancelCommand ?? (this._cancelCommand = new Telerik.Windows.Controls.DelegateCommand(this.ExecuteCancelCommand));
            }
        }

        
        private void ExecuteCancelCommand(object obj)
        {
            Windowbase.Close();
        }

        public Telerik.Windows.Controls.DelegateCommand ConfirmCommand
        {
            get
            {
                return this._confirmCommand ?? (this._confirmCommand = new Telerik.Windows.Controls.DelegateCommand(this.ExecuteComfirmCommand));
            }
        }
        private void ExecuteComfirmCommand(object obj)
        {
            // Whitespace-only text counts as blank; for example, "   " shows the enter-a-name
            // message.
            if (!string.IsNullOrWhiteSpace(SurveyName))
            {
                if(isExtis(SurveyName))
                {
                    // The callback runs before Close, so the caller gets the name while the dialog
                    // is still open.
                    ConfirmComplated?.Invoke(SurveyName);
                    Windowbase.Close();
                }
                else
                {
                    TipsName = "请不要输入“\\ / : * ? \" < > |”内的字符";
                    NullName = Visibility.Visible;
                }
            }
            else
            {
                TipsName = "请输入名称";
                NullName = Visibility.Visible;
            }
        }

        public UpdateSnergyNameViewModel()
        {
            this.Name = "重命名";
            // Fixed at 360 by 196 with resizing turned off.
            this.ResizeMode = ResizeMode.NoResize;
            Height = 196;
            Width = 360;

        }

        /// <summary>
        /// 是否不含非法字符
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool isExtis(string text)
        {
            // Checks all nine characters in turn; any match sets the result to false. Example:
            // "plan:v2" contains ':' and returns false, while "plan v2" returns true.
            var bol = true;
            if (text.Contains("\\")) { bol=false; }
            if (text.Contains("/")) { bol = false; }
            if (text.Contains(":")) { bol = false; }
            if (text.Contains("*")) { bol = false; }
            if (text.Contains("?")) { bol = false; }
            if (text.Contains("\"")) { bol = false; }
            if (text.Contains("<")) { bol = false; }
            if (text.Contains(">")) { bol = false; }
            if (text.Contains("|")) { bol = false; }
            return bol;
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // A non-null dictionary must contain "data", because the indexer throws
            // KeyNotFoundException otherwise. A null value leaves the name empty.
            if (param != null && param["data"] != null)
            {
                SurveyName = param["data"].ToString();
            }
        }
    }
}
