using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// message事件参数
    /// </summary>
    public class MessageEventArgs :EventArgs
    {

        /// <summary>
        /// 传入source
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// 参数。
        /// </summary>
        public object Argument { get; set; }

        /// <summary>
        /// 事件类型。
        /// </summary>
        public string EventType = string.Empty;
    }
}
