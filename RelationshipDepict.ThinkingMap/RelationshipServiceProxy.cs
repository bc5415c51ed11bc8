/*
 * Each read of Instance creates a new IRelationshipDepict proxy from SystemContext.ProxyFactory,
 * overwrites _Instance with it, and yields null when no factory is set.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.ThinkingMap
{
    public class RelationshipServiceProxy
    {
        private static RelationshipDepict.Interface.IRelationshipDepict _Instance;

        public static RelationshipDepict.Interface.IRelationshipDepict Instance
        {
            get
            {
                _Instance = (SystemContext.ProxyFactory)?.CreateProxy<RelationshipDepict.Interface.IRelationshipDepict>();
                return _Instance;
            }
        }
    }
}
