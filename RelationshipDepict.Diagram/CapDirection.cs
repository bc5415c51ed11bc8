using System;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 连线方向. Flags: two directions combined with | give Both.
    /// </summary>
    [Flags]
    public enum CapDirection
    {
        /// <summary>
        /// 无方向
        /// </summary>
        None = 0,

        /// <summary>
        /// 源指向目标
        /// </summary>
        SourceToTarget = 1,

        /// <summary>
        /// 目标指向源
        /// </summary>
        TargetToSource = 2,

        /// <summary>
        /// 双向
        /// </summary>
        Both = SourceToTarget | TargetToSource,
    }
}
