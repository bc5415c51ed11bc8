/*
 * Backs a small dialog for choosing a template type. InitParm turns the TemplateTypes value passed
 * as ExtraData into key and label pairs: a bank-transaction import offers transactions or account
 * opening, a call-record import offers call records or phone user info, and any other type offers
 * only itself. Only cancel is wired here; ConfirmCommand stays null until the opener assigns it
 * and then reads SelectedTemplateType.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;

using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 设置模板：为未识别的文件选择模板类型（资金导入可选流水或开户，话单导入可选话单或机主资料）
    /// </summary>
    [RegisterViewModelUrl(typeof(SetTemplateView))]
    public class SetTemplateViewModel : TViewModelBase
    {
        private string selectedTemplateType;
        /// <summary>
        /// Starts as an empty list, so bindings never see null before InitParm runs.
        /// </summary>
        private List<KeyValuePair<string, string>> templateTypes = new List<KeyValuePair<string, string>>();

        public SetTemplateViewModel()
        {
            Height = 220;
            Width = 400;
            CancelCommand = new DelegateCommand(o => Windowbase.Close());
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            var types = new List<KeyValuePair<string, string>>();
            // When ExtraData is missing or is not a TemplateTypes value, no option is added and
            // the list ends up empty.
            if (ExtraData is Dto.Enum.TemplateTypes dataType)
            {
                switch (dataType)
                {
                    case Dto.Enum.TemplateTypes.银行流水模板:
                        // Keys come from nameof, so each is the enum member's name and parses back
                        // to TemplateTypes; the values are only display labels.
                        types.Add(new KeyValuePair<string, string>(nameof(Dto.Enum.TemplateTypes.银行流水模板), "银行流水"));
                        types.Add(new KeyValuePair<string, string>(nameof(Dto.Enum.TemplateTypes.开户信息模板), "开户信息"));
                        break;
                    case Dto.Enum.TemplateTypes.话单清单模板:
                        types.Add(new KeyValuePair<string, string>(nameof(Dto.Enum.TemplateTypes.话单清单模板), "话单"));
                        types.Add(new KeyValuePair<string, string>(nameof(Dto.Enum.TemplateTypes.手机资料模板), "手机用户资料"));
                        break;
                    default:
                        // Key and label are both the enum name here, so PersonForThink yields the
                        // pair (PersonForThink, PersonForThink).
                        types.Add(new KeyValuePair<string, string>(dataType.ToString(), dataType.ToString()));
                        break;
                }
            }
            // A new list is assigned rather than filling the old one, because a plain List raises
            // no change events; the setter's notification makes the selector reload.
            TemplateTypes = types;
        }

        /// <summary>
        /// 可选的模板类型（键为 TemplateTypes 的名称）
        /// </summary>
        public List<KeyValuePair<string, string>> TemplateTypes
        {
            get { return templateTypes; }
            set { templateTypes = value; OnPropertyChanged("TemplateTypes"); }
        }

        /// <summary>
        /// 选中的模板类型名称
        /// </summary>
        public string SelectedTemplateType
        {
            // Holds a key from TemplateTypes, not its label, and stays null until the user picks
            // one.
            get { return selectedTemplateType; }
            set { selectedTemplateType = value; OnPropertyChanged("SelectedTemplateType"); }
        }

        /// <summary>
        /// 确定，由打开者设置
        /// </summary>
        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }
    }
}
