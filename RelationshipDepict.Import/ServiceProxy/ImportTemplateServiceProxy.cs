/*
 * Gives an IRelationshipDepict proxy from the system proxy factory, creating a fresh one on every
 * access and storing it in the field; it is null when the factory is absent.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Import.ServiceProxy
{
    public class ImportTemplateServiceProxy
    {
        static IRelationshipDepict _Instance;
        public static IRelationshipDepict Instance
        {
            get
            {
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();

                return _Instance;
            }
        }
    }
}
