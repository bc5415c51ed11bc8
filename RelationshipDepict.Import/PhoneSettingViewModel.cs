/*
 * Keeps the auto-create flag and the match rules of two default import templates in step with what
 * the import services store. Initialized reads the flag first and then both templates, writing
 * backing fields directly so that loading saves nothing back. After that, each change to a rule or
 * a minimum-match value writes the ContentRule and MinMatch of both templates and sends both to
 * the template service. The flag setter saves only its own setting.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;
using System;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// Settings page for automatic person-record creation on call import and for the
    /// column-matching rules of the statement and phone account templates.
    /// </summary>
    [RegisterViewModelUrl(typeof(PhoneSettingView), "dataimport/PhoneSettingViewModel")]
    public class PhoneSettingViewModel : TViewModelBase
    {
        /// <summary>
        /// LoadConfig fills this field through an out argument rather than the setter, so reading
        /// the flag does not save it again.
        /// </summary>
        private Boolean _isAutoCreateArchiveOnImportCalls;
        /// <summary>
        /// Filled by LoadTemplateFileMatchRule and then changed in place by
        /// SaveTemplateFileMatchRule before it is serialized and sent.
        /// </summary>
        private MapTemplate flowTemplate;
        private int flowMinMatch;
        private string flowAccountRule;
        private string flowOtherAccountRule;
        private string flowTradeTimeRule;
        private string flowTradeMoneyRule;
        private MapTemplate openAccountTemplate;
        /// <summary>
        /// The misspelled name is shared with the OpenAccountMinMacth property and its
        /// change-notification string.
        /// </summary>
        private int openAccountMinMacth;
        private string openAccountNumberRule;
        private string openAccountNameRule;

        #region  变量定义
        /// <summary>
        /// Does nothing; all state is loaded in Initialized.
        /// </summary>
        public PhoneSettingViewModel()
        {

        }

        public Boolean IsAutoCreateArchiveOnImportCalls
        {
            get { return _isAutoCreateArchiveOnImportCalls; }
            set
            {
                // The field and the notification change even when SaveSetting reports failure,
                // because the bool returned by SaveBoolKeyToDb is discarded.
                _isAutoCreateArchiveOnImportCalls = value;
                this.OnPropertyChanged("IsAutoCreateArchiveOnImportCalls");
                // Saved as "True" or "False", which LoadConfig reads back with Boolean.TryParse.
                SaveBoolKeyToDb("IMPORTCREATEPERSONBYPHONE", value, "False:不自动创建;True:自动创建 关系图功能抽取数据是判断是否创建人员档案");
            }
        }

        public MapTemplate FlowTemplate
        {
            get { return flowTemplate; }
            set
            {
                // Assigning a template does not save it; only the rule and minimum-match setters
                // trigger a save.
                flowTemplate = value;
                this.OnPropertyChanged("FlowTemplate");
            }
        }

        /// <summary>
        /// Every rule setter saves both templates, so FlowTemplate and OpenAccountTemplate must be
        /// loaded before any rule is set.
        /// </summary>
        public int FlowMinMatch
        {
            get { return flowMinMatch; }
            set
            {
                // The field is written before the save because SaveTemplateFileMatchRule reads the
                // properties, not the incoming value.
                flowMinMatch = value;
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("FlowMinMatch");
            }
        }

        public string FlowAccountRule
        {
            get { return flowAccountRule; }
            set
            {
                flowAccountRule = value;
                // For example, FlowAccountRule "X" with other rules "B", "C" and "D" is stored as
                // "(X)|(B)|(C)|(D)".
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("FlowAccountRule");
            }
        }

        public string FlowOtherAccountRule
        {
            get { return flowOtherAccountRule; }
            set
            {
                flowOtherAccountRule = value;
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("FlowOtherAccountRule");
            }
        }

        public string FlowTradeTimeRule
        {
            get { return flowTradeTimeRule; }
            set
            {
                flowTradeTimeRule = value;
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("FlowTradeTimeRule");
            }
        }

        public string FlowTradeMoneyRule
        {
            get { return flowTradeMoneyRule; }
            set
            {
                flowTradeMoneyRule = value;
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("FlowTradeMoneyRule");
            }
        }

        public MapTemplate OpenAccountTemplate
        {
            get { return openAccountTemplate; }
            set
            {
                openAccountTemplate = value;
                this.OnPropertyChanged("OpenAccountTemplate");
            }
        }

        public int OpenAccountMinMacth
        {
            get { return openAccountMinMacth; }
            set
            {
                openAccountMinMacth = value;
                // Changing an open-account value also sends the flow template again, because the
                // save always writes both.
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("OpenAccountMinMacth");
            }
        }

        public string OpenAccountNumberRule
        {
            get { return openAccountNumberRule; }
            set
            {
                openAccountNumberRule = value;
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("OpenAccountNumberRule");
            }
        }

        public string OpenAccountNameRule
        {
            get { return openAccountNameRule; }
            set
            {
                openAccountNameRule = value;
                SaveTemplateFileMatchRule();
                this.OnPropertyChanged("OpenAccountNameRule");
            }
        }
        #endregion

        #region 重写方法区域

        /// <summary>
        /// LoadConfig and LoadTemplateFileMatchRule do not depend on each other, but both need the
        /// service proxies to be reachable at this point.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            LoadConfig();
            LoadTemplateFileMatchRule();
        }

        /// <summary>
        /// Splits the stored ContentRule "(a)|(b)|(c)|(d)" into its parts, e.g. "(A)|(B)" gives "A"
        /// and "B"; a rule with fewer parts throws an out-of-range exception.
        /// </summary>
        private void LoadTemplateFileMatchRule()
        {
            // This is set through the property so that the view is notified of the new template
            // object.
            FlowTemplate = ImportHelper.GetDefaultMap(TemplateTypes.话单清单模板);
            // Backing fields are written directly so loading does not trigger
            // SaveTemplateFileMatchRule.
            this.flowMinMatch = FlowTemplate.MinMatch;

            // A part that itself contains ")|(" would move every later rule along by one position.
            this.flowAccountRule = FlowTemplate.ContentRule.Split(new[] { ")|(" }, StringSplitOptions.None)[0].TrimStart('(').TrimEnd(')'); ;
            // Indexes 1 to 3 come from the same split, so a ContentRule with fewer than four parts
            // throws here, partway through loading.
            this.flowOtherAccountRule = FlowTemplate.ContentRule.Split(new[] { ")|(" }, StringSplitOptions.None)[1].TrimStart('(').TrimEnd(')'); ;
            this.flowTradeTimeRule = FlowTemplate.ContentRule.Split(new[] { ")|(" }, StringSplitOptions.None)[2].TrimStart('(').TrimEnd(')'); ;
            this.flowTradeMoneyRule = FlowTemplate.ContentRule.Split(new[] { ")|(" }, StringSplitOptions.None)[3].TrimStart('(').TrimEnd(')'); ;



            // Loaded only after the flow rules have been parsed, so an exception there leaves this
            // template unset.
            OpenAccountTemplate = ImportHelper.GetDefaultMap(TemplateTypes.手机资料模板);
            this.openAccountMinMacth = OpenAccountTemplate.MinMatch;
            this.openAccountNumberRule = OpenAccountTemplate.ContentRule.Split(new[] { ")|(" }, StringSplitOptions.None)[0].TrimStart('(').TrimEnd(')'); ;
            // If the stored rule has more than two parts, the later parts are never read, and the
            // next save writes back only two of them.
            this.openAccountNameRule = OpenAccountTemplate.ContentRule.Split(new[] { ")|(" }, StringSplitOptions.None)[1].TrimStart('(').TrimEnd(')'); ;




        }

        /// <summary>
        /// Rebuilds both templates from the current properties and sends each to the service; this
        /// must produce the same "(x)|(y)" shape the loader splits.
        /// </summary>
        private void SaveTemplateFileMatchRule()
        {
            // The flow template is sent first. If its UpdateDefaultMaps call throws, the
            // open-account template is not sent.
            FlowTemplate.MinMatch = FlowMinMatch;
            FlowTemplate.ContentRule = "(" + FlowAccountRule + ")|(" + FlowOtherAccountRule + ")|(" + FlowTradeTimeRule + ")|(" + FlowTradeMoneyRule + ")";
            // The service receives the XML text produced by GetDefaultMapXml, not the MapTemplate
            // object.
            var templateContent = ImportHelper.GetDefaultMapXml(FlowTemplate);
            ServiceProxy.ImportTemplateServiceProxy.Instance.UpdateDefaultMaps(TemplateTypes.话单清单模板, templateContent);

            OpenAccountTemplate.MinMatch = OpenAccountMinMacth;
            // For example, number rule "N" and name rule "M" are stored as "(N)|(M)".
            OpenAccountTemplate.ContentRule = "(" + OpenAccountNumberRule + ")|(" + OpenAccountNameRule + ")";
            var templateContent2 = ImportHelper.GetDefaultMapXml(OpenAccountTemplate);
            ServiceProxy.ImportTemplateServiceProxy.Instance.UpdateDefaultMaps(TemplateTypes.手机资料模板, templateContent2);
        }



        /// <summary>
        /// Returns false when the service reports that the save failed, and true otherwise; a
        /// failure to reach the service surfaces as an exception.
        /// </summary>
        private bool SaveBoolKeyToDb(string key, Object val, string descrption)
        {
            // val.ToString() writes a Boolean as "True" or "False"; a null val throws before any
            // service call is made.
            SystemSettingDto setting = new SystemSettingDto { Key = key, Value = val.ToString(), Descript = descrption };
            if (!(ServiceProxy.ImportDataServiceProxy.Instance.SaveSetting(setting)))
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Only the auto-create flag is read here; the template rules come from
        /// LoadTemplateFileMatchRule.
        /// </summary>
        private void LoadConfig()
        {
            // This uses the same key that the IsAutoCreateArchiveOnImportCalls setter writes to.
            SystemSettingDto setting = ServiceProxy.ImportDataServiceProxy.Instance.GetSetting("IMPORTCREATEPERSONBYPHONE");
            // A missing setting or an empty value leaves the flag at its default false and raises
            // no notification.
            if (setting != null && !string.IsNullOrEmpty(setting.Value))
            {
                // A stored value that is not "True" or "False" sets the flag to false.
                Boolean.TryParse(setting.Value, out this._isAutoCreateArchiveOnImportCalls);
                // This is raised by hand because the field was written directly rather than
                // through the setter.
                this.OnPropertyChanged("IsAutoCreateArchiveOnImportCalls");
            }
        }

        /// <summary>
        /// The class holds no resources of its own, so disposal is simply passed to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
