using System;

namespace RelationshipDepict.Import
{
    using System.Windows;
    using System.Xml.Serialization;

    using Miverio.IA.Client.Windows;
    using Miverio.IA.Infrastructure.Core;

    using RelationshipDepict.Interface;

    using Telerik.Windows.Controls;

    /// <summary>
    /// NameConstants
    /// </summary>
    public class NameConstants
    {
        /// <summary>
        /// 银行卡明细号码去重复
        /// </summary>
        public const string BANKCARDDETAILSCHECKREPEAT = "BANKCARDDETAILSCHECKREPEAT";

        /// <summary>
        /// 话单通话去重复
        /// </summary>
        public const string PHONEDETAILSCHECKREPEAT = "PHONEDETAILSCHECKREPEAT";

        /// <summary>
        /// 银行卡账号信息去重复
        /// </summary>
        public const string BANKCARDUSERINFOCHECKREPEAT = "BANKCARDUSERINFOCHECKREPEAT";

        /// <summary>
        /// 导入生成人物依据卡
        /// </summary>
        public const string IMPORTCREATEPERSONBYBANKCARD = "IMPORTCREATEPERSONBYBANKCARD";

        /// <summary>
        /// 导入生成人物依据电话
        /// </summary>
        public const string IMPORTCREATEPERSONBYPHONE = "IMPORTCREATEPERSONBYPHONE";

        /// <summary>
        /// CSV分隔符
        /// </summary>
        public const string CSVSeparator = "CSVSeparator";

        /// <summary>
        /// TXT 分割符
        /// </summary>
        public const string TXTSeparator = "TXTSeparator";

        /// <summary>
        /// 是否自动补全卡号
        /// </summary>
        public const string ISAUTOCARDNULLTOFILL = "ISAUTOCARDNULLTOFILL";

        /// <summary>
        /// 自动识别标的卡片
        /// </summary>
        public const string ISAUTODISTINGUISHTARGETCARD = "ISAUTODISTINGUISHTARGETCARD";

        /// <summary>
        /// 是否需要保存  清除了的重复数据
        /// </summary>
        public const string ISDELETEREPEARTDATA = "ISDELETEREPEARTDATA";

        /// <summary>
        /// 自动同步账号信息是否
        /// </summary>
        public const string ISAUTOSYNCHBANKCARDUSERINFO = "ISAUTOSYNCHBANKCARDUSERINFO";

        /// <summary>
        /// 默认将银行账主账户设置成实际用户是否
        /// </summary>
        public const string ISDEFAULTSETOWNERACCOUNTTOREALUSER = "ISDEFAULTSETOWNERACCOUNTTOREALUSER";

        /// <summary>
        /// 银行匹配规则导入类型
        /// </summary>
        public const string BANKCARDRULE = "BANKCARDRULE";
        /// <summary>
        /// 是否优先使用卡号自动补全
        /// </summary>
        public const string ISFIRSTUSECARDNO = "ISFIRSTUSECARDNO";
       /// <summary>
       /// 账户名称默认值
       /// </summary>
        public const string ACCOUNTINITNUMBERDEFAULT = "ACCOUNTINITNUMBERDEFAULT";


        /// <summary>
        /// 业务设置 图标存储
        /// </summary>
        public const string IconCollectionKey = "IconCollectionKey";
        /// <summary>
        /// 业务设置 交易相同判定范围
        /// </summary>
        public const string DumplicateTradeDeviationRangeKey = "DumplicateTradeDeviationRangeKey";

        /// <summary>
        /// Setting key for exchange rates. As with the other keys here, the string equals the
        /// constant name, so changing the string changes which setting is addressed.
        /// </summary>
        public const string ExchangeRateKey = "ExchangeRateKey";
    }


    /// <summary>
    /// CurrencyRateModel
    /// </summary>
    [Serializable]
    public class CurrencyRateModel
    {
        /// <summary>
        /// 币种
        /// </summary>
        public string Currency { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public double Rate { get; set; }

        public string Identifying { get; set; }

        /// <summary>
        /// 对应当前导出版本 是否是默认汇率 true
        /// </summary>
        public bool IsDefault { get; set; }


    }


    /// <summary>
    /// ImportSettingModel
    /// </summary>
    [Serializable]
    public class ImportSettingModel: ViewModelBase
    {
        /// <summary>
        /// 天偏差
        /// </summary>
        private int _dayBias = 1;

        /// <summary>
        /// 天偏差
        /// </summary>
        public int DayBias
        {
            // Defaults to one day, while the hour, minute and second offsets default to zero.
            get
            {
                return this._dayBias;
            }
            set
            {
                // There is no equality check, so every assignment raises a notification, even with
                // the same value.
                this._dayBias = value;
                // The name is passed as a literal, so renaming DayBias without changing this
                // string leaves bindings on it unrefreshed.
                this.OnPropertyChanged("DayBias");
            }
        }

        /// <summary>
        /// 小时偏差
        /// </summary>
        private int _hourBias = 0;

        /// <summary>
        /// 小时偏差
        /// </summary>
        public int HourBias
        {
            get
            {
                return this._hourBias;
            }
            set
            {
                this._hourBias = value;
                // This literal must match the property name HourBias exactly.
                this.OnPropertyChanged("HourBias");
            }
        }

        /// <summary>
        /// 分钟偏差
        /// </summary>
        private int _miniteBias = 0;

        /// <summary>
        /// 分钟偏差
        /// </summary>
        public int MiniteBias
        {
            get
            {
                return this._miniteBias;
            }
            set
            {
                this._miniteBias = value;
                // The string must match the property as spelled, MiniteBias, and not a corrected
                // spelling.
                this.OnPropertyChanged("MiniteBias");
            }
        }

        /// <summary>
        /// 秒偏差
        /// </summary>
        private int _secondBias = 0;

        /// <summary>
        /// 秒偏差
        /// </summary>
        public int SecondBias
        {
            get
            {
                return this._secondBias;
            }
            set
            {
                this._secondBias = value;
                // This literal must match the property name SecondBias exactly.
                this.OnPropertyChanged("SecondBias");
            }
        }
    }
}
