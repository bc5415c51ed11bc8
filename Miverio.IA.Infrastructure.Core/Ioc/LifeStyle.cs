namespace Miverio.IA.Infrastructure.Core.Ioc
{
    /// <summary>
    /// 组件的生命周期
    /// </summary>
    public enum LifeStyle
    {
        /// <summary>每次解析创建新实例</summary>
        Transient = 0,
        /// <summary>每次解析创建新实例</summary>
        Instance,
        /// <summary>每次解析创建新实例</summary>
        Class,
        /// <summary>每次调用（解析）创建新实例</summary>
        InstancePerCallContext,
        /// <summary>整个容器只有一个实例</summary>
        Singleton,
    }
}
