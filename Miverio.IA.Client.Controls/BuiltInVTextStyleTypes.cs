namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 内置文本样式类型
    /// </summary>
    public enum BuiltInVTextStyleTypes : byte
    {
        /// <summary>
        /// 标题大
        /// </summary>
        Title_Big = 1,
        /// <summary>
        /// 标题小暗色
        /// </summary>
        Title_Small_Dark = 2,
        /// <summary>
        /// 标题小亮色
        /// </summary>
        Title_Small_Light = 3,
        /// <summary>
        /// 正文暗色 14px
        /// </summary>
        Text_Dark_14px = 4,
        /// <summary>
        /// 正文亮色 14px
        /// </summary>
        Text_Light_14px = 5,
        /// <summary>
        /// 正文暗色 13px
        /// </summary>
        Text_Dark_13px = 6,
        /// <summary>
        /// 正文亮色 13px
        /// </summary>
        Text_Light_13px = 7,
        /// <summary>
        /// 引导文字
        /// </summary>
        Guide_Word = 8,
        /// <summary>
        /// 提醒符号普通
        /// </summary>
        Reminder_Normal = 9,
        /// <summary>
        /// 提醒符号红色
        /// </summary>
        Reminder_Red=10
    }
}
