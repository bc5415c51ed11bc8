/*
 * Backs a data-import settings screen: a list of currency exchange rows, a time-deviation setting,
 * several on/off import options, a card-number pattern and a numeric limit. The constructor wires
 * four commands and then calls LoadConfig, which reads each setting by key through the data-import
 * service, writes defaults back for the two JSON settings when they are absent, and otherwise
 * fills the bound properties. SaveCommandExecute validates the rate rows and the limit, serializes
 * the rates and the deviation setting to indented JSON, and stores every option as a string under
 * its own key. Only the last rate row carries the add button, and a row's delete flag is persisted
 * as the inverse of IsDefault.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RelationshipDepict.Import
{
    [RegisterViewModelUrl(typeof(FundSettingsView), "dataimport/FundSettingsViewModel")]
    public class FundSettingsViewModel : TViewModelBase
    {
        /// <summary>
        /// These template-rule fields are filled only by LoadTemplateFileMatchRule. It writes the
        /// numeric and rule backing fields directly, without change notifications; only the two
        /// template properties notify.
        /// </summary>
        private MapTemplate flowTemplate;
        private Int32 flowMinMatch;
        private string flowAccountRule;
        private string flowOtherAccountRule;
        private string flowTradeTimeRule;
        private string flowTradeMoneyRule;
        private MapTemplate openAccountTemplate;
        private Int32 openAccountMinMacth;
        private string openAccountBankNameRule;
        private string openAccountNameRule;
        private string openAccountStateRule;
        private string openAccountIDCardRule;
        private string openAccountDateRule;

        /// <summary>
        /// Replaced by LoadConfig during construction when a stored deviation setting exists; this
        /// auto-property raises no change notification on replacement.
        /// </summary>
        public ImportSettingModel ImportSetting { get; set; } = new ImportSettingModel();
        /// <summary>
        /// Rate rows shown in the list. The add and delete handlers act only on the last row, and
        /// LoadConfig gives the last row the add button.
        /// </summary>
        public ObservableCollection<CurrencyExchangeModel> Rates { get; set; } = new ObservableCollection<CurrencyExchangeModel>();
        /// <summary>
        /// Each option defaults to true until LoadConfig finds a non-empty stored value for its
        /// key.
        /// </summary>
        private bool _isAutoCardNullToFill = true;
        private bool _isAutoDistinguishTargetCard = true;
        private bool _isDeleteRepeartData = true;
        private bool _isAutoSynchBankCardUserInfo = true;
        private bool _isDefaultSetOwnerAccountToRealUser = true;
        private bool _isFirstUseCardNo = true;
        /// <summary>
        /// Kept as text so it can be bound to a text box; SaveCommandExecute parses it and rejects
        /// anything that is not a positive Int32.
        /// </summary>
        private string _AccountInitNumberDefault = "40";
        /// <summary>
        /// Default pattern text for a card number: a run of 9 to 32 digits, so a 16-digit number
        /// matches.
        /// </summary>
        private string _bankCardRule = @"\d{9,32}";

        /// <summary>
        /// LoadConfig runs last, after all four commands are assigned; its errors are caught and
        /// shown inside it rather than propagated out of the constructor.
        /// </summary>
        public FundSettingsViewModel()
        {
            this.AddRateCommand = new Telerik.Windows.Controls.DelegateCommand(AddRateCommandExecute);
            this.DelRateCommand = new Telerik.Windows.Controls.DelegateCommand(DelRateCommandExecute);
            this.SaveCommand = new Telerik.Windows.Controls.DelegateCommand(SaveCommandExecute);
            this.GetExchangeRateFromWebCommand = new Telerik.Windows.Controls.DelegateCommand(GetExchangeRateFromWebCommandExecute);
            this.LoadConfig();
        }

        /// <summary>
        /// 卡号为空时自动补全
        /// </summary>
        public bool IsAutoCardNullToFill
        {
            get { return _isAutoCardNullToFill; }
            set
            {
                _isAutoCardNullToFill = value;
                OnPropertyChanged("IsAutoCardNullToFill");
            }
        }

        /// <summary>
        /// 自动识别目标账户
        /// </summary>
        public bool IsAutoDistinguishTargetCard
        {
            get { return _isAutoDistinguishTargetCard; }
            set
            {
                _isAutoDistinguishTargetCard = value;
                OnPropertyChanged("IsAutoDistinguishTargetCard");
            }
        }

        /// <summary>
        /// 自动去除表格中重复数据
        /// </summary>
        public bool IsDeleteRepeartData
        {
            get { return _isDeleteRepeartData; }
            set
            {
                _isDeleteRepeartData = value;
                OnPropertyChanged("IsDeleteRepeartData");
            }
        }

        /// <summary>
        /// 账户信息导入时自动同步至账户属性
        /// </summary>
        public bool IsAutoSynchBankCardUserInfo
        {
            get { return _isAutoSynchBankCardUserInfo; }
            set
            {
                _isAutoSynchBankCardUserInfo = value;
                OnPropertyChanged("IsAutoSynchBankCardUserInfo");
            }
        }

        /// <summary>
        /// 账户信息导入时默认设置开户人为使用人
        /// </summary>
        public bool IsDefaultSetOwnerAccountToRealUser
        {
            get { return _isDefaultSetOwnerAccountToRealUser; }
            set
            {
                _isDefaultSetOwnerAccountToRealUser = value;
                OnPropertyChanged("IsDefaultSetOwnerAccountToRealUser");
            }
        }

        /// <summary>
        /// 优先取卡号
        /// </summary>
        public bool IsFirstUseCardNo
        {
            get { return _isFirstUseCardNo; }
            set
            {
                // IsFirstUseBankCoce reads the same field, but this setter raises a notification
                // only for IsFirstUseCardNo.
                _isFirstUseCardNo = value;
                OnPropertyChanged("IsFirstUseCardNo");
            }
        }

        /// <summary>
        /// 银行卡拓展字段数量限制默认值
        /// </summary>
        public string AccountInitNumberDefault
        {
            get { return _AccountInitNumberDefault; }
            // No parsing happens here; any text is accepted and is checked only at save.
            set
            {
                _AccountInitNumberDefault = value;
                OnPropertyChanged("AccountInitNumberDefault");
            }
        }
        /// <summary>
        /// 不优先取卡号
        /// </summary>
        public bool IsFirstUseBankCoce
        {
            // Inverse view of _isFirstUseCardNo: setting this to true stores false, so
            // IsFirstUseCardNo then reads false.
            get { return !_isFirstUseCardNo; }
            set
            {
                _isFirstUseCardNo = !value;
                // Raises a notification only for this property, not for IsFirstUseCardNo, although
                // both change.
                OnPropertyChanged("IsFirstUseBankCoce");
            }
        }

        /// <summary>
        /// 卡号识别规则
        /// </summary>
        public string BankCardRule
        {
            // Stored and saved as raw text; nothing in this class compiles it as a regular
            // expression, so an invalid pattern is accepted.
            get { return _bankCardRule; }
            set
            {
                _bankCardRule = value;
                OnPropertyChanged("BankCardRule");
            }
        }

        /// <summary>
        /// Set by LoadTemplateFileMatchRule and read back by SaveTemplateFileMatchRule; nothing
        /// else here assigns it, so it stays null until the former runs.
        /// </summary>
        public MapTemplate FlowTemplate
        {
            get { return flowTemplate; }
            set
            {
                flowTemplate = value;
                OnPropertyChanged("FlowTemplate");
            }
        }

        /// <summary>
        /// Copied from FlowTemplate.MinMatch on load and written back to it on template save.
        /// </summary>
        public Int32 FlowMinMatch
        {
            get { return flowMinMatch; }
            set
            {
                flowMinMatch = value;
                OnPropertyChanged("FlowMinMatch");
            }
        }

        /// <summary>
        /// The four flow rule strings hold, in order, the parts at indexes 0 to 3 of
        /// FlowTemplate.ContentRule split on ")|(".
        /// </summary>
        public String FlowAccountRule
        {
            get { return flowAccountRule; }
            set
            {
                flowAccountRule = value;
                OnPropertyChanged("FlowAccountRule");
            }
        }

        public String FlowOtherAccountRule
        {
            get { return flowOtherAccountRule; }
            set
            {
                flowOtherAccountRule = value;
                OnPropertyChanged("FlowOtherAccountRule");
            }
        }

        public String FlowTradeTimeRule
        {
            get { return flowTradeTimeRule; }
            set
            {
                flowTradeTimeRule = value;
                OnPropertyChanged("FlowTradeTimeRule");
            }
        }

        public String FlowTradeMoneyRule
        {
            get { return flowTradeMoneyRule; }
            set
            {
                flowTradeMoneyRule = value;
                OnPropertyChanged("FlowTradeMoneyRule");
            }
        }

        /// <summary>
        /// Loaded and saved in the same way as FlowTemplate, but its ContentRule has five parts
        /// instead of four.
        /// </summary>
        public MapTemplate OpenAccountTemplate
        {
            get { return openAccountTemplate; }
            set
            {
                openAccountTemplate = value;
                OnPropertyChanged("OpenAccountTemplate");
            }
        }

        /// <summary>
        /// The five open-account rule strings below hold the parts at indexes 0 to 4 of
        /// OpenAccountTemplate.ContentRule.
        /// </summary>
        public Int32 OpenAccountMinMacth
        {
            get { return openAccountMinMacth; }
            set
            {
                openAccountMinMacth = value;
                OnPropertyChanged("OpenAccountMinMacth");
            }
        }

        public String OpenAccountBankNameRule
        {
            get { return openAccountBankNameRule; }
            set
            {
                openAccountBankNameRule = value;
                OnPropertyChanged("OpenAccountBankNameRule");
            }
        }

        public String OpenAccountNameRule
        {
            get { return openAccountNameRule; }
            set
            {
                openAccountNameRule = value;
                OnPropertyChanged("OpenAccountNameRule");
            }
        }

        public String OpenAccountStateRule
        {
            get { return openAccountStateRule; }
            set
            {
                openAccountStateRule = value;
                OnPropertyChanged("OpenAccountStateRule");
            }
        }

        public String OpenAccountIDCardRule
        {
            get { return openAccountIDCardRule; }
            set
            {
                openAccountIDCardRule = value;
                OnPropertyChanged("OpenAccountIDCardRule");
            }
        }

        public String OpenAccountDateRule
        {
            get { return openAccountDateRule; }
            set
            {
                openAccountDateRule = value;
                OnPropertyChanged("OpenAccountDateRule");
            }
        }
        /// <summary>
        /// Both rate commands are created without a can-execute delegate, so the command itself
        /// never disables them.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddRateCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand DelRateCommand { get; set; }
        /// <summary>
        /// 实时查询汇率接口
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand GetExchangeRateFromWebCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand SaveCommand { get; set; }
        /// <summary>
        /// Adds nothing beyond the base; all loading has already happened in the constructor.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
        }

        #region
        /// <summary>
        /// Moves the add button to a new last row: the current last row loses it, and the appended
        /// row shows both buttons, so it can be deleted. Expects at least one row, since Last()
        /// throws InvalidOperationException on an empty list.
        /// </summary>
        private void AddRateCommandExecute(object obj)
        {
            Rates.Last().ShowAddButton = false;
            Rates.Add(new CurrencyExchangeModel() { ShowDelButton = true, ShowAddButton = true });
        }
        /// <summary>
        /// Removes the last row and gives the add button to the new last row. Needs at least two
        /// rows: with one, Last() runs on the emptied list; with none, RemoveAt(-1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void DelRateCommandExecute(object obj)
        {
            Rates.RemoveAt(Rates.Count - 1);
            Rates.Last().ShowAddButton = true;
        }
        /// <summary>
        /// All validation comes before any write, so a rejected save leaves every stored setting
        /// unchanged. After that, settings are written one key at a time, so an exception part-way
        /// leaves the earlier keys saved and the outer catch shows its message.
        /// </summary>
        private void SaveCommandExecute(object obj)
        {
            try
            {
                // Duplicate currency names block saving. Two rows with the same name fall into one
                // group with count 2. The comparison is exact and case-sensitive, and two rows
                // with null names also count as duplicates.
                if (Rates.GroupBy(t => { return t.CurrencyName; }).Any(t => { return t.Count() > 1; }))
                {
                    ToolDialog.ShowInfo("无法保存,存在同名币种，请排查！");
                    return;
                }
                // Every row needs a matching rule that is not null, empty or only whitespace.
                if (Rates.Any(t => { return string.IsNullOrWhiteSpace(t.MatchingRule); }))
                {
                    ToolDialog.ShowInfo("无法保存,存在未设置匹配规则币种，请排查！");
                    return;
                }
                // Int32.Parse throws on empty, non-numeric or out-of-range text such as "abc" or
                // "3000000000", and the inner catch shows its own message for that. A text like
                // "0" or "-5" parses and is caught by the <= 0 check instead.
                try
                {
                    if (Int32.Parse(AccountInitNumberDefault) <= 0)
                    {
                        ToolDialog.ShowInfo("无法保存,银行卡拓展数量限制不能小于或等于0，请排查！");
                        return;
                    }
                }
                catch (Exception)
                {
                    ToolDialog.ShowInfo("无法保存,银行卡拓展数量限制设置异常，请排查！");
                    return;
                }

                SystemSettingDto dto = null;
                // Each row is mapped by WrapToPO, where IsDefault is the inverse of ShowDelButton.
                // ShowAddButton is not stored; LoadConfig recomputes it from the row's position.
                string value = Newtonsoft.Json.JsonConvert.SerializeObject(Rates.ToList().ConvertAll<RelationshipDepict.Dto.CurrencyExchangePO>(t => { return WrapToPO(t); }), Newtonsoft.Json.Formatting.Indented);
                dto = new SystemSettingDto()
                {
                    Key = "ExchangeRateKey",
                    Value = value,
                    ModifyTime = DateTime.Now
                };
                // The two JSON settings are saved through the template service proxy, while the
                // options below go through the data-import proxy that LoadConfig reads from.
                ImportTemplateServiceProxy.Instance.SaveSetting(dto);

                // The four bias values of ImportSetting are saved together as one JSON object
                // under their own key.
                value = Newtonsoft.Json.JsonConvert.SerializeObject(WrapToPO(ImportSetting), Newtonsoft.Json.Formatting.Indented);
                dto = new SystemSettingDto()
                {
                    Key = "DumplicateTradeDeviationRangeKey",
                    Value = value,
                    ModifyTime = DateTime.Now
                };
                ImportTemplateServiceProxy.Instance.SaveSetting(dto);
                // The bool result of each call is not checked here. Only an exception stops the
                // sequence and skips the success message.
                SaveBoolKeyToDb("ISAUTOCARDNULLTOFILL", IsAutoCardNullToFill, "卡号为空时自动补全");
                SaveBoolKeyToDb("ISAUTODISTINGUISHTARGETCARD", IsAutoDistinguishTargetCard, "自动识别目标账号");
                SaveBoolKeyToDb("ISDELETEREPEARTDATA", IsDeleteRepeartData, "去除重复数据");
                SaveBoolKeyToDb("ISAUTOSYNCHBANKCARDUSERINFO", IsAutoSynchBankCardUserInfo, "自动同步开户信息");
                SaveBoolKeyToDb("ISDEFAULTSETOWNERACCOUNTTOREALUSER", IsDefaultSetOwnerAccountToRealUser, "开户人默认设为使用人");
                // String values also go through this method; what is stored is the value's
                // ToString() text.
                SaveBoolKeyToDb("BANKCARDRULE", BankCardRule, "识别规则");
                SaveBoolKeyToDb("ISFIRSTUSECARDNO", IsFirstUseCardNo, "是否优先取卡号");
                SaveBoolKeyToDb("ACCOUNTINITNUMBERDEFAULT", AccountInitNumberDefault, "使用资金分析时默认加载对象的最大值");
                ToolDialog.ShowInfo("保存成功！");
            }
            catch (Exception ex)
            {
                ToolDialog.ShowInfo("保存失败，错误原因：" + ex.Message);
            }
        }

        private void GetExchangeRateFromWebCommandExecute(object obj)
        {
            ToolDialog.ShowInfo("此功能暂未实现！");
        }

        #region 参数设置
        /// <summary>
        /// Stores val.ToString() under the key with a description. For a bool this is "True" or
        /// "False", which Boolean.TryParse in LoadConfig reads back. val must not be null, since
        /// ToString is called on it. Unlike the JSON settings, ModifyTime is not set here, and the
        /// service's result is returned unchanged.
        /// </summary>
        private bool SaveBoolKeyToDb(string key, object val, string descrption)
        {
            var setting = new SystemSettingDto();
            setting.Key = key;
            setting.Value = val.ToString();
            setting.Descript = descrption;
            var isSave = ImportDataServiceProxy.Instance.SaveSetting(setting);
            if (!isSave)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Reads each key in turn inside one try block. An exception on any key stops loading of
        /// the keys after it, leaves those properties at their field defaults, and is shown rather
        /// than thrown.
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                var config = ImportDataServiceProxy.Instance.GetSetting("ExchangeRateKey");

                // When no rates are stored, the five default currencies are added, the last one
                // gets the add button, and the list is written back so later loads take the else
                // branch.
                if (config == null)
                {
                    GenerateDefaultCurrencySetting().ForEach(t => { Rates.Add(t); });
                    Rates.Last().ShowAddButton = true;
                    var value = Newtonsoft.Json.JsonConvert.SerializeObject(Rates.ToList().ConvertAll<RelationshipDepict.Dto.CurrencyExchangePO>(t => { return WrapToPO(t); }), Newtonsoft.Json.Formatting.Indented);
                    config = new SystemSettingDto()
                    {
                        Key = "ExchangeRateKey",
                        Value = value,
                        ModifyTime = DateTime.Now
                    };
                    ImportDataServiceProxy.Instance.SaveSetting(config);
                }
                else
                {
                    // A stored JSON null deserializes to null and leaves Rates empty; the Count
                    // check below keeps Last() from being called on an empty list.
                    var rateImportArrange = Newtonsoft.Json.JsonConvert.DeserializeObject<IList<RelationshipDepict.Dto.CurrencyExchangePO>>(config.Value);
                    if (rateImportArrange != null)
                    {
                        rateImportArrange.ToList().ForEach(t => { Rates.Add(WrapToVM(t)); });
                    }
                    if (Rates.Count > 0)
                    {
                        Rates.Last().ShowAddButton = true;
                    }
                }
                // The deviation setting follows the same pattern. When it is absent, the current
                // ImportSetting values are saved. When it is present, ImportSetting is replaced
                // with a new instance built from the stored values.
                config = ImportDataServiceProxy.Instance.GetSetting("DumplicateTradeDeviationRangeKey");
                if (config == null)
                {
                    var value = Newtonsoft.Json.JsonConvert.SerializeObject(WrapToPO(ImportSetting), Newtonsoft.Json.Formatting.Indented);
                    config = new SystemSettingDto()
                    {
                        Key = "DumplicateTradeDeviationRangeKey",
                        Value = value,
                        ModifyTime = DateTime.Now
                    };
                    ImportDataServiceProxy.Instance.SaveSetting(config);
                }
                else
                {
                    var rateImportArrange = Newtonsoft.Json.JsonConvert.DeserializeObject<ImportSettingPO>(config.Value);
                    ImportSetting = WrapToVM(rateImportArrange);
                }
                var isAutoCardNullToFillSetting = ImportDataServiceProxy.Instance.GetSetting("ISAUTOCARDNULLTOFILL");
                // Each option is read only when its key exists with a non-empty value; otherwise
                // the field keeps its default of true.
                if (isAutoCardNullToFillSetting != null && !string.IsNullOrEmpty(isAutoCardNullToFillSetting.Value))
                {
                    // TryParse accepts "True" or "false" in any letter case, with surrounding
                    // whitespace. If parsing fails it writes false to the field, so a stored "yes"
                    // turns the option off. Writing the field directly skips the setter, so the
                    // notification is raised by hand.
                    Boolean.TryParse(isAutoCardNullToFillSetting.Value, out _isAutoCardNullToFill);
                    OnPropertyChanged("IsAutoCardNullToFill");
                }
                var isAutoDistinguishTargetCardSetting = ImportDataServiceProxy.Instance.GetSetting("ISAUTODISTINGUISHTARGETCARD");
                if (isAutoDistinguishTargetCardSetting != null && !string.IsNullOrEmpty(isAutoDistinguishTargetCardSetting.Value))
                {
                    Boolean.TryParse(isAutoDistinguishTargetCardSetting.Value, out _isAutoDistinguishTargetCard);
                    OnPropertyChanged("IsAutoDistinguishTargetCard");
                }
                var isDeleteRepeartDataSetting = ImportDataServiceProxy.Instance.GetSetting("ISDELETEREPEARTDATA");
                if (isDeleteRepeartDataSetting != null && !string.IsNullOrEmpty(isDeleteRepeartDataSetting.Value))
                {
                    Boolean.TryParse(isDeleteRepeartDataSetting.Value, out _isDeleteRepeartData);
                    OnPropertyChanged("IsDeleteRepeartData");
                }
                var isAutoSynchBankCardUserInfoSetting = ImportDataServiceProxy.Instance.GetSetting("ISAUTOSYNCHBANKCARDUSERINFO");
                if (isAutoSynchBankCardUserInfoSetting != null && !string.IsNullOrEmpty(isAutoSynchBankCardUserInfoSetting.Value))
                {
                    Boolean.TryParse(isAutoSynchBankCardUserInfoSetting.Value, out _isAutoSynchBankCardUserInfo);
                    OnPropertyChanged("IsAutoSynchBankCardUserInfo");
                }
                var isDefaultSetOwnerAccountToRealUserSetting = ImportDataServiceProxy.Instance.GetSetting("ISDEFAULTSETOWNERACCOUNTTOREALUSER");
                if (isDefaultSetOwnerAccountToRealUserSetting != null && !string.IsNullOrEmpty(isDefaultSetOwnerAccountToRealUserSetting.Value))
                {
                    Boolean.TryParse(isDefaultSetOwnerAccountToRealUserSetting.Value, out _isDefaultSetOwnerAccountToRealUser);
                    OnPropertyChanged("IsDefaultSetOwnerAccountToRealUser");
                }
                var bankCardRuleSetting = ImportDataServiceProxy.Instance.GetSetting("BANKCARDRULE");
                if (bankCardRuleSetting != null && !string.IsNullOrEmpty(bankCardRuleSetting.Value))
                {
                    // The pattern text is taken as stored, without checking that it is a valid
                    // regular expression.
                    _bankCardRule = bankCardRuleSetting.Value.ToString();
                    OnPropertyChanged("BankCardRule");
                }
                var isFirstUseCardNoSetting = ImportDataServiceProxy.Instance.GetSetting("ISFIRSTUSECARDNO");
                if (isFirstUseCardNoSetting != null && !string.IsNullOrEmpty(isFirstUseCardNoSetting.Value))
                {
                    // Only IsFirstUseCardNo is notified here, although IsFirstUseBankCoce reads
                    // the same field.
                    Boolean.TryParse(isFirstUseCardNoSetting.Value, out _isFirstUseCardNo);
                    OnPropertyChanged("IsFirstUseCardNo");
                }
                var AccountInitNumberDefaultCardNoSetting = ImportDataServiceProxy.Instance.GetSetting("ACCOUNTINITNUMBERDEFAULT");
                if (AccountInitNumberDefaultCardNoSetting != null && !string.IsNullOrEmpty(AccountInitNumberDefaultCardNoSetting.Value))
                {
                    // Assigned through the property, so its setter raises the notification; the
                    // text is not checked until save.
                    AccountInitNumberDefault = AccountInitNumberDefaultCardNoSetting.Value;
                }

            }
            catch (Exception ex)
            {
                ToolDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Splits each default template's ContentRule on the literal ")|(" and strips the outer
        /// brackets, reversing SaveTemplateFileMatchRule's join. For example, "(a)|(b)|(c)|(d)"
        /// splits into "(a", "b", "c", "d)", and trimming gives a, b, c and d. The flow rule needs
        /// at least four parts and the open-account rule five, or the indexing throws. TrimStart
        /// and TrimEnd remove every leading '(' and trailing ')', so a rule that itself begins or
        /// ends with a bracket loses that bracket.
        /// </summary>
        private void LoadTemplateFileMatchRule()
        {
            this.FlowTemplate = ImportHelper.GetDefaultMap(RelationshipDepict.Dto.Enum.TemplateTypes.银行流水模板);
            // Backing fields are set directly, so no change notification is raised for these rule
            // values.
            this.flowMinMatch = FlowTemplate.MinMatch;
            this.flowAccountRule = FlowTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[0].TrimStart('(').TrimEnd(')');
            this.flowOtherAccountRule = FlowTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[1].TrimStart('(').TrimEnd(')');
            this.flowTradeTimeRule = FlowTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[2].TrimStart('(').TrimEnd(')');
            this.flowTradeMoneyRule = FlowTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[3].TrimStart('(').TrimEnd(')');
            this.OpenAccountTemplate = ImportHelper.GetDefaultMap(RelationshipDepict.Dto.Enum.TemplateTypes.开户信息模板);
            this.openAccountMinMacth = OpenAccountTemplate.MinMatch;
            this.openAccountBankNameRule = OpenAccountTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[0].TrimStart('(').TrimEnd(')');
            this.openAccountNameRule = OpenAccountTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[1].TrimStart('(').TrimEnd(')');
            this.openAccountStateRule = OpenAccountTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[2].TrimStart('(').TrimEnd(')');
            this.openAccountIDCardRule = OpenAccountTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[3].TrimStart('(').TrimEnd(')');
            this.openAccountDateRule = OpenAccountTemplate.ContentRule.Split(new string[] { ")|(" }, StringSplitOptions.None)[4].TrimStart('(').TrimEnd(')');
        }

        /// <summary>
        /// Rebuilds each ContentRule as bracketed alternatives joined by '|'. For example, rules a,
        /// b, c and d give "(a)|(b)|(c)|(d)", which LoadTemplateFileMatchRule splits back. Both
        /// templates are then converted to XML by ImportHelper and sent to the template service for
        /// their template type. Both templates must have been loaded first, because they are
        /// dereferenced here.
        /// </summary>
        private void SaveTemplateFileMatchRule()
        {
            this.FlowTemplate.MinMatch = FlowMinMatch;
            this.FlowTemplate.ContentRule = "(" + FlowAccountRule + ")" + "|" + "(" + FlowOtherAccountRule + ")" + "|" + "(" + FlowTradeTimeRule + ")" + "|" + "(" + FlowTradeMoneyRule + ")";
            this.OpenAccountTemplate.MinMatch = OpenAccountMinMacth;
            this.OpenAccountTemplate.ContentRule = "(" + OpenAccountBankNameRule + ")" + "|" + "(" + OpenAccountNameRule + ")" + "|" + "(" + OpenAccountStateRule + ")" + "|" + "(" + OpenAccountIDCardRule + ")" + "|" + "(" + OpenAccountDateRule + ")";
            string flow = ImportHelper.GetDefaultMapXml(this.FlowTemplate);
            ImportTemplateServiceProxy.Instance.UpdateDefaultMaps(TemplateTypes.银行流水模板, flow);
            string openAccount = ImportHelper.GetDefaultMapXml(this.OpenAccountTemplate);
            ImportTemplateServiceProxy.Instance.UpdateDefaultMaps(TemplateTypes.开户信息模板, openAccount);
        }
        /// <summary>
        /// Default currency rows, built here only when no rates are stored. None of them is
        /// deletable, and each exchange rate is a fixed number.
        /// </summary>
        private List<CurrencyExchangeModel> GenerateDefaultCurrencySetting()
        {
            return new List<CurrencyExchangeModel>()
            {
                new CurrencyExchangeModel()
                {
                    // A matching rule may list several terms; this row's rule holds two terms
                    // separated by '、', while the other rows hold one code each.
                    CurrencyName="美元",
                    MatchingRule="USD、美元",
                    ExchangeRate=6.4,
                    ShowDelButton=false,
                    ShowAddButton=false
                },
                new CurrencyExchangeModel()
                {
                    CurrencyName="日元",
                    MatchingRule="JPY",
                    ExchangeRate=0.064,
                    ShowDelButton=false,
                    ShowAddButton=false
                },
                new CurrencyExchangeModel()
                {
                    CurrencyName="欧元",
                    MatchingRule="EUR",
                    ExchangeRate=8.13,
                    ShowDelButton=false,
                    ShowAddButton=false
                },
                new CurrencyExchangeModel()
                {
                    CurrencyName="港元",
                    MatchingRule="HKD",
                    ExchangeRate=0.88,
                    ShowDelButton=false,
                    ShowAddButton=false
                },
                new CurrencyExchangeModel()
                {
                    CurrencyName="英镑",
                    MatchingRule="GBP",
                    ExchangeRate=9.13,
                    ShowAddButton=false,
                    ShowDelButton=false
                }
            };
        }
        /// <summary>
        /// ShowDelButton and IsDefault are inverses, so a deletable row is saved as non-default.
        /// ShowAddButton is not carried over.
        /// </summary>
        private RelationshipDepict.Dto.CurrencyExchangePO WrapToPO(CurrencyExchangeModel item)
        {
            return new RelationshipDepict.Dto.CurrencyExchangePO()
            {
                CurrencyName = item.CurrencyName,
                MatchingRule = item.MatchingRule,
                ExchangeRate = item.ExchangeRate,
                IsDefault = !item.ShowDelButton
            };
        }
        /// <summary>
        /// Restores ShowDelButton from IsDefault. ShowAddButton is not set here; LoadConfig sets it
        /// on the last row.
        /// </summary>
        private CurrencyExchangeModel WrapToVM(RelationshipDepict.Dto.CurrencyExchangePO item)
        {
            return new CurrencyExchangeModel()
            {
                CurrencyName = item.CurrencyName,
                MatchingRule = item.MatchingRule,
                ExchangeRate = item.ExchangeRate,
                ShowDelButton = !item.IsDefault
            };
        }
        /// <summary>
        /// Copies the four bias fields one-to-one. The WrapToVM overload below is its reverse, so a
        /// new field must be added to both.
        /// </summary>
        private RelationshipDepict.Dto.ImportSettingPO WrapToPO(ImportSettingModel item)
        {
            return new RelationshipDepict.Dto.ImportSettingPO()
            {
                DayBias = item.DayBias,
                HourBias = item.HourBias,
                MiniteBias = item.MiniteBias,
                SecondBias = item.SecondBias
            };
        }
        /// <summary>
        /// Expects a non-null item; LoadConfig passes whatever the stored JSON deserializes to.
        /// </summary>
        private ImportSettingModel WrapToVM(RelationshipDepict.Dto.ImportSettingPO item)
        {
            return new ImportSettingModel()
            {
                DayBias = item.DayBias,
                HourBias = item.HourBias,
                MiniteBias = item.MiniteBias,
                SecondBias = item.SecondBias
            };
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


    }
}
