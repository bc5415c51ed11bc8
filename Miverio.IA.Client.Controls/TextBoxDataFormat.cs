using System;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// Members are numbered 0 to 16 with no gaps, so a value cast from an int in that range always
    /// names a member. Keep the numbers fixed if values are stored or bound as ints.
    /// </summary>
    public enum TextType
    {
        /// <summary>
        /// 默认类型
        /// </summary>
        Common = 0,
        /// <summary>
        /// 手机号
        /// </summary>
        Phone = 1,
        /// <summary>
        /// 邮箱
        /// </summary>
        Mail = 2,
        Url = 3,
        Chinese = 4,
        Number = 5,
        Digits = 6,
        PInt = 7,
        NInt = 8,
        Int = 9,
        NnInt = 10,
        NpInt = 11,
        PDouble = 12,
        NDouble = 13,
        Double = 14,
        NnDouble = 15,
        NpDouble = 16,
    }
    /// <summary>
    /// Backed by byte, so values must stay within 0 to 255. None is 0 and is therefore what an
    /// unset field holds.
    /// </summary>
    public enum TextRuleTypes : byte
    {
        /// <summary>
        /// 默认类型
        /// </summary>
        None = 0,
        /// <summary>
        /// 数字（保留原有的数字和点号）
        /// </summary>
        Digital = 1,
        /// <summary>
        /// 字母
        /// </summary>
        Letter = 2,
        /// <summary>
        /// 身份证
        /// </summary>
        IdentityCardNumber = 3,
        /// <summary>
        /// 手机号
        /// </summary>
        MobileNumber=4
    }
}
