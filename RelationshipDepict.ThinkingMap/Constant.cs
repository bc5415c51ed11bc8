using Miverio.IA.Client.Common;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Holds fixed strings and defaults for the mind map. The "...Key" values are lookup names in
    /// attribute dictionaries, so renaming one breaks lookups of values already stored under the
    /// old name.
    /// </summary>
    public static class Constant
    {
        #region  ===常量=== 
        /// <summary>
        /// 中心主题
        /// </summary>
        public const string CenterSubject = "中心主题";

        /// <summary>
        /// 一级主题
        /// </summary>
        public const string FirstSubject = "节点主题";

        /// <summary>
        /// 普通主题
        /// </summary>
        public const string NormalSubject = "子主题";

        /// <summary>
        /// 自由主题
        /// </summary>
        public const string FreedomSubject = "自由主题";

        /// <summary>
        /// zindex值
        /// </summary>
        public const string ZIndexKey = "ZIndex";

        /// <summary>
        /// 字体key
        /// </summary>
        public const string FontKey = "Font";

        /// <summary>
        /// 外观key
        /// </summary>
        public const string AppearanceKey = "Appearance";

        /// <summary>
        /// 显示图标key
        /// </summary>
        public const string DisplayItemKey = "DisplayItem";

        /// <summary>
        /// Key under which the dynamic image layout setting is stored, alongside the other
        /// appearance keys.
        /// </summary>
        public const string ImgDynamicLayoutKey = "ImgDynamicLayout";

        /// <summary>
        /// 连接线样式
        /// </summary>
        public const string LineStylesKey = "LineStyle";

        /// <summary>
        /// 连接线外观
        /// </summary>
        public const string OutlineKey = "Outline";

        /// <summary>
        /// 图元简笔图样式
        /// </summary>
        public const string DiagramStylesKey = "DiagramStyles";

        /// <summary>
        /// 未知
        /// </summary>
        public const string ObjectDefaultShow = "未知";



        /// <summary>
        /// 简笔图默认停靠位置
        /// </summary>
        public const Dock ImgDockOrientation = Dock.Left;


        #region 人员附加属性常量

        /// <summary>
        /// 姓名
        /// </summary>
        public const string PersonNameShow = "姓名";
        /// <summary>
        /// 姓名附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonNameKey = "PersonName";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonNameProperty = "Name";




        /// <summary>
        /// 号码
        /// </summary>
        public const string PersonPhoneShow = "号码";
        /// <summary>
        /// 联系电话附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonPhoneKey = "PersonPhone";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonPhoneGetProperty = "Phone";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonPhoneSetProperty = "ElementList";




        /// <summary>
        /// 职位
        /// </summary>
        public const string PersonOccupationShow = "职业";
        /// <summary>
        /// 职位附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonOccupationKey = "PersonOccupation";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonOccupationProperty = "Occupation";




        /// <summary>
        /// 别名
        /// </summary>
        public const string PersonNicknameShow = "代号";
        /// <summary>
        /// 别名附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonNicknameKey = "PersonNickname";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonNicknameProperty = "Nickname";




        /// <summary>
        /// 身份证号
        /// </summary>
        public const string PersonIDCardShow = "身份证";
        /// <summary>
        /// 身份证号附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonIDCardKey = "PersonIDCardShow";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonIDCardProperty = "IDCard";




        /// <summary>
        /// 电子邮件
        /// </summary>
        public const string PersonEmailShow = "邮箱";
        /// <summary>
        /// 电子邮件附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonEmailKey = "PersonEmailShow";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonEmailGetProperty = "Email";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonEmailSetProperty = "ElementList";




        /// <summary>
        /// 银行账户
        /// </summary>
        public const string PersonBankAccountShow = "银行卡号";
        /// <summary>
        /// 银行账户附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string PersonBankAccountKey = "PersonBankAccount";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonBankAccountGetProperty = "BankAccount";
        /// <summary>
        /// PersonModel中的属性名
        /// </summary>
        public const string PersonBankAccountSetProperty = "ElementList";
        #endregion


        #region 主题附加属性常量
        /// <summary>
        /// 发送的文本内容附加属性名称 通过该名称在字典中找到对应路径
        /// </summary>
        public const string TextSubjectTextKey = "TextSubjectText";
        /// <summary>
        /// 属性字段
        /// </summary>
        public const string TextSubjectTextProperty = "SubjectText";
        #endregion
        #endregion

       
    }
}
