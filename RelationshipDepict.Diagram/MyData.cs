/*
 * Holds fixed identifiers and display values shared by the diagram code, plus a plain holder for a
 * mouse position with node, link and group data as text. Constant pairs each reserved element kind
 * with a fixed id string, a type name taken from the element type enum, and a display name.
 * DictionaryType lists fixed dictionary ids as string constants.
 */
using System;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 固定值
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 审讯笔录上手机号类型保留字段
        /// </summary>
        public static readonly string PHONE_ELEMENT_ETypeID = "795e40e0-30a7-11eb-bb11-309c236fc0be";
        /// <summary>
        /// Uses static readonly rather than const because the value comes from ToString at run
        /// time. Like the id fields here, it is read at run time by referencing assemblies, so a
        /// change needs no rebuild of those callers.
        /// </summary>
        public static readonly string PHONE_ELEMENT_EType = Dto.Enum.ElementTypeEnum.PHONE.ToString();
        public static readonly string PHONE_ELEMENT_EName = "手机号码";
        /// <summary>
        /// 审讯笔录上账户保留字段
        /// </summary>
        public static readonly string ACCOUNT_ELEMENT_ETypeID = "7e1a06c3-30a7-11eb-bb11-309c236fc0be";
        /// <summary>
        /// Follows the same three-part pattern as the phone fields: fixed id, enum-derived type
        /// name, display name.
        /// </summary>
        public static readonly string ACCOUNT_ELEMENT_EType = Dto.Enum.ElementTypeEnum.ACCOUNT.ToString();
        public static readonly string ACCOUNT_ELEMENT_EName = "银行账户";
        /// <summary>
        /// 微信账号保留字段
        /// </summary>
        public static readonly string WECHAT_ELEMENT_ETypeID = "b8f002c9-2641-43c4-aeb5-dfb1d3c93071";
        public static readonly string WECHAT_ELEMENT_EType = Dto.Enum.ElementTypeEnum.WECHAT.ToString();
        public static readonly string WECHAT_ELEMENT_EName = "微信账号";
        /// <summary>
        /// 目标默认颜色
        /// </summary>
        public static string DEFAULTCOLOR = "#FF56A4E5";
    }

    /// <summary>
    /// 参数解析数据
    /// </summary>
    public class CopyData
    {
        /// <summary>
        /// The position is a WPF Point in device-independent units. The three strings hold node,
        /// link and group data as text, and this class does no parsing of them.
        /// </summary>
        public System.Windows.Point MousePosition;
        public string NodeData;
        public string LinkData;
        public string GroupData;
    }

    /// <summary>
    /// These are const, so their values are compiled into any assembly that uses them. Changing one
    /// requires rebuilding those callers, unlike the readonly fields in Constant.
    /// </summary>
    public class DictionaryType
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public const string 涉案角色 = "d3a19355-872a-4d20-8634-7929adc43bb4";
        public const string 所属企业 = "9f3bc8ab-e3da-422b-9ab3-5c02c1adffc3";
        /// <summary>
        /// 职务类型
        /// </summary>
        public const string 职务类型 = "2979e590-111b-466e-bddc-d6ec1e050662";
        /// <summary>
        /// 职务人员
        /// </summary>
        public const string 职务人员 = "40067267-9bb4-49fa-86e7-fc05d470bd77";

        /// <summary>
        /// 涉案对象分类
        /// </summary>
        public const string 对象类型 = "C90525E9-915E-4CD6-B894-0DBD3E26707E";
        /// <summary>
        /// 嫌疑人
        /// </summary>
        public const string 嫌疑人 = "7C010C43-935A-464E-A633-C11B7935077B";
        /// <summary>
        /// 被害人
        /// </summary>
        public const string 被害人 = "DDAC966F-09AC-495E-909E-0434C0E89857";
        /// <summary>
        /// 证人
        /// </summary>
        public const string 证人 = "91CED76F-3E41-4C38-9A21-CC197E7EE6AE";
        /// <summary>
        /// 举报人
        /// </summary>
        public const string 举报人 = "2b779bd9-4e83-4938-a8df-9c9b18fc991b";
        /// <summary>
        /// 群众
        /// </summary>
        public const string 群众 = "fabca9f5-1a56-42f0-877b-b2f89c070f60";
        /// <summary>
        /// 可疑人员
        /// </summary>
        public const string 可疑人员 = "d84eff3b-c71a-4de4-9af8-f243af9f6772";
        /// <summary>
        /// 关系人
        /// </summary>
        public const string 关系人 = "e03658da-98d5-4cb2-8e49-baa0613c6302";
        /// <summary>
        /// 匿名
        /// </summary>
        public const string 匿名 = "fd0be03f-9c19-427b-a994-11ba2835a91b";
        /// <summary>
        /// 场所
        /// </summary>
        public const string 场所 = "17888580-6f04-4dea-b110-69506969a411";
        /// <summary>
        /// 法人代表
        /// </summary>
        public const string 法人代表 = "07a7079b-ec52-4282-b163-f5ab32a985bd";
        /// <summary>
        /// 财务
        /// </summary>
        public const string 财务 = "61cef24f-a699-4b5e-bfeb-87b17f5cc860";

        /// <summary>
        /// 涉案对象来源
        /// </summary>
        public const string 涉案对象来源 = "f27ac3c3-b01b-4445-b67a-6d60a75764f2";
        /// <summary>
        /// 关联内容
        /// </summary>
        public const string 关联内容 = "96833c28-de8b-4bb6-86ae-c6f1ccdbf12c";
        /// <summary>
        /// 关联强度
        /// </summary>
        public const string 关联强度 = "b02c5eb9-bac4-4ef2-a143-e70ff3c167fb";
        /// <summary>
        /// 共同涉案强度
        /// </summary>
        public const string 共同涉案强度 = "7b021921-5011-4fa3-a29e-d9e81749be3a";
    }
}
