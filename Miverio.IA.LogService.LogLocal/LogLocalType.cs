namespace Miverio.IA.LogService.LogLocal
{
    /// <summary>
    /// 日志类型
    /// </summary>
    internal enum LogLocalType
    {
        /// <summary>
        /// 用于调用的目的。保持简练，消息很出彩，但是写起程序来很繁琐效率低。一般情况下，每个方法调用的进出都有一个日志语句，这样才能跟踪整个程序的流程
        /// </summary>
        Info = 0,
        /// <summary>
        /// 这一级预示可能会出现大问题。通常，通过出错信息分析可以解决问题
        /// </summary>
        Warning = 1,
        /// <summary>
        /// 这一级用于捕捉会出现问题的代码，itemstack 是个很有用的例子（老外写程序时喜欢用这个无比自由的默认级别，不过
        /// 做为软件开发者的我们来说就要谨慎对待了，除非默认就是我们配置好的级别而不是‘自由‘的野生的默认级别）
        /// </summary>
        Error = 2,
        /// <summary>
        /// 这一级记录仅仅和最高级别的断点有关。这一级不输出不是致命的信息，只包含程序不能继续时的错误
        /// </summary>
        Fatal = 3,
        /// <summary>
        /// 这一级记录细致消息，可能影响应用程序性能。可以使用这一级捕捉restful请求。debug那才是真的控制台输入！！！如果仅仅那样，就算了，做为一个软件开发大佬，要区分对待
        /// </summary>
        Debug = 4,
    }
}
