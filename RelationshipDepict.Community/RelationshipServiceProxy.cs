/*
 * Gives access to the relationship-description service through a static property.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Community
{
    // 关系描述服务proxy
    public class RelationshipServiceProxy
    {
        private static IRelationshipDepict _Instance;
        /// <summary>
        /// 服务实例
        /// </summary>
        public static IRelationshipDepict Instance
        {
            get
            {
                // A proxy is requested from the factory on every read; with no factory set, null
                // is both stored and returned.
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();

                return _Instance;
            }
        }
    }
}
