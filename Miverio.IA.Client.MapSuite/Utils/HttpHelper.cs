/*
 * Downloads a map service reply as text with a GET request, either asynchronously with a named
 * encoding or synchronously as UTF-8. Each call creates and disposes its own WebClient.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Miverio.IA.Client.MapSuite.Utils
{
    /// <summary>
    /// 以 GET 读取地图服务的应答文本
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 异步读取
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="encoding">应答的编码，如 UTF-8</param>
        public static async Task<string> GetDataAsync(string url, string encoding)
        {
            using (var client = new WebClient())
            {
                // An unknown encoding name makes GetEncoding throw before any request is sent.
                client.Encoding = Encoding.GetEncoding(encoding);
                // Awaited inside the using block, so the client is disposed only after the
                // download completes.
                return await client.DownloadStringTaskAsync(url);
            }
        }

        /// <summary>
        /// 同步读取（UTF-8）
        /// </summary>
        /// <param name="url">地址</param>
        public static string GetData(string url)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url);
            }
        }
    }
}
