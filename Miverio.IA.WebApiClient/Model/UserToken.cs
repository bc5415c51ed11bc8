/*
 * Holds one signed-in user's tokens and lazily builds a single OIDC client that all instances
 * share. The static Client property creates the OidcClient on first read and gives the embedded
 * browser a callback. When the browser hands over its view object, the callback stores it and
 * raises ViewContentChangedEvent so a host can show it. If that object is a WebBrowser, the
 * callback also hooks navigation, so register pages are sent to WebApiClient.Navigate instead of
 * opening in the login view. Instances copy selected fields from a LoginResult after sign-in, or
 * from a RefreshTokenResult after a refresh.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Miverio.IA.WebApiClient.Model
{
    [Serializable]
    public class UserToken
    {
        /// <summary>
        /// The authority is the main site address with "/Id4" appended; the OIDC client reads its
        /// discovery document from here.
        /// </summary>
        static readonly string id4Adress = WebApiClient.MainWebSiteAdress + "/Id4";
        private static IdentityModel.OidcClient.OidcClient _Client;
        /// <summary>
        /// Holds the latest object passed to the browser callback; the event carries this same
        /// value.
        /// </summary>
        private static object ViewContent { get; set; }

        /// <summary>
        /// Raised each time the browser hands over a view object; with no subscribers, the object
        /// is only stored.
        /// </summary>
        public static event Action<object> ViewContentChangedEvent;

        /// <summary>
        /// 客户端
        /// </summary>
        public static IdentityModel.OidcClient.OidcClient Client
        {
            get
            {
                // Built once, on the first read; later reads return the same instance, so the
                // callback and navigation hook below belong to that first client.
                if (_Client == null)
                {
                    _Client = InitClient(o =>
                    {
                        ViewContent = o;
                        if (ViewContentChangedEvent != null)
                            ViewContentChangedEvent(ViewContent);

                        //监听导航事件（注册短信验证，不需要建立本地服务器，可由截获uri并跳转原本网页）
                        var browser = o as WebBrowser;
                        // Objects that are not a WebBrowser are only stored and announced; no
                        // navigation hook is added.
                        if (browser != null)
                        {
                            browser.Navigating += new NavigatingCancelEventHandler((s, e) =>
                            {
                                var uri = e.Uri;
                                // Example: a link to /account/register?x=1 has a LocalPath
                                // containing "register", so it is cancelled and sent on; the check
                                // is case-sensitive, so "/Register" is not matched.
                                if (uri.LocalPath.Contains("register"))
                                {
                                    e.Cancel = true;//该事件要求取消掉本次导航，下次导航时不会再次触发该事件
                                    WebApiClient.Navigate(uri.ToString());
                                }
                            });
                        }
                    });
                }
                return _Client;
            }
        }

        /// <summary>
        /// 登录id4认证
        /// </summary>
        /// <param name="initAsync"></param>
        /// <returns></returns>
        private static IdentityModel.OidcClient.OidcClient InitClient(Action<object> initAsync = null)
        {
            // offline_access in Scope asks the server for a refresh token. Discovery still
            // requires HTTPS, but issuer-name validation is off.
            var options = new OidcClientOptions
            {
                Authority = id4Adress,
                ClientId = "https_wpf",
                Scope = "openid profile offline_access ctapi",//profile：填充关键用户信息,offline_access：刷新token（refreshtoken）
                RedirectUri = WebApiClient.MainWebSiteAdress + "/aboutUs",//这个页面才有history对象,其他空白页要使用javascript:return false。对于注销和登录回调页面，必须是源自WebApiClient.MainWebSiteAdress的地址
                PostLogoutRedirectUri = WebApiClient.MainWebSiteAdress + "/aboutUs",
                Browser = new WpfEmbeddedBrowser() { InitAsync = initAsync },
                Policy = new Policy
                {
                    Discovery = new IdentityModel.Client.DiscoveryPolicy
                    {
                        RequireHttps = true,
                        ValidateIssuerName = false //生成的证书为通配符域名证书，故需忽略此项验证,若不忽略会出现https返回错误
                    }
                }
            };
            var client = new IdentityModel.OidcClient.OidcClient(options);
            return client;
        }

        /// <summary>
        /// 只保存需要的那一部分（为退出时刷新token提供依据）
        /// </summary>
        /// <param name="login"></param>
        public UserToken(LoginResult login)
        {
            // The null-conditional reads let a null login produce a token whose fields are all
            // null, not an exception.
            AccessToken = login?.AccessToken;
            IdentityToken = login?.IdentityToken;
            AccessTokenExpiration = login?.AccessTokenExpiration;
            RefreshToken = login?.RefreshToken;
            // The first claim whose type is "account" or "id" is used; if that claim is missing,
            // the property stays null.
            UserAccount = login?.User?.Claims.FirstOrDefault(f => f.Type == "account")?.Value;
            UserId = login?.User?.Claims.FirstOrDefault(f => f.Type == "id")?.Value;
        }

        /// <summary>
        /// 刷新token成功后更新
        /// </summary>
        /// <param name="result"></param>
        public UserToken(RefreshTokenResult result)
        {
            // Unlike the login constructor, this one reads result directly, so result must not be
            // null; UserId and UserAccount are not set here and stay null.
            AccessToken = result.AccessToken;
            RefreshToken = result.RefreshToken;
            IdentityToken = result.IdentityToken;
            AccessTokenExpiration = result.AccessTokenExpiration;
        }

        public string UserId { get; set; }
        public string UserAccount { get; set; }
        public string Password { get; set; }
        public string AccessToken { get; set; }
        public string IdentityToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpiration { get; set; }
    }
}
