using IdentityModel.OidcClient.Browser;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// 嵌入编程浏览器
    /// </summary>
    /// <seealso cref="IBrowser"/>
    public class WpfEmbeddedBrowser : IBrowser
    {
        BrowserOptions _options;
        /// <summary>
        /// 浏览器开始准备
        /// </summary>
        public Action<object> InitAsync;
        /// <summary>
        /// 浏览器完成并关闭
        /// </summary>
        public Action ComplatedAsync;
        /// <summary>
        /// 调用
        /// </summary>
        /// <param name="options"> </param>
        /// <param name="cancellationToken"> </param>
        /// <returns> </returns>
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // Starts with no permits and allows at most one, so the await below waits until the
            // redirect handler releases it once.
            var wait = new SemaphoreSlim(0, 1);
            _options = options;

            WebBrowser webBrowser = new WebBrowser();
            InitAsync?.Invoke(webBrowser);

            // Stays UserCancel unless a navigation reaches the redirect URI; there is no other
            // path that sets a failure result.
            var result = new BrowserResult
            {
                ResultType = BrowserResultType.UserCancel
            };

            webBrowser.Navigating += (s, e) =>
            {
                // Checked on every navigation, including the identity server's own pages; only a
                // URL starting with EndUrl ends the sign-in.
                if (BrowserIsNavigatingToRedirectUri(e.Uri))
                {
                    // Cancels loading the redirect page, since only its URL is needed as the OIDC
                    // response.
                    e.Cancel = true;
                    result = new BrowserResult
                    {
                        ResultType = BrowserResultType.Success,
                        Response = e.Uri.AbsoluteUri
                    };
                    // Passing null to InitAsync tells the host the browser can be removed;
                    // ComplatedAsync is never raised here.
                    InitAsync?.Invoke(null);
                    wait.Release();
                }
            };

            webBrowser.Source = new Uri(_options.StartUrl);

            // The cancellation token is passed in, so this waits until the redirect URI is
            // reached or the caller cancels, which leaves the result as UserCancel.
            try
            {
                await wait.WaitAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
            return result;
        }

        bool BrowserIsNavigatingToRedirectUri(Uri uri)
        {
            // A plain prefix match, so a redirect URI with extra query parameters still counts as
            // a match.
            return uri.AbsoluteUri.StartsWith(_options.EndUrl);
        }
    }
}
