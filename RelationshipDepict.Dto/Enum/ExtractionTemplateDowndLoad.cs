/*
 * Defines the template, title, download-state, import-display-state and template-source enums.
 * Members that DataContract serialization writes go out by name, so renaming a Chinese member
 * changes its serialized form while its number stays the same.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum TemplateTypes
    {
        [EnumMember]
        银行流水模板 = 0,

        /// <summary>
        /// Numbering jumps from 0 to 3 here, so 1 and 2 are not TemplateTypes members.
        /// </summary>
        [EnumMember]
        开户信息模板 = 3,

        [EnumMember]
        微信流水模板 = 4,

        [EnumMember]
        支付宝流水模板 = 5,

        [EnumMember]
        微信财付通注册模板 = 6,

        [EnumMember]
        支付宝注册模板 = 7,

        [EnumMember]
        邮政查询结果模板 = 8,

        [EnumMember]
        话单清单模板 = 9,

        [EnumMember]
        人员模板 = 10,

        [EnumMember]
        基站码模板 = 11,

        [EnumMember]
        特服号模板 = 12,

        [EnumMember]
        自定义模板 = 13,

        [EnumMember]
        手机资料模板 = 14,

        // Template types of their own, numbered after the ones above.
        [EnumMember]
        PersonForThink = 15,
        [EnumMember]
        TxnMsg = 16,
        [EnumMember]
        Sex = 17,
        [EnumMember]
        默认模板 = 18,
        [EnumMember]
        其他图谱 = 19,
        [EnumMember]
        短信 = 20,
        [EnumMember]
        话单 = 21,
        [EnumMember]
        微信 = 22,
        [EnumMember]
        qq = 23,
        [EnumMember]
        开房信息 = 24,
        [EnumMember]
        淘宝 = 25
    }

    /// <summary>
    /// 标题类型
    /// </summary>
    [DataContract]
    public enum TitleTypes
    {
        /// <summary>
        /// 账号
        /// </summary>
        [EnumMember]
        账号 = 1,

        /// <summary>
        /// 流水
        /// </summary>
        [EnumMember]
        流水 = 2,

        /// <summary>
        /// TitleTypes starts at 1, so an unset field of this type holds 0 and matches no member.
        /// </summary>
        [EnumMember]
        人员 = 3,

        [EnumMember]
        组织 = 4,

        [EnumMember]
        档案 = 5
    }

    /// <summary>
    /// 模板下载的状态枚举
    /// </summary>
    public enum TemplateImport
    {
        /// <summary>
        /// No explicit values here: 未下载 is 0, and so also the default of an unset field, then 下载完成
        /// is 1 and 下载失败 2.
        /// </summary>
        [EnumMember]
        未下载,

        [EnumMember]
        下载完成,

        [EnumMember]
        下载失败
    }

    /// <summary>
    /// 展示给用户的209导入状态
    /// </summary>
    public enum TemplateImportForShow
    {
        [EnumMember]
        未登录,

        [EnumMember]
        未开始,

        [EnumMember]
        更新检查中,

        [EnumMember]
        更新检查失败,

        [EnumMember]
        下载中,

        [EnumMember]
        下载完成,

        [EnumMember]
        下载失败,

        /// <summary>
        /// The implicit members above run from 未登录 0 to 下载失败 6, so 7 follows with no gap; adding an
        /// implicit member above would also give 下载失败 the value 7.
        /// </summary>
        [EnumMember]
        CheckForUpdateComplete = 7,
        [EnumMember]
        NeedDownload = 8,
        [EnumMember]
        NotNeedDownload = 9
    }

    /// <summary>
    /// 来源
    /// </summary>
    public enum TemplateSourceEnum
    {
        /// <summary>
        /// 云端全局共享
        /// </summary>
        [EnumMember]
        云端全局共享 = 0,

        /// <summary>
        /// 个人推送
        /// </summary>
        [EnumMember]
        个人推送 = 1,

        /// <summary>
        /// 精简版本（RelationshipDepict 的用户界面用它创建下载管理）
        /// </summary>
        [EnumMember]
        ReduceVersion = 2
    }
}
