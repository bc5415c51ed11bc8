/*
 * Resolves proxies from the IoC Container and creates new ProxyAsync helpers for running delegates
 * asynchronously.
 */
using Miverio.IA.Infrastructure.Core.Ioc;

namespace Miverio.IA.Client.Windows.Proxy
{
    public class ProxyFactory : IProxyFactory
    {
        public IProxyEntity CreateProxy<IProxyEntity>()
        {
            return Container.Resolve<IProxyEntity>();
        }

        public static ProxyAsync<T> CreateAsyncProxy<T>()
        {
            return new ProxyAsync<T>();
        }
    }
}
