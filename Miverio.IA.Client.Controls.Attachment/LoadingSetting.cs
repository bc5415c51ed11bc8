/*
 * Holds two assignable callbacks for the start and the end of loading; both are null until set.
 */
using System;

namespace Miverio.IA.Client.Controls.Attachment
{
    public class LoadingSetting
    {
        /// <summary>
        /// 默认开始加载的事件
        /// </summary>
        public Action DefaultBeginLoadingAction;
        /// <summary>
        /// 默认结束加载的事件
        /// </summary>
        public Action DefaultEndLoadingAction;
    }
}
