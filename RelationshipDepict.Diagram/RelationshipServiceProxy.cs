/*
 * Exposes the relationship service interface through the shared proxy factory.
 */
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Diagram
{
    public class RelationshipServiceProxy
    {
        static Interface.IRelationshipDepict _Instance;
        /// <summary>
        /// 核查系统代理
        /// </summary>
        public static Interface.IRelationshipDepict Instance
        {
            get
            {
                // CreateProxy is called on every read and its result overwrites the field. The
                // result is null when no proxy factory is set.
                _Instance = SystemContext.ProxyFactory?.CreateProxy<Interface.IRelationshipDepict>();
                return _Instance;
            }
        }
    }
}
