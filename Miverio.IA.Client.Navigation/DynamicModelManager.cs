/*
 * Turns a navigation URI into a new view-model instance. RealUri builds a lookup key from the host
 * and path and collects the query parameters, either from an EscapeUri's Parameters or by parsing
 * the query text. It then creates the type registered under that key, sets its parent model and
 * passes the parameters plus the caller's data to InitParm. Initialized is not called here but
 * handed back as a callback. Every failure leaves as an Exception naming the failing stage, with
 * the original URI in an inner message. ResolvingUrl maps a URL onto a registered key by trying
 * the whole path, then scheme and host, then growing segment prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 动态解析Url生成ViewModel
    /// </summary>
    internal class DynamicModelManager : ModelManager
    {
        public DynamicModelManager(Dictionary<string, Type> modelTypes) : base(modelTypes)
        {
            this._BaseModelTypes = modelTypes;
        }

        /// <summary>
        /// 动态解析url生成ViewModel
        /// </summary>
        /// <param name="uri">要转入的URL</param>
        /// <param name="nextUrl">>返回运行URL，当有多级框架共存时需要此值</param>
        /// <param name="initialized">返回createModelInfo.Initialized</param>
        /// <returns>基于IViewModel的数据模型</returns>
        public override HViewModelBase RealUri(Uri uri, object data, out Uri nextUrl, out Action initialized, HViewModelBase mainViewmodel = null)
        {
            nextUrl = null;
            initialized = null;

            var exceptMessage = string.Empty;
            Exception ex = null;
            try
            {
                Dictionary<string, object> p = new Dictionary<string, object>();
                var uriString = uri.AbsolutePath.ToLower();
                if (uri.Host != "dynamicmodel.view" && uri.Host != "stationarymodel.view")
                {
                    uriString = uri.Host + uriString;
                }
                uriString = uriString.TrimStart('/');
                uriString = uriString.TrimEnd('/');
                if (uri is EscapeUri)
                {
                    // The EscapeUri constructor already lower-cased these keys and keeps the
                    // values unescaped, so no query parsing is needed.
                    p = ((EscapeUri)uri).Parameters.ToDictionary(T => T.Key, V => (object)V.Value);

                }
                else
                {
                    try
                    {
                        // The query is split before each key and value is unescaped, so an escaped
                        // '&' or '=' stays inside its value. A piece without '=' throws and is
                        // reported as a parameter error.
                        p = uri.Query.Split('?', '&').Skip(1).ToDictionary(str => System.Uri.UnescapeDataString(str.Substring(0, str.IndexOf('='))).ToLower(), str => (object)System.Uri.UnescapeDataString(str.Substring(str.IndexOf('=') + 1)));
                    }
                    catch (Exception exp)
                    {
                        exceptMessage = "Url参数异常。";
                        ex = new Exception(exceptMessage + uri.OriginalString, exp);

                        throw ex;
                    }
                }

                // A key with no registered type falls through to the permission error below; null
                // is not returned.
                if (this._BaseModelTypes.ContainsKey(uriString))
                {
                    // A new instance is created on every call, so the registered type needs a
                    // public parameterless constructor. A type that is not an HViewModelBase
                    // yields null here, and the exception on the next step is reported as an
                    // initialization error.
                    var createModelInfo = Activator.CreateInstance(this._BaseModelTypes[uriString]) as HViewModelBase;

                    // The caller's data always wins over a "data" query parameter, and the key is
                    // present, possibly holding null, for every InitParm call.
                    if (p.ContainsKey("data"))
                    {
                        p["data"] = data;
                    }
                    else
                    {
                        p.Add("data", data);
                    }
                    try
                    {
                        // The parent is assigned before InitParm so that parameter handling can
                        // already reach it.
                        createModelInfo.MailWindowModel = mainViewmodel;
                        createModelInfo.InitParm(p);
                    }
                    catch (Exception exp)
                    {
                        exceptMessage = "初始化参数出错。";
                        ex = new Exception(exceptMessage + uri.OriginalString, exp);

                        throw ex;
                    }

                    // Initialized is wrapped rather than invoked, so the caller decides when it
                    // runs.
                    initialized = () =>
                    {
                        createModelInfo.Initialized();
                    };
                    // 根据实例初始化内容
                    return createModelInfo;
                }

                exceptMessage = "对不起，您没有该模块权限，请联系管理员。";
                ex = new Exception(exceptMessage + uri.OriginalString);

                throw ex;
            }
            catch (Exception exp)
            {
                // Stage errors above have already set exceptMessage and ex, so they arrive here
                // and are wrapped once more under the same stage message. Any other failure gets
                // the generic could-not-parse message, with the original exception as inner.
                if (string.IsNullOrEmpty(exceptMessage))
                {
                    exceptMessage = "无法解析Url：" + uri.OriginalString;
                }
                if (ex == null)
                {
                    ex =  exp;
                }
                throw new Exception(exceptMessage, ex);
            }
        }

        /// <summary>
        /// 解析Url，如果又多个匹配路由，将返回较短匹配的路由
        /// </summary>
        public Uri[] ResolvingUrl(Uri url)
        {
            // Slot 0 holds the matched route URL; slot 1 stays null unless a main URL was derived.
            var result = new Uri[2];

            var resultUrl = string.Empty;
            var mainUrl = string.Empty;

            // Matching uses the lower-cased URL without its query; if nothing matches, this whole
            // string becomes the result.
            var uriString = url.OriginalString.Split('?')[0].ToLower();
            resultUrl = uriString;

            if (this._BaseModelTypes.ContainsKey(uriString))
            {
                resultUrl = uriString;
            }
            else
            {
                // 匹配物理域名
                var hostnUrl = url.Scheme + "://" + url.Host;
                if (this._BaseModelTypes.ContainsKey(hostnUrl))
                {
                    resultUrl = hostnUrl;

                    if (uriString.Remove(uriString.IndexOf(hostnUrl)).Length > 0)
                    {
                        mainUrl = mainUrl.TrimStart('/');
                        mainUrl = url.Scheme + "://" + mainUrl;
                    }
                }
                else
                {
                    hostnUrl = url.Scheme + "://" + url.Host;
                    for (int i = 0; i < url.Segments.Count(); i++)
                    {
                        hostnUrl = hostnUrl + url.Segments[i];
                        if (this._BaseModelTypes.ContainsKey(hostnUrl))
                        {
                            resultUrl = hostnUrl;
                            if (uriString.Remove(uriString.IndexOf(hostnUrl)).Length > 0)
                            {
                                mainUrl = mainUrl.TrimStart('/');
                                mainUrl = url.Scheme + "://" + mainUrl;
                            }
                            break;
                        }
                    }
                }
            }

            // 判断是否为转义Url
            if (url is EscapeUri)
            {
                // The matched route is rebuilt as an EscapeUri with the same parameters, so they
                // stay readable without parsing the query.
                result[0] = new EscapeUri(resultUrl, ((EscapeUri)url).Parameters.ToArray());
                result[1] = null;
                if (!string.IsNullOrEmpty(mainUrl))
                {
                    result[1] = new EscapeUri(mainUrl, ((EscapeUri)url).Parameters.ToArray());
                }
            }
            else
            {
                // url.Query includes its leading '?', so appending it puts the original query text
                // back on the matched route.
                result[0] = new Uri(resultUrl + url.Query);
                result[1] = null;

                if (!string.IsNullOrEmpty(mainUrl))
                {
                    result[1] = new Uri(mainUrl + url.Query);
                }
            }
            return result;
        }
    }
}
