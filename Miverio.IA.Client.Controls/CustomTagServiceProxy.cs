/*
 * Exposes an IRelationshipDepict proxy; each read of Instance asks SystemContext.ProxyFactory for
 * a new proxy, overwrites the static field, and yields null when no factory is set.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using System.Windows;

namespace Miverio.IA.Client.Controls
{
    internal class CustomTagServiceProxy
    {
        private static RelationshipDepict.Interface.IRelationshipDepict _Instance;
        public static RelationshipDepict.Interface.IRelationshipDepict Instance
        {
            get
            {
                _Instance = SystemContext.ProxyFactory?.CreateProxy<RelationshipDepict.Interface.IRelationshipDepict>();
                return _Instance;
            }
        }
    }
}
