/*
 * Creates one IRelationshipDepict service proxy on first access and reuses it. If
 * SystemContext.ProxyFactory is null, Instance returns null and the next access tries again.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace RelationshipDepict.ServiceProxy
{
    public class RelationshipDepictProxy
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
