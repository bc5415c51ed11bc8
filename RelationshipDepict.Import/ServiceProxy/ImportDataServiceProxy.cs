/*
 * Hands out one IRelationshipDepict proxy from the system proxy factory, created on first access
 * and cached; while the factory is absent it returns null and retries on the next access.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Import.ServiceProxy
{
    public class ImportDataServiceProxy
    {
        static IRelationshipDepict _Instance;
        public static IRelationshipDepict Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
                }

                return _Instance;
            }
        }
    }
}
