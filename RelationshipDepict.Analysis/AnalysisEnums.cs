using RelationshipDepict.Diagram;
using RelationshipDepict.Dto.Enum;

namespace RelationshipDepict.Analysis
{
    // Codes the analysis screens write into tag applications: TitleType (its number as text)
    // follows the tag kinds of RelationshipDepict.Diagram.TagTypeEnum, ObjectType follows
    // RelationshipDepict.Dto.Enum.ObjectTypes; kinds neither names (phones, phone records) take
    // numbers after theirs.

    /// <summary>
    /// 标签作用的对象类型
    /// </summary>
    public enum ObjectType
    {
        BankCard = ObjectTypes.银行账号,
        Person = ObjectTypes.人员,
        BigBlackList = 9,
        通联人 = 10
    }

    /// <summary>
    /// 电话画像标签标题类型
    /// </summary>
    public enum TitleType
    {
        ConnectPortraitType = TagTypeEnum.Detail,
        手动标签 = 7,
        BigBlackList = 8
    }

    /// <summary>
    /// 账户画像标签标题类型
    /// </summary>
    public enum TagType
    {
        AccountManualTag = TagTypeEnum.BankAccount,
        FundPersonTag = TagTypeEnum.Person
    }

    /// <summary>
    /// 自定义标签类型（账户筛选中的银行卡标签）
    /// </summary>
    public enum CustomTagType
    {
        Tag = TagTypeEnum.BankAccount
    }

    /// <summary>
    /// 数据管理标签标题类型
    /// </summary>
    public enum TitleTypeEnum
    {
        RelationDetail = TagTypeEnum.Detail,
        RelationshipTotal = TagTypeEnum.Person,
        AccountTotal = TagTypeEnum.BankAccount
    }

    /// <summary>
    /// 现金存取页签的标签类型：详单、银行卡、人员
    /// </summary>
    public enum TabTitleType
    {
        Normal = TagTypeEnum.Detail,
        PersonInformation = TagTypeEnum.Person,
        Trade = TagTypeEnum.BankAccount
    }

    /// <summary>
    /// 模块类型：话单记录
    /// </summary>
    public enum ModuleType
    {
        Phone = 9
    }

    /// <summary>
    /// 银行详单标签的对象类型
    /// </summary>
    public enum CardObjectTypeEnum
    {
        BankCard = ObjectTypes.银行流水
    }

    /// <summary>
    /// 数据管理中银行流水的对象类型
    /// </summary>
    public enum OBJECTTYPE
    {
        TRACELIST_OBJ_BANKFLOW = ObjectTypes.银行流水
    }

    /// <summary>
    /// 数据管理中人员、话单记录、银行卡的对象类型
    /// </summary>
    public enum TablesEnum
    {
        BASE_TARGETPERSON_INFO = ObjectTypes.人员,
        TRACELIST_OBJ_TEL = 9,
        TRACELIST_OBJ_BANKCARD = ObjectTypes.银行账号
    }

    /// <summary>
    /// 选择账号窗口的筛选类型（2为资金来源去向）
    /// </summary>
    public enum SearchFilterType
    {
        RivalAccountSearchFilter = 1
    }
}
