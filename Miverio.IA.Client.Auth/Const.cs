/*
 * Holds the string keys that link XAML elements to entries in the Auth version tables, plus a
 * two-member version enum. Each key field's value spells its own field name. A key typed as
 * literal text in XAML therefore matches the constant used when the tables are built.
 */
namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// The fields are static readonly rather than const, so their values cannot serve as switch
    /// case labels or attribute arguments.
    /// </summary>
    public class Const
    {
        /// <summary>
        /// Renaming a value requires the same change wherever XAML spells the key out as text;
        /// otherwise the lookup misses and the element stays unchanged.
        /// </summary>
        public static readonly string Diagram_MainView_lst_ImportBankData = "Diagram_MainView_lst_ImportBankData";
        public static readonly string Diagram_MainView_lst_ImportPhoneData = "Diagram_MainView_lst_ImportPhoneData";
        public static readonly string Diagram_MainView_lst_ImportWXData = "Diagram_MainView_lst_ImportWXData";

        public static readonly string Diagram_MainView_lst_EachOtherTradeAnalysis =
            "Diagram_MainView_lst_EachOtherTradeAnalysis";

        public static readonly string Diagram_MainView_lst_CommonAccountAnalysis =
            "Diagram_MainView_lst_CommonAccountAnalysis";

        public static readonly string Diagram_MainView_lst_DirectPhoneAnalysis =
            "Diagram_MainView_lst_DirectPhoneAnalysis";

        public static readonly string Diagram_MainView_lst_CommonPhoneAnalysis =
            "Diagram_MainView_lst_CommonPhoneAnalysis";
        public static readonly string Diagram_MainView_lst_FilterPanel = "Diagram_MainView_lst_FilterPanel";
        public static readonly string Client_MainView_lst_BasicDataInfo = "Client_MainView_lst_BasicDataInfo";
        public static readonly string Client_MainView_lst_TemplateManage = "Client_MainView_lst_TemplateManage";
        public static readonly string Client_MainView_lst_Community = "Client_MainView_lst_Community";

        public static readonly string Client_SystemManageEntryView_lst_BankParamSetting =
            "Client_SystemManageEntryView_lst_BankParamSetting";

        public static readonly string Client_SystemManageEntryView_lst_PhoneParamSetting =
            "Client_SystemManageEntryView_lst_PhoneParamSetting";

        public static readonly string Client_SystemManageEntryView_lst_WXParamSetting =
            "Client_SystemManageEntryView_lst_WXParamSetting";
        public static readonly string Diagram_MainView_rdb_DataManagement = "Diagram_MainView_rdb_DataManagement";
        public static readonly string Diagram_MainView_rdb_BattleAnaly = "Diagram_MainView_rdb_BattleAnaly";
        public static readonly string Diagram_MainView_rdb_RelationDiagram = "Diagram_MainView_rdb_RelationDiagram";
        /// <summary>
        /// Brain keys tag the partner role items of the thinking map's partner menu.
        /// </summary>
        public static readonly string Brain_SetOrganizer_FriendMenuItem = "Brain_SetOrganizer_FriendMenuItem";
        /// <summary>
        /// Like Brain_SetOrganizer_FriendMenuItem, these keys have no entry in any Auth table, so
        /// tagging an element with one changes nothing there.
        /// </summary>
        public static readonly string Brain_SetCooperator_FriendMenuItem = "Brain_SetCooperator_FriendMenuItem";
        public static readonly string Brain_SetReader_FriendMenuItem = "Brain_SetReader_FriendMenuItem";
    }

    /// <summary>
    /// The members take default values 个人版 = 0 and 专业版 = 1. The Auth tables key on GrantVersonEnum
    /// names, not on this enum.
    /// </summary>
    public enum VersonTypes
    {
        个人版,

        专业版
    }
}
