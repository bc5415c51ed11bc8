/*
 * Collects string keys and field names as compile-time constants so other code can share one
 * spelling for settings keys, display-item keys, report field headers and query field names. Every
 * constant's value is the same text as its name, so the value can be read off the name. Because
 * they are const, referencing assemblies embed the values when they compile, and a changed value
 * needs those assemblies rebuilt.
 */
namespace RelationshipDepict
{
    public class NameConstants
    {
        #region 微标注导入相关

        /// <summary>
        /// Eleven display-item keys follow, one per kind of item named in each constant.
        /// </summary>
        public const string PersonDisplayItemKey = "PersonDisplayItemKey";
        public const string PhoneDisplayItemKey = "PhoneDisplayItemKey";
        public const string CompanyDisplayItemKey = "CompanyDisplayItemKey";
        public const string BankCardDisplayItemKey = "BankCardDisplayItemKey";
        public const string PlaceDisplayItemKey = "PlaceDisplayItemKey";
        public const string GoodsDisplayItemKey = "GoodsDisplayItemKey";
        public const string EventInfoDisplayItemKey = "EventInfoDisplayItemKey";
        public const string NetworkInfoDisplayItemKey = "NetworkInfoDisplayItemKey";
        public const string TransportInfoDisplayItemKey = "TransportInfoDisplayItemKey";
        public const string VirtualAccountInfoDisplayItemKey = "VirtualAccountInfoDisplayItemKey";
        public const string CustomInfoDisplayItemKey = "CustomInfoDisplayItemKey";

        /// <summary>
        /// Five upper-case keys follow; their values keep the upper-case spelling, so any exact
        /// comparison must use these constants rather than retyped text.
        /// </summary>
        public const string BANKCARDDETAILSCHECKREPEAT = "BANKCARDDETAILSCHECKREPEAT";
        public const string PHONEDETAILSCHECKREPEAT = "PHONEDETAILSCHECKREPEAT";
        public const string BANKCARDUSERINFOCHECKREPEAT = "BANKCARDUSERINFOCHECKREPEAT";
        public const string IMPORTCREATEPERSONBYBANKCARD = "IMPORTCREATEPERSONBYBANKCARD";
        public const string IMPORTCREATEPERSONBYPHONE = "IMPORTCREATEPERSONBYPHONE";

        #endregion



        #region 去重设置相关

        /// <summary>
        /// 流水数据是否使用去重导入分析
        /// </summary>
        [System.Obsolete]
        public const string IS_REMOVE_DUMPLICATE_CALLS_KEY = "IS_REMOVE_DUMPLICATE_CALLS_KEY";
        /// <summary>
        /// 账户数据是否使用去重导入分析
        /// </summary>
        [System.Obsolete]
        public const string IS_REMOVE_DUMPLICATE_BANKACCOUNTS_KEY = "IS_REMOVE_DUMPLICATE_BANKACCOUNTS_KEY";
        /// <summary>
        /// 银行流水数据是否使用去重导入分析
        /// </summary>
        [System.Obsolete]
        public const string IS_REMOVE_DUMPLICATE_BANKSTATEMENT_KEY = "IS_REMOVE_DUMPLICATE_BANKSTATEMENT_KEY";

        #endregion

        #region 图标库相关
        public const string IconCollectionKey = "IconCollectionKey";
        #endregion

        #region  报表字段名

        /// <summary>
        /// Report field names use Chinese identifiers whose values equal the identifiers, so header
        /// text and constant name always match.
        /// </summary>
        public const string 护照号 = "护照号";

        public const string 身份证 = "身份证";

        public const string 手机号 = "手机号";

        public const string 银行账户 = "银行账户";
        public const string 地位作用 = "地位作用";

        public const string 标签 = "标签";

        public const string 描述 = "描述";

        public const string 团伙别名 = "团伙别名";
        public const string 可能使用人 = "可能使用人";
        public const string 机主 = "机主";

        public const string 归属地 = "归属地";
        public const string 地址 = "地址";

        public const string 经营状态 = "经营状态";

        public const string 账户名称 = "账户名称";
        public const string 发生时间 = "发生时间";
        #endregion

        #region  图标查询字段

        /// <summary>
        /// Query field names, kept separate from the report names above; nothing in this class ties
        /// a query name to its report counterpart.
        /// </summary>
        public const string IDCard = "IDCard";
        public const string Passport = "Passport";
        public const string Phone = "Phone";
        public const string BankAccount = "BankAccount";
        public const string Tag = "Tag";
        public const string PositionRole = "PositionRole";
        public const string Remark = "Remark";
        public const string Address = "Address";
        public const string MangeState = "MangeState";
        public const string Nickname = "Nickname";
        public const string MaybeOwner = "MaybeOwner";
        public const string AccountName = "AccountName";
        public const string CallAttributon = "CallAttributon";
        public const string EventTime = "EventTime";
        #endregion

        #region 交易金额转换
        public const string ExchangeRateKey = "ExchangeRateKey";
        #endregion

        #region 流水账户去重方式
        public const string DumplicateTradeDeviationRangeKey = "DumplicateTradeDeviationRangeKey";
        #endregion


    }
}
