/*
 * Enumerations for tag display and edit modes, file recognition and import states, context menu
 * and tag submenu items, base information kinds, setting kinds and tab content kinds. Most use
 * implicit numbering from 0.
 */
namespace RelationshipDepict
{
    public enum TagStates
    {
        显示,
        编辑
    }

    public enum TagTypes
    {
        新增,
        编辑

    }
    /// <summary>
    /// 文件状态
    /// </summary>
    public enum FileStateTypes
    {
        /// <summary>
        /// Numbering starts at -1, so 识别失败 is 0 and the remaining states run 1 to 4.
        /// </summary>
        识别出错 = -1,
        识别失败 = 0,
        识别成功 = 1,
        正在导入 = 2,
        导入出错 = 3,
        导入完成 = 4
    }
    /// <summary>
    /// 导入状态
    /// </summary>
    public enum ImportStateTypes
    {
        未开始导入,
        开始导入,
        取消导入,
        完成导入
    }

    //上下文菜单类型
    public enum MenuTypes
    {
        设置颜色,
        粗细,
        大小,
        一般,
        标签
    }
    //上下文菜单标签子菜单类型
    public enum TagMenuTypes
    {
        清除标签,
        新建标签,
        绑定标签,
        标签管理,
    }

    /// <summary>
    /// 基本信息的类型
    /// </summary>
    public enum BaseInfoEnum
    {
        /// <summary>
        /// Every value is explicit from 0 to 7, so each member keeps its number if the list is
        /// reordered.
        /// </summary>
        CallsAttribution = 0,
        PhoneUserInfo = 1,
        NationalAreaCode = 2,
        InternationalAreaCode = 3,
        TelecomBaseStationCode = 4,
        TeFuHao = 5,
        BankAccountInfo = 6,
        BankAttribution = 7
    }


     /// <summary>
     /// 设置类型
     /// </summary>
    public enum SettingTypes
    {
        账户资料管理,
        去重同笔交易,
        交易类型字典,
    }
    
    /// <summary>
    /// tabcontrol的内容类型
    /// </summary>
    public enum Diagrams
    {
        反诈数据分析,
        可视化分析,
        微信好友关系分析,
        标签轨迹分析
    }
}
