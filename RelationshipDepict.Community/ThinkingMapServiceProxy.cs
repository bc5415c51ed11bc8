/*
 * Gives access to the thinking-map service through a static property.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Community
{
    public class ThinkingMapServiceProxy
    {
        private static IThinkingMap _Instance;
        /// <summary>
        /// 服务实例
        /// </summary>
        public static IThinkingMap Instance
        {
            get
            {
                // Requests a proxy on each read; if no factory exists, the field and the result
                // are null.
                _Instance = SystemContext.ProxyFactory?.CreateProxy<IThinkingMap>();

                return _Instance;
            }
        }
    }
}
