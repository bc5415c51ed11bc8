/*
 * Each read of Instance calls CreateProxy on SystemContext.ProxyFactory again and stores the
 * result; if the factory is null, Instance returns null.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace RelationshipDepict.ThinkingMap
{
    public class ThinkingMapServiceProxy
    {
        private static IRelationshipDepict _Instance;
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
