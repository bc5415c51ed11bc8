/*
 * Static gateway to the server named by the mainwebsite app setting. It covers OIDC login, logout
 * and token refresh through the client exposed by UserToken, opening pages in the system browser,
 * and POST calls whose replies come wrapped in AppRequestResult. Every public API-call method
 * first runs RefreshTokenHandle, which checks SystemContext.User, signals a relogin when the token
 * is missing or expired, and starts a background refresh when fewer than five days remain.
 * Synchronous calls return the unwrapped result or throw; asynchronous calls log failures and hand
 * the result, or the default of T, to a callback. The _refreshingToken flag keeps one refresh in
 * flight and is reset on each refresh path.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient.Model;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;


namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// WebApi的客户端，可以用来调用接口方
    /// </summary>
    public class WebApiClient
    {
        /// <summary>
        /// Read once during type initialization; static initializers run in textual order, so this
        /// is set before id4Adress below reads it.
        /// </summary>
        static readonly string _mainWebSiteAdress = ConfigurationManager.AppSettings["mainwebsite"];
        /// <summary>
        /// Built through MainWebSiteAdress inside the static initializer, so a missing or empty
        /// mainwebsite setting makes the property throw during type initialization, and the first
        /// use of any member of this class fails.
        /// </summary>
        static readonly string id4Adress = MainWebSiteAdress + "/Id4";
        /// <summary>
        /// Base address for relative API routes and for the autologin page; it throws instead of
        /// returning null or empty.
        /// </summary>
        internal static string MainWebSiteAdress
        {
            get
            {
                if (string.IsNullOrEmpty(_mainWebSiteAdress))
                {
                    throw new Exception("没有设置访问地址。");
                }
                else
                {
                    return _mainWebSiteAdress;
                }
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginComplated">
        /// 登录完成事件，返回用户登录令牌,
        /// 调用该方法后，登录有成功也有可能不成功不能先假定调用该方法传入配件参数就是成功
        /// 一定要等到该回调函数被触发，并且收到回调结果返回、token不为空、error为空、且不是被取消登录的情况下，此时才表示登录成功。
        /// 登录成功后使用者需要自动把令牌使用产生的SessionUser存储起来，以备后续调用web api接口的时候使用
        /// </param>
        public static void Login(Action<UserToken, Exception> loginComplated = null, CancellationToken cancellationToken = default)
        {
            LoginResult result = null;
            // The extra front-channel parameter logintype=csuser goes with the authorize request.
            // The method returns at once, and the outcome arrives only in the continuation.
            var op = UserToken.Client.LoginAsync(new LoginRequest()
            {
                FrontChannelExtraParameters = new Dictionary<string, string> { { "logintype", "csuser" } }
            }, cancellationToken).ContinueWith(rlt =>
            {
                Exception exn = null;
                // A faulted task yields its AggregateException and no result; a completed one can
                // still carry an error string from the OIDC client, which is turned into an
                // exception.
                if (rlt.Exception != null)
                {
                    exn = rlt.Exception;
                    result = null;
                }
                else
                {
                    result = rlt.Result;
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        exn = new Exception(result.Error);
                    }
                }
                // When a callback is given, it receives a UserToken wrapped around the result,
                // which is null after a fault, together with the exception, so callers must check
                // the exception before trusting the token.
                loginComplated?.Invoke(new UserToken(result), exn);
            });

        }

        /// <summary>
        /// 登出
        /// </summary>
        public static void LogOut(UserToken loginToken)
        {
            try
            {

                // The logout task is not awaited, so the catch only sees exceptions thrown before
                // the task is returned, such as a null loginToken. A null Client skips the call.
                UserToken.Client?.LogoutAsync(new LogoutRequest()
                {
                    IdTokenHint = loginToken.IdentityToken
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// 刷新访问令牌
        /// </summary>
        /// <param name="RefreshToken">refreshToken</param>
        /// <param name="refreshComplated">刷新后的回调 </param>
        /// 刷新成功后使用者需要自动把刷新后的令牌的AccessToken RefreshToken AccessTokenExpiration属性更新到
        /// Initialize的 loginTokenInfo 参数里，以免导致用户访问令牌失败
        public static void RefreshToken(string RefreshToken, Action<UserToken, Exception> refreshComplated = null)
        {
            // Follows the same pattern as Login, with an empty extra-parameter dictionary.
            RefreshTokenResult result = null;
            Dictionary<string, string> extradata = new Dictionary<string, string>();
            UserToken.Client.RefreshTokenAsync(RefreshToken, extradata
                ).ContinueWith(rlt =>
                {
                    Exception exn = null;
                    if (rlt.Exception != null)
                    {
                        exn = rlt.Exception;
                        result = null;
                    }
                    else
                    {
                        result = rlt.Result;
                        if (!string.IsNullOrEmpty(result.Error))
                        {
                            exn = new Exception(result.Error);
                        }
                    }
                    // The callback runs only when a result exists. After a fault, this branch logs
                    // the error and resets _refreshingToken itself, since no callback will run to
                    // clear it, and a set flag blocks every later refresh.
                    if (result != null)
                    {
                        refreshComplated?.Invoke(new UserToken(result), exn);

                    }
                    else
                    {
                        LoggerHelper.LogLocalError(exn);
                        Interlocked.Exchange(ref _refreshingToken, 0);
                    }

                });
        }

        /// <summary>
        /// 访问指定的链接
        /// </summary>
        /// <param name="url">需要访问的URL</param>
        public static void Navigate(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// 访问指定的链接
        /// </summary>
        /// <param name="url">需要访问的URL</param>
        /// <param name="loginTokenInfo">登录用户的令牌</param>
        /// 注意：url是相对地址
        public static async void Navigate(string url, UserToken loginTokenInfo)
        {
            // Stays empty if any step fails, and the autologin page is then still opened with an
            // empty logintoken.
            var loginToken = "";
            using (var client = new HttpClient())
            {
                // The user-info endpoint comes from the identity server's discovery document under
                // /Id4 and is cached in a static field; on a discovery error it stays empty and
                // discovery is tried again on the next call.
                if (string.IsNullOrEmpty(Id4UserInfoEndpoint))
                {
                    //请求id4的openid接口 获取要访问的接口的地址
                    var discoveryDocument
                        = await client.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest
                        {
                            Address = id4Adress,
                            Policy = new DiscoveryPolicy
                            {
                                RequireHttps = true,
                                ValidateIssuerName = false
                            }
                        });
                    if (discoveryDocument != null && !discoveryDocument.IsError)
                    {
                        Id4UserInfoEndpoint = discoveryDocument.UserInfoEndpoint;
                    }
                }
                //调用获取该人员的相关信息
                var userinfo = await client.GetUserInfoAsync(new UserInfoRequest
                {
                    Address = Id4UserInfoEndpoint,
                    Token = loginTokenInfo.AccessToken
                });
                if (userinfo != null && !userinfo.IsError)
                {
                    var headers = new Dictionary<string, string>();
                    // The header uses the access token of SystemContext.User, not the one in
                    // loginTokenInfo.
                    headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));

                    try
                    {
                        // Goes through the public Request, so the token check runs first. The
                        // user's id claim goes into the query string, or an empty value if no such
                        // claim exists, and the key is read from the Data member of the dynamic
                        // result.
                        var re
                            = Request<dynamic>(string.Format("Id4/account/gettempkey?loginTokenSubjectId={0}",
                                                    userinfo.Claims.FirstOrDefault(f => f.Type == "id")?.Value)
                                                , null, headers);
                        loginToken = re.Data;
                    }
                    catch (Exception ex)
                    {
                        loginToken = "";
                        LogService.LogLocal.LogLocalFactory.LogError("WebApiClient的Navigate异常：", ex);
                    }

                }
            }
            // Opens the page in the system's default handler, with the user id, the temp key and
            // the relative url as query values.
            Process.Start(MainWebSiteAdress
                + string.Format("/autologin?subjectid={0}&logintoken={1}&redirecturl={2}", loginTokenInfo.UserId, loginToken, url));
        }



        /// <summary>
        /// 访问资源.
        /// </summary>
        /// <typeparam name="T">该接口返回的数据类型</typeparam>
        /// <param name="resource">web api路由</param>
        /// <param name="parameters">路由参数</param>
        /// <param name="headers">请求头数据</param>
        /// <param name="url">防空，备用参数</param>
        /// <returns>调用该接口返回的数据</returns>
        public static T Request<T>(string resource, Dictionary<string, object> parameters, Dictionary<string, string> headers = null, string url = "")
        {

            // Checks the token, and may start a refresh, before the call; a relogin signal does
            // not stop the request from going out.
            RefreshTokenHandle();
            var result = Request<T>(resource, parameters, null, headers, url);
            return result;

        }

        /// <summary>
        /// Shared synchronous core: sends a POST to the resource with parameters, headers and an
        /// optional JSON body, then unwraps the envelope.
        /// </summary>
        private static T Request<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers, string url = "")
        {

            // An empty url means the configured main site; any other value replaces it as the base
            // address.
            var client = new RestClient(url == ""
                ? MainWebSiteAdress
                : url);
            RestRequest request = new RestRequest(resource, Method.POST, DataFormat.Json);

            if (parameters != null)
            {
                parameters.ToList().ForEach(p =>
                {
                    request.AddParameter(p.Key, p.Value);
                });
            }
            if (headers != null)
            {
                headers.ToList().ForEach(p =>
                {
                    request.AddHeader(p.Key, p.Value);
                });
            }
            if (postdata != null)
            {
                request.AddJsonBody(postdata);
            }
            // Blocks until the response arrives and deserializes the body as AppRequestResult.
            IRestResponse<AppRequestResult> response
                = client.Execute<AppRequestResult>(request);
            // A failed call whose envelope has Success false throws with the server's error
            // message and the error code as inner exception; any other failure throws with
            // RestSharp's error message and exception.
            if (!response.IsSuccessful)
            {
                if (response.Data != null && !response.Data.Success)
                {
                    throw new Exception(response.Data.Error.Message, new Exception(response.Data.Error.Code));
                }
                throw new Exception(response.ErrorMessage, response.ErrorException);
            }

            // The payload travels as a string inside the envelope; a missing envelope and a
            // missing result both end in default(T) below.
            var result = response.Data?.Result;

            if (result != null)
            {
                // Strings, and structs whose direct base is ValueType such as int, bool or
                // DateTime, are converted from the text, for example "42" to 42 for int; enums,
                // whose base is Enum, and reference types go through JSON.
                if (typeof(T) == typeof(string) || typeof(T).BaseType == typeof(ValueType))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
                else
                {
                    // For all other types, the Result text is itself parsed as JSON into T.
                    return JsonConvert.DeserializeObject<T>(result?.ToString());
                }
            }
            // When Result is null, the default value of T is returned.
            return default(T);


        }

        /// <summary>
        /// 异步 访问资源.
        /// </summary>
        /// <typeparam name="T">该接口返回的数据类型</typeparam>
        /// <param name="resource">web api路由</param>
        /// <param name="parameters">路由参数</param>
        /// <param name="postdata">post的数据</param>
        /// <param name="headers">请求头数据</param>
        /// <param name="complated">请求完成后的回调函数</param>
        /// <param name="url">防空，备用参数</param>
        /// <returns>调用该接口返回的数据</returns>
        public static void PostAsync<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers = null, Action<T> complated = null, string url = "")
        {

            // The token check runs only here; the six-argument call binds to the private
            // RequestAsync, not the public one, so the check is not repeated.
            RefreshTokenHandle();
            RequestAsync(resource, parameters, postdata, headers, complated, url);

        }
        /// <summary>
        /// 访问资源.
        /// </summary>
        /// <typeparam name="T">该接口返回的数据类型</typeparam>
        /// <param name="resource">web api路由</param>
        /// <param name="parameters">路由参数</param>
        /// <param name="postdata">post的数据</param>
        /// <param name="headers">请求头数据</param>
        /// <param name="url">防空，备用参数</param>
        /// <returns>调用该接口返回的数据</returns>
        public static T Post<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers = null, string url = "")
        {
            // Same as Request, except that postdata is sent as a JSON body.
            RefreshTokenHandle();
            var result = Request<T>(resource, parameters, postdata, headers, url);
            return result;

        }
        /// <summary>
        /// 异步请求
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resource"></param>
        /// <param name="parameters"></param>
        /// <param name="headers"></param>
        /// <param name="complated"></param>
        /// <param name="url"></param>
        public static void RequestAsync<T>(string resource, Dictionary<string, object> parameters, Dictionary<string, string> headers = null, Action<T> complated = null, string url = "")
        {
            // Passing null for postdata selects the private overload, which then sends no body.
            RefreshTokenHandle();
            RequestAsync<T>(resource, parameters, null, headers, complated, url);
        }

        /// <summary>
        /// Builds the request the same way as the synchronous core and handles the reply in a
        /// continuation on the RestSharp task, so the caller returns before the response arrives.
        /// </summary>
        private static void RequestAsync<T>(string resource, Dictionary<string, object> parameters, object postdata, Dictionary<string, string> headers, Action<T> complated = null, string url = "")
        {
            var client = new RestClient(url == "" ? MainWebSiteAdress : url);
            RestRequest request = new RestRequest(resource, Method.POST, DataFormat.Json);

            if (parameters != null)
            {
                parameters.ToList().ForEach(p =>
                {
                    request.AddParameter(p.Key, p.Value);
                });
            }
            if (headers != null)
            {
                headers.ToList().ForEach(p =>
                {
                    request.AddHeader(p.Key, p.Value);
                });
            }
            if (postdata != null)
            {
                request.AddJsonBody(postdata);
            }


            var task = client.ExecuteAsync<AppRequestResult>(request);
            task.ContinueWith(t =>
            {
                // Stays default(T) when anything in the try throws, and that default is what the
                // callback then receives.
                T rlt = default(T);
                try
                {
                    IRestResponse<AppRequestResult> response = t.Result;
                    // Unlike the synchronous path, a failure with any envelope throws with the
                    // error message and details, using null-conditional access in case Error is
                    // missing; without an envelope it throws with the HTTP status code.
                    if (!response.IsSuccessful)
                    {
                        if (response.Data != null)
                        {
                            throw new Exception(response.Data.Error?.Message, new Exception(response.Data.Error?.Details));
                        }
                        throw new Exception(response.StatusCode.ToString(), response.ErrorException);
                    }

                    var result = response.Data?.Result;

                    if (result != null)
                    {
                        if (typeof(T) == typeof(string) || typeof(T).BaseType == typeof(ValueType))
                        {
                            rlt = (T)Convert.ChangeType(result, typeof(T));
                        }
                        else
                        {
                            rlt = JsonConvert.DeserializeObject<T>(result?.ToString());
                        }
                    }
                    else
                    {
                        rlt = JsonConvert.DeserializeObject<T>(response.Data.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged here and not rethrown, so the caller learns of a failure
                    // only through a default value.
                    ex.CatchAndLog();
                }
                // BeginInvoke runs the callback asynchronously instead of on the continuation
                // thread, whether or not the try succeeded.
                return complated?.BeginInvoke(rlt, null, null);


            });
        }

        public static void DownFile(string url, string fileName, Action<long, long> progressAction, Action<bool, Exception> completed)
        {
            WebClient client = new WebClient();
            client.DownloadFileAsync(new Uri(url), fileName);
            client.DownloadProgressChanged += (sender, e) =>
            {
                // Progress reports are passed on asynchronously through BeginInvoke, not on the
                // thread that raised the event.
                progressAction?.BeginInvoke(e.BytesReceived, e.TotalBytesToReceive, null, null);
            };
            client.DownloadFileCompleted += (sender, e) =>
            {
                // The first argument is the Cancelled flag, not a success flag: a finished
                // download gives false and null, and a failed one gives false and the error.
                completed?.Invoke(e.Cancelled, e.Error);
            };
        }


        /// <summary>
        /// A missing expiry counts as expired, and the comparison is against local DateTime.Now.
        /// </summary>
        private static bool IsNeedReLogin(DateTime? AccessTokenExpitation)
        {
            if (AccessTokenExpitation == null)
            {
                return true;
            }
            else if (AccessTokenExpitation.Value < DateTime.Now)
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// Signals a relogin for a missing user or an expired token, but does not stop the caller's
        /// request.
        /// </summary>
        private static void RefreshTokenHandle()
        {
            if (SystemContext.User == null)
            {
                SystemContext.AppDataChanged(UserStatueExecuteEnum.NeedReLogin);

            }
            else if (IsNeedReLogin(SystemContext.User.AccessTokenExpiration))
            {
                SystemContext.AppDataChanged(UserStatueExecuteEnum.NeedReLogin);
            }
            else
            {
                var time = SystemContext.User.AccessTokenExpiration.Value;

                // Refreshes early once fewer than five days remain: an expiry 3 days away triggers
                // a refresh, while one 10 days away does nothing.
                if ((time.Subtract(DateTime.Now).TotalDays) < 5)
                {
                    RefreshAccessToken();
                }
            }
        }

        /// <summary>
        /// Cached user-info endpoint from discovery, shared by all Navigate calls.
        /// </summary>
        private static string Id4UserInfoEndpoint = string.Empty;
        /// <summary>
        /// 0 when idle and 1 while a refresh is in flight; it is changed only through Interlocked.
        /// </summary>
        private static int _refreshingToken;
        private static void RefreshAccessToken()
        {
            try
            {
                // Without both tokens no refresh is attempted and the flag is left untouched.
                if (string.IsNullOrEmpty(SystemContext.User.RefreshToken) || string.IsNullOrEmpty(SystemContext.User.AccessToken))
                {
                    return;
                }
                // Atomically moves 0 to 1; a caller that finds 1 returns, so concurrent requests
                // start only one refresh at a time.
                if (Interlocked.CompareExchange(ref _refreshingToken, 1, 0) != 0)
                {
                    return;
                }
                // RefreshToken returns at once; the flag is cleared later, either in this
                // callback's finally or inside RefreshToken when the refresh yields no result.
                RefreshToken(SystemContext.User.RefreshToken, (userToken, error) =>
                {
                    try
                    {
                    // New tokens overwrite both SystemContext.User and the UserToken stored under
                    // LoginToken in its Data, so both copies stay in step.
                    if (userToken != null && error == null)
                    {
                        SystemContext.User.AccessToken = userToken.AccessToken;
                        SystemContext.User.RefreshToken = userToken.RefreshToken;
                        SystemContext.User.AccessTokenExpiration = userToken.AccessTokenExpiration;
                        if (SystemContext.User.Data != null && SystemContext.User.Data.ContainsKey("LoginToken"))
                        {
                            var oldtoken = (SystemContext.User?.Data["LoginToken"] as UserToken);
                            oldtoken.AccessToken = userToken.AccessToken;
                            oldtoken.RefreshToken = userToken.RefreshToken;
                            oldtoken.AccessTokenExpiration = userToken.AccessTokenExpiration;
                            oldtoken.IdentityToken = userToken.IdentityToken;
                        }
                    }
                    if (error != null)
                    {
                        LoggerHelper.LogLocalError(error);
                    }
                    }
                    finally
                    {
                        // Resetting here lets the next request trigger another refresh, whether
                        // this one succeeded or failed.
                        Interlocked.Exchange(ref _refreshingToken, 0);
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers a throw before the callback is registered, which would otherwise leave
                // the flag set.
                Interlocked.Exchange(ref _refreshingToken, 0);
                ex.CatchAndLog();
            }
        }


    }
}
