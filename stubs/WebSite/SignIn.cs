// Stand-in for the web site's sign-in (an OpenID Connect server under /Id4) and its account and
// product paths. A plain stand-in: the sign-in page takes an account name and signs it in, with no
// password and no billing; the product answers with no licence (GetActiveCode refuses), so nothing
// here passes the program's licence check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebSite
{
    public class User
    {
        public string Id { get; set; }
        public string Account { get; set; }
        public string NickName { get; set; }
        public string Mobile { get; set; }
        public DateTime LastRemind { get; set; }
        public Dictionary<string, DateTime> MachineLogins { get; set; } = new Dictionary<string, DateTime>();
    }

    public class Token
    {
        public string UserId { get; set; }
        public string Kind { get; set; }
        public DateTime Expires { get; set; }
    }

    public partial class Site
    {
        private const string ClientId = "https_wpf";
        private static readonly TimeSpan AccessLifetime = TimeSpan.FromDays(30);
        private readonly Dictionary<string, JObject> codes = new Dictionary<string, JObject>();
        private RSACryptoServiceProvider signingKey;

        private string Issuer => Address + "/Id4";

        private User UserOfToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            lock (store)
            {
                var record = Load<Token>("tokens", token);
                return record != null && record.Kind == "access" && record.Expires > DateTime.Now ? Load<User>("users", record.UserId) : null;
            }
        }

        private void AddAccountApi()
        {
            api["privilege/api/services/app/Account/GetUserInfoForPC"] = c =>
            {
                var user = c.User;
                return new { nickName = user.NickName, mobile = user.Mobile, picETag = "" };
            };
            // Users of this site have no picture.
            api["privilege/api/services/app/Account/GetUserPicInfo"] = c =>
            {
                var user = c.User;
                return "";
            };
            api["privilege/api/services/app/Account/RefreshLoginStatue"] = c =>
            {
                var user = c.User;
                return new { userId = user.Id, account = user.Account };
            };
            api["Product/api/services/app/Product/GetActiveCode"] = c =>
            {
                var user = c.User;
                return new { success = "False", data = "", message = "账户 " + user.Account + " 没有可用的授权" };
            };
            api["Product/api/services/app/Product/UpdateMachineLoginTime"] = c =>
            {
                var user = c.User;
                var machine = JObject.Parse(c["machineInfoJSON"] ?? "{}");
                lock (store)
                {
                    user.MachineLogins[(string)machine["Code"] ?? ""] = DateTime.Now;
                    Save("users", user.Id, user);
                }
                return true;
            };
            api["Product/api/services/app/Product/GetCurrentVersion"] = c => new { data = new { version = (string)settings["currentVersion"] } };
            api["Common/api/services/app/ClientStatistics/RecordClientInfo"] = c =>
            {
                lock (store)
                {
                    File.AppendAllText(Path.Combine(Folder, "clientstatistics.log"), DateTime.Now.ToString("s") + " " + c.Body?.ToString(Formatting.None) + Environment.NewLine);
                }
                return true;
            };
        }

        private void SignIn(HttpListenerContext context, string path)
        {
            var request = context.Request;
            var response = context.Response;
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            string form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }
            var posted = HttpUtility.ParseQueryString(form);
            switch (path.Substring("/Id4".Length).ToLowerInvariant())
            {
                case "/.well-known/openid-configuration":
                    Json(response, 200, JObject.FromObject(new
                    {
                        issuer = Issuer,
                        authorization_endpoint = Issuer + "/connect/authorize",
                        token_endpoint = Issuer + "/connect/token",
                        userinfo_endpoint = Issuer + "/connect/userinfo",
                        end_session_endpoint = Issuer + "/connect/endsession",
                        jwks_uri = Issuer + "/.well-known/openid-configuration/jwks",
                        scopes_supported = new[] { "openid", "profile", "offline_access", "ctapi" },
                        response_types_supported = new[] { "code" },
                        grant_types_supported = new[] { "authorization_code", "refresh_token" },
                        subject_types_supported = new[] { "public" },
                        id_token_signing_alg_values_supported = new[] { "RS256" },
                        code_challenge_methods_supported = new[] { "plain", "S256" },
                    }));
                    return;
                case "/.well-known/openid-configuration/jwks":
                    var key = Key().ExportParameters(false);
                    Json(response, 200, JObject.FromObject(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = KeyId(), n = Base64Url(key.Modulus), e = Base64Url(key.Exponent) } } }));
                    return;
                case "/connect/authorize":
                    Authorize(response, query, request.HttpMethod == "POST" ? posted["account"] : null);
                    return;
                case "/connect/token":
                    Json(response, 200, IssueTokens(posted));
                    return;
                case "/connect/userinfo":
                    var authorization = request.Headers["Authorization"] ?? "";
                    var user = UserOfToken(authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null);
                    if (user == null)
                    {
                        throw new SiteException(401, "invalid_token", "令牌无效");
                    }
                    Json(response, 200, JObject.FromObject(new { sub = user.Id, id = user.Id, account = user.Account, name = user.NickName }));
                    return;
                case "/connect/endsession":
                    response.Redirect(query["post_logout_redirect_uri"] ?? Address + "/aboutUs");
                    response.Close();
                    return;
                default:
                    // "/aboutUs", where the sign-in and the sign-out come back to.
                    Send(response, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body>已返回。</body></html>"));
                    return;
            }
        }

        /// <summary>
        /// GET shows the sign-in form; its POST (to the same address, so the request's parameters
        /// stay in the query) signs the account in and sends the browser back with a code.
        /// </summary>
        private void Authorize(HttpListenerResponse response, System.Collections.Specialized.NameValueCollection query, string account)
        {
            if (query["client_id"] != ClientId || query["redirect_uri"] != Address + "/aboutUs" || query["response_type"] != "code")
            {
                throw new SiteException(400, "invalid_request", "客户端或回调地址不对");
            }
            if (string.IsNullOrWhiteSpace(account))
            {
                var page = "<html><body><form method=\"post\">账号 <input name=\"account\" /> <button type=\"submit\">登录</button></form></body></html>";
                Send(response, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(page));
                return;
            }
            User user;
            lock (store)
            {
                user = LoadAll<User>("users").FirstOrDefault(u => u.Account == account.Trim());
                if (user == null)
                {
                    user = new User { Id = NewId(), Account = account.Trim(), NickName = account.Trim(), Mobile = "" };
                    Save("users", user.Id, user);
                }
                var code = NewId();
                codes[code] = JObject.FromObject(new { userId = user.Id, nonce = query["nonce"], challenge = query["code_challenge"], method = query["code_challenge_method"] ?? "plain", expires = DateTime.Now.AddMinutes(5) });
                response.Redirect(query["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(query["state"] ?? "") + "&scope=" + Uri.EscapeDataString(query["scope"] ?? ""));
            }
            response.Close();
        }

        private JObject IssueTokens(System.Collections.Specialized.NameValueCollection posted)
        {
            string userId;
            string nonce = null;
            lock (store)
            {
                // Neither grant reads client_id here; in OAuth, a client that does not
                // authenticate names itself in the token request.
                if (posted["grant_type"] == "authorization_code")
                {
                    if (!codes.TryGetValue(posted["code"] ?? "", out var code) || (DateTime)code["expires"] < DateTime.Now)
                    {
                        throw new SiteException(400, "invalid_grant", "授权码无效");
                    }
                    codes.Remove(posted["code"]);
                    var verifier = posted["code_verifier"] ?? "";
                    var expected = (string)code["method"] == "S256" ? Base64Url(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(verifier))) : verifier;
                    // A code requested without code_challenge keeps a null challenge, which no
                    // verifier string equals, so such a code is always refused here; OAuth without
                    // PKCE would accept it.
                    if (expected != (string)code["challenge"] || posted["redirect_uri"] != Address + "/aboutUs")
                    {
                        throw new SiteException(400, "invalid_grant", "校验码不符");
                    }
                    userId = (string)code["userId"];
                    nonce = (string)code["nonce"];
                }
                else if (posted["grant_type"] == "refresh_token")
                {
                    var refresh = Load<Token>("tokens", posted["refresh_token"] ?? "");
                    if (refresh == null || refresh.Kind != "refresh" || refresh.Expires < DateTime.Now)
                    {
                        throw new SiteException(400, "invalid_grant", "刷新令牌无效");
                    }
                    File.Delete(FileOf("tokens", posted["refresh_token"]));
                    userId = refresh.UserId;
                }
                else
                {
                    throw new SiteException(400, "unsupported_grant_type", "不支持的授权方式");
                }
            }
            var user = Load<User>("users", userId);
            var access = NewId() + NewId();
            var refreshToken = NewId() + NewId();
            lock (store)
            {
                Save("tokens", access, new Token { UserId = userId, Kind = "access", Expires = DateTime.Now.Add(AccessLifetime) });
                Save("tokens", refreshToken, new Token { UserId = userId, Kind = "refresh", Expires = DateTime.Now.AddDays(90) });
            }
            var answer = new JObject
            {
                ["access_token"] = access,
                ["refresh_token"] = refreshToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = (int)AccessLifetime.TotalSeconds,
                ["scope"] = "openid profile offline_access ctapi",
            };
            if (nonce != null)
            {
                answer["id_token"] = IdentityToken(user, nonce, access);
            }
            return answer;
        }

        private string IdentityToken(User user, string nonce, string accessToken)
        {
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            var hash = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(accessToken));
            var header = new JObject { ["alg"] = "RS256", ["kid"] = KeyId(), ["typ"] = "JWT" };
            var payload = new JObject
            {
                ["iss"] = Issuer,
                ["aud"] = ClientId,
                ["sub"] = user.Id,
                ["iat"] = now,
                ["nbf"] = now,
                ["exp"] = now + 3600,
                ["auth_time"] = now,
                ["nonce"] = nonce,
                ["at_hash"] = Base64Url(hash.Take(hash.Length / 2).ToArray()),
                ["id"] = user.Id,
                ["account"] = user.Account,
                ["name"] = user.NickName,
            };
            var signed = Base64Url(Encoding.UTF8.GetBytes(header.ToString(Formatting.None))) + "." + Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            return signed + "." + Base64Url(Key().SignData(Encoding.ASCII.GetBytes(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        /// <summary>The signing key, made once and kept in the folder.</summary>
        private RSACryptoServiceProvider Key()
        {
            lock (store)
            {
                if (signingKey == null)
                {
                    var file = Path.Combine(Folder, "signing-key.xml");
                    signingKey = new RSACryptoServiceProvider(2048);
                    if (File.Exists(file))
                    {
                        signingKey.FromXmlString(File.ReadAllText(file));
                    }
                    else
                    {
                        File.WriteAllText(file, signingKey.ToXmlString(true));
                    }
                }
                return signingKey;
            }
        }

        private string KeyId()
        {
            return BitConverter.ToString(SHA256.Create().ComputeHash(Key().ExportParameters(false).Modulus), 0, 8).Replace("-", "");
        }

        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
