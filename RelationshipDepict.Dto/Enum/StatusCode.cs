using System;

namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// 注册状态
    /// </summary>
    public enum EnumRegisterState
    {
        /// <summary>
        /// notRegister is 0 and therefore the default state. Reordering the members changes the
        /// meaning of stored numbers.
        /// </summary>
        notRegister,
        overFree,
        pass
    }
    /// <summary>
    /// 注册类型
    /// </summary>
    public enum EnumRegisterType
    {
        /// <summary>
        /// free is 0, so an unset type reads as free.
        /// </summary>
        free,
        Official
    }
}
