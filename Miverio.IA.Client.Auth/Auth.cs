/*
 * Controls which WPF elements are shown according to the product version. XAML tags a UIElement
 * with the attached AuthKey string. When that value changes, the callback picks a per-version
 * table by the current product's enum name, then applies the matching AuthModel to the element's
 * Visibility or IsEnabled. The static constructor fills AuthDics with five such tables before the
 * class is first used. If the current product has no table, lookup falls back to the 试用版 table. An
 * element keeps its state when its key is null, empty or absent from the chosen table.
 */
using System.Collections.Generic;
using System.Windows;
using Miverio.IA.Client.Common;
using ThinkingTools.Admin.Security.Enum;

namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// Owner type of the AuthKey attached property. It carries no instance state: every member is
    /// static, and callers only use the property, its accessors and the shared tables.
    /// </summary>
    public class Auth
    {
        /// <summary>
        /// The outer key is a GrantVersonEnum member name from ToString(). The inner key is an
        /// AuthKey value such as a Const field. The value is the setting to apply. readonly fixes
        /// only the reference, so entries can still be added or replaced at run time. Such a change
        /// affects only later callbacks, never elements that were already tagged.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, AuthModel>> AuthDics;


        /// <summary>
        /// Registered as attached so any DependencyObject can carry it in XAML as Auth.AuthKey. The
        /// metadata gives no default value, so the value starts as null. WPF raises the callback
        /// only when the value actually changes, so setting the same key twice applies it once.
        /// </summary>
        public static readonly DependencyProperty AuthKeyProperty = DependencyProperty.RegisterAttached("AuthKey",
            typeof(string), typeof(Auth),
            new PropertyMetadata(AuthKeyPropertyChanged));

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each version name can be registered only
        /// once. A throw here would surface as a TypeInitializationException and make the whole
        /// type unusable.
        /// </summary>
        static Auth()
        {
            // Filled only inside this constructor, which completes before the callback can read
            // it.
            AuthDics = new Dictionary<string, Dictionary<string, AuthModel>>();

            // Each Init method builds a new dictionary with the same 17 keys, all targeting
            // Visibility; the tables differ only in the values. A key added to Const takes effect
            // only for versions whose table also gets an entry for it. Under other versions,
            // tagged elements stay as they are.
            Dictionary<string, AuthModel> tryVersonDic = InitPersonal_Try_VersonDic();
            Dictionary<string, AuthModel> personal_basicVersonDic = InitPersonal_Basic_VersonDic();
            Dictionary<string, AuthModel> personal_analyVersonDic = InitPersonal_Ananly_VersonDic();
            Dictionary<string, AuthModel> prefessionalVersonDic = InitPrefessionalVersonDic();
            Dictionary<string, AuthModel> ungrantedVersonDic = InitUngranted_VersonDic();

            // The keys are the enum names produced by ToString(). The callback compares them with
            // SystemContext.Product.GetCurrentEnum().ToString(), so a version is found only when
            // that call yields one of these five names. Renaming an enum member changes the key
            // that must match.
            AuthDics.Add(GrantVersonEnum.试用版.ToString(), tryVersonDic);
            AuthDics.Add(GrantVersonEnum.个人_查询专用版.ToString(), personal_basicVersonDic);
            AuthDics.Add(GrantVersonEnum.个人_分析专用版.ToString(), personal_analyVersonDic);
            AuthDics.Add(GrantVersonEnum.专业版.ToString(), prefessionalVersonDic);
            AuthDics.Add(GrantVersonEnum.未授权.ToString(), ungrantedVersonDic);
        }

        /// <summary>
        /// The Get/SetAuthKey names follow the attached-property accessor pattern that the XAML
        /// parser needs in order to resolve Auth.AuthKey. Returns null when no key has been set.
        /// </summary>
        public static string GetAuthKey(DependencyObject dp)
        {
            return (string) dp.GetValue(AuthKeyProperty);
        }

        /// <summary>
        /// Writes through SetValue, so setting a key from code runs the same change callback as
        /// setting it in XAML.
        /// </summary>
        public static void SetAuthKey(DependencyObject dp, string value)
        {
            dp.SetValue(AuthKeyProperty, value);
        }

        /// <summary>
        /// Applies the table entry for the new key to the element in place and never reverts
        /// earlier changes. Clearing the key, or switching to a key the table lacks, leaves the
        /// element as the last applied entry made it.
        /// </summary>
        private static void AuthKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every exception is caught and dropped, so the element keeps its prior state. An
            // example is SetValue rejecting a PropertyValue of the wrong type for the target
            // property.
            try
            {
                // Starts from the 试用版 table. It is kept when the current product's name has no
                // entry in AuthDics, so an unrecognized version sees the trial values.
                Dictionary<string, AuthModel> authDic = new Dictionary<string, AuthModel>();

                //设定一个默认值
                authDic = AuthDics[GrantVersonEnum.试用版.ToString()];

                // Visibility and IsEnabled are UIElement properties, so any other DependencyObject
                // carrying the key is skipped without error.
                UIElement ui = d as UIElement;
                if (ui == null)
                {
                    return;
                }

                // NewValue is null when the key is cleared. Turning it into an empty string lets
                // both null and empty leave through the one test below.
                var authKeyValue = e.NewValue?.ToString() ?? "";
                if (string.IsNullOrEmpty(authKeyValue))
                {
                    return;
                }

                //获取用户授权信息
                if (AuthDics.ContainsKey(SystemContext.Product.GetCurrentEnum().ToString()))
                {
                    // For example, when the current product is 专业版, its table replaces the trial
                    // fallback chosen above.
                    authDic = AuthDics[SystemContext.Product.GetCurrentEnum().ToString()];
                }

                //符合验证格式
                if (authDic.ContainsKey(authKeyValue))
                {
                    // Reached only for keys present in the chosen table. Other keys, such as the
                    // Brain_ ones in Const, fall through and leave the element untouched.
                    AuthModel authModel = authDic[authKeyValue];
                    // Dictionary values may be null; such an entry leaves the element unchanged
                    // rather than throwing.
                    if (authModel == null)
                    {
                        return;
                    }

                    // TargetProperty is compared as an exact, case-sensitive string, so
                    // "visibility" matches neither branch and nothing is set. Worked example: key
                    // Client_MainView_lst_Community under 专业版 sets Visibility.Collapsed. Under
                    // 试用版, 个人_查询专用版 or 未授权 it sets Visibility.Visible.
                    if (authModel.TargetProperty == "Visibility")
                    {
                        // SetValue stores a local value. A local value outranks style setters and
                        // triggers, so a style cannot bring back an element collapsed here.
                        // PropertyValue must be a boxed Visibility.
                        ui.SetValue(UIElement.VisibilityProperty, authModel.PropertyValue);
                    }
                    else if (authModel.TargetProperty == "IsEnabled")
                    {
                        // Taken by entries whose TargetProperty is IsEnabled; PropertyValue must
                        // then be a boxed bool.
                        ui.SetValue(UIElement.IsEnabledProperty, authModel.PropertyValue);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 初始化权限Key-Value字典
        /// </summary>
        private static Dictionary<string, AuthModel> InitPersonal_Try_VersonDic()
        {
            // Table for 试用版: 16 keys are Collapsed and only Client_MainView_lst_Community is
            // Visible. It doubles as the fallback table in the change callback.
            Dictionary<string, AuthModel> Auth_KeyValueDic = new Dictionary<string, AuthModel>()
            {
                {
                    Const.Diagram_MainView_lst_ImportBankData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加银行卡数据
                {
                    Const.Diagram_MainView_lst_ImportPhoneData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加电信数据
                {
                    Const.Diagram_MainView_lst_ImportWXData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加微信数据
                {
                    Const.Diagram_MainView_lst_EachOtherTradeAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //互转账分析
                {
                    Const.Diagram_MainView_lst_CommonAccountAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //共同对手账分析
                {
                    Const.Diagram_MainView_lst_DirectPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //直接通话分析
                {
                    Const.Diagram_MainView_lst_CommonPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //共同联系人分析
                {
                    Const.Diagram_MainView_lst_FilterPanel,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //数据筛选器
                {
                    Const.Client_MainView_lst_BasicDataInfo,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //基础数据项
                {
                    Const.Client_MainView_lst_TemplateManage,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //模板管理
                {
                    Const.Client_SystemManageEntryView_lst_BankParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //银行数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_PhoneParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //话单数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_WXParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //微信数据参数设置

                //头部菜单栏
                {
                    Const.Diagram_MainView_rdb_DataManagement,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //数据管理
                {
                    Const.Diagram_MainView_rdb_BattleAnaly,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //串并分析
                {
                    Const.Diagram_MainView_rdb_RelationDiagram,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //关系图
                {
                    Const.Client_MainView_lst_Community,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                } //案件社区
            };
            // Every call builds new AuthModel objects, so no two version tables share an entry,
            // and editing one version's model never alters another.
            return Auth_KeyValueDic;
        }

        /// <summary>
        /// 初始化权限Key-Value字典
        /// </summary>
        private static Dictionary<string, AuthModel> InitPersonal_Basic_VersonDic()
        {
            // Table for 个人_查询专用版: entry for entry the same values as the trial table, with 16 keys
            // Collapsed and Community Visible. It is built separately, so the two can diverge by
            // editing one method.
            Dictionary<string, AuthModel> Auth_KeyValueDic = new Dictionary<string, AuthModel>()
            {
                {
                    Const.Diagram_MainView_lst_ImportBankData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加银行卡数据
                {
                    Const.Diagram_MainView_lst_ImportPhoneData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加电信数据
                {
                    Const.Diagram_MainView_lst_ImportWXData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加微信数据
                {
                    Const.Diagram_MainView_lst_EachOtherTradeAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //互转账分析
                {
                    Const.Diagram_MainView_lst_CommonAccountAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //共同对手账分析
                {
                    Const.Diagram_MainView_lst_DirectPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //直接通话分析
                {
                    Const.Diagram_MainView_lst_CommonPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //共同联系人分析
                {
                    Const.Diagram_MainView_lst_FilterPanel,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //数据筛选器
                {
                    Const.Client_MainView_lst_BasicDataInfo,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //基础数据项
                {
                    Const.Client_MainView_lst_TemplateManage,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //模板管理
                {
                    Const.Client_SystemManageEntryView_lst_BankParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //银行数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_PhoneParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //话单数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_WXParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //微信数据参数设置

                //头部菜单栏
                {
                    Const.Diagram_MainView_rdb_DataManagement,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //数据管理
                {
                    Const.Diagram_MainView_rdb_BattleAnaly,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //串并分析
                {
                    Const.Diagram_MainView_rdb_RelationDiagram,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //关系图
                {
                    Const.Client_MainView_lst_Community,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                } //案件社区
            };
            // Its key set must stay in step with the other four methods. A key missing here leaves
            // elements unchanged under this version instead of hiding them.
            return Auth_KeyValueDic;
        }

        /// <summary>
        /// 初始化权限Key-Value字典
        /// </summary>
        private static Dictionary<string, AuthModel> InitPersonal_Ananly_VersonDic()
        {
            // Table for 个人_分析专用版: all 17 keys are Visible, including
            // Client_MainView_lst_Community.
            Dictionary<string, AuthModel> Auth_KeyValueDic = new Dictionary<string, AuthModel>()
            {
                {
                    Const.Diagram_MainView_lst_ImportBankData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //添加银行卡数据
                {
                    Const.Diagram_MainView_lst_ImportPhoneData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //添加电信数据
                {
                    Const.Diagram_MainView_lst_ImportWXData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //添加微信数据
                {
                    Const.Diagram_MainView_lst_EachOtherTradeAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //互转账分析
                {
                    Const.Diagram_MainView_lst_CommonAccountAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //共同对手账分析
                {
                    Const.Diagram_MainView_lst_DirectPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //直接通话分析
                {
                    Const.Diagram_MainView_lst_CommonPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //共同联系人分析
                {
                    Const.Diagram_MainView_lst_FilterPanel,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //数据筛选器
                {
                    Const.Client_MainView_lst_BasicDataInfo,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //基础数据项
                {
                    Const.Client_MainView_lst_TemplateManage,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //模板管理
                {
                    Const.Client_SystemManageEntryView_lst_BankParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //银行数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_PhoneParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //话单数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_WXParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //微信数据参数设置

                //头部菜单栏
                {
                    Const.Diagram_MainView_rdb_DataManagement,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //数据管理
                {
                    Const.Diagram_MainView_rdb_BattleAnaly,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //串并分析
                {
                    Const.Diagram_MainView_rdb_RelationDiagram,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //关系图
                {
                    Const.Client_MainView_lst_Community,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                } //案件社区
            };
            // Differs from the 专业版 table only in the Community entry, which stays Visible here.
            return Auth_KeyValueDic;
        }


        /// <summary>
        /// 初始化权限Key-Value字典
        /// </summary>
        private static Dictionary<string, AuthModel> InitPrefessionalVersonDic()
        {
            // Table for 专业版: the 16 feature keys are Visible and only
            // Client_MainView_lst_Community is Collapsed, the reverse of the trial table.
            Dictionary<string, AuthModel> Auth_KeyValueDic = new Dictionary<string, AuthModel>()
            {
                {
                    Const.Diagram_MainView_lst_ImportBankData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //添加银行卡数据
                {
                    Const.Diagram_MainView_lst_ImportPhoneData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //添加电信数据
                {
                    Const.Diagram_MainView_lst_ImportWXData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //添加微信数据
                {
                    Const.Diagram_MainView_lst_EachOtherTradeAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //互转账分析
                {
                    Const.Diagram_MainView_lst_CommonAccountAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //共同对手账分析
                {
                    Const.Diagram_MainView_lst_DirectPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //直接通话分析
                {
                    Const.Diagram_MainView_lst_CommonPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //共同联系人分析
                {
                    Const.Diagram_MainView_lst_FilterPanel,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //数据筛选器
                {
                    Const.Client_MainView_lst_BasicDataInfo,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //基础数据项
                {
                    Const.Client_MainView_lst_TemplateManage,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //模板管理
                {
                    Const.Client_SystemManageEntryView_lst_BankParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //银行数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_PhoneParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //话单数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_WXParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //微信数据参数设置

                //头部菜单栏
                {
                    Const.Diagram_MainView_rdb_DataManagement,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //数据管理
                {
                    Const.Diagram_MainView_rdb_BattleAnaly,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //串并分析
                {
                    Const.Diagram_MainView_rdb_RelationDiagram,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                }, //关系图
                {
                    Const.Client_MainView_lst_Community,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                } //案件社区
            };
            // Under this version, an element tagged with the Community key is hidden and every
            // other tagged element is shown.
            return Auth_KeyValueDic;
        }

        /// <summary>
        /// 初始化权限Key-Value字典
        /// </summary>
        private static Dictionary<string, AuthModel> InitUngranted_VersonDic()
        {
            // Table for 未授权: the same values as the trial table, with 16 keys Collapsed and
            // Community Visible.
            Dictionary<string, AuthModel> Auth_KeyValueDic = new Dictionary<string, AuthModel>()
            {
                {
                    Const.Diagram_MainView_lst_ImportBankData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加银行卡数据
                {
                    Const.Diagram_MainView_lst_ImportPhoneData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加电信数据
                {
                    Const.Diagram_MainView_lst_ImportWXData,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //添加微信数据
                {
                    Const.Diagram_MainView_lst_EachOtherTradeAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //互转账分析
                {
                    Const.Diagram_MainView_lst_CommonAccountAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //共同对手账分析
                {
                    Const.Diagram_MainView_lst_DirectPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //直接通话分析
                {
                    Const.Diagram_MainView_lst_CommonPhoneAnalysis,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //共同联系人分析
                {
                    Const.Diagram_MainView_lst_FilterPanel,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //数据筛选器
                {
                    Const.Client_MainView_lst_BasicDataInfo,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //基础数据项
                {
                    Const.Client_MainView_lst_TemplateManage,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //模板管理
                {
                    Const.Client_SystemManageEntryView_lst_BankParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //银行数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_PhoneParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //话单数据参数设置
                {
                    Const.Client_SystemManageEntryView_lst_WXParamSetting,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //微信数据参数设置

                //头部菜单栏
                {
                    Const.Diagram_MainView_rdb_DataManagement,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //数据管理
                {
                    Const.Diagram_MainView_rdb_BattleAnaly,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //串并分析
                {
                    Const.Diagram_MainView_rdb_RelationDiagram,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Collapsed}
                }, //关系图
                {
                    Const.Client_MainView_lst_Community,
                    new AuthModel() {TargetProperty = "Visibility", PropertyValue = Visibility.Visible}
                } //案件社区
            };
            // Registered under the 未授权 name in the static constructor and selected only when the
            // current product reports that name.
            return Auth_KeyValueDic;
        }
    }
}
