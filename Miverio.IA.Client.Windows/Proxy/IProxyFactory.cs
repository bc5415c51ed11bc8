/*
 * Contract for getting a proxy instance by its type parameter.
 */
namespace Miverio.IA.Client.Windows.Proxy
{
    public interface IProxyFactory
    {
        IProxyEntity CreateProxy<IProxyEntity>();
    }
}
