/*
 * Builds a URI whose query is made from key/value pairs, while also keeping those pairs unescaped
 * in Parameters so readers need not parse the query text.
 */
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 转义字符串
    /// </summary>
    public class EscapeUri : System.Uri
    {
        public EscapeUri(string uriString, params KeyValuePair<string, string>[] parameters)
            : base(ToEscapeUri(uriString, parameters))
        {
            foreach (var item in parameters)
            {
                this.Parameters.Add(item.Key.ToLower(), item.Value == null ? string.Empty : item.Value);
            }
        }

        private static string ToEscapeUri(string uriString, params KeyValuePair<string, string>[] parameters)
        {
            if (parameters != null && parameters.Length > 0)
            {
                var query = parameters.Select(T => string.Format("{0}={1}", T.Key, T.Value == null ? "" : System.Uri.EscapeDataString(T.Value)));
                uriString = string.Format("{0}?{1}", uriString, string.Join("&", query));
            }
            return uriString;
        }

        /// <summary>
        /// 参数集合
        /// </summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }
}
