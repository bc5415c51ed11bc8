using System.Net.Http.Headers;

namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// 身份认证头处理
    /// </summary>
    public class AuthenticationHeader
    {
        /// <summary>
        /// jwt token 认证头创建，这个是使用jwt认证的身份认证头，规格: "Bearer accesstoken"
        /// </summary>
        /// <param name="token">登录返回的token</param>
        /// <returns>认证头</returns>
        public static string CreateAuthenticationHeader(string token)
        {
            // Produces the value for an Authorization header, e.g. token "abc" gives "Bearer abc";
            // the caller supplies the header name.
            AuthenticationHeaderValue headerValue
                = new AuthenticationHeaderValue("Bearer", token);
            return headerValue.ToString();
        }
    }
}
