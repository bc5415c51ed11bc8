// Stand-in for the object storage the web site hands out (QueryOSSInfo): temporary keys, and the
// storage itself under /oss/{bucket}/{key}, as stubs/Aliyun.OSS calls it. Writes and HEAD must be
// signed with a key the site handed out and that has not expired; GET is open, as the addresses the
// site hands out for covers, packages and templates are.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace WebSite
{
    /// <summary>
    /// Hands out temporary storage keys through QueryOSSInfo, saving each under sts/, and serves an
    /// OSS-like object store kept on disk, where Authenticate looks those saved keys up to check
    /// writes and HEAD.
    /// </summary>
    public class StorageKey
    {
        public string AccessKeyId { get; set; }
        public string AccessKeySecret { get; set; }
        public string SecurityToken { get; set; }
        public string UserId { get; set; }
        public DateTime DeadlineTime { get; set; }
    }

    public partial class Site
    {
        private const string Bucket = "site";

        private string StorageUrl(string key)
        {
            return Address + "/oss/" + Bucket + "/" + string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
        }

        private string ObjectFile(string key)
        {
            return Path.Combine(Folder, "objects", Bucket, Uri.EscapeDataString(key));
        }

        /// <summary>The stored object's ETag (quoted MD5 of its content), or null when there is none.</summary>
        private string ETagOf(string key)
        {
            var file = ObjectFile(key);
            return File.Exists(file) ? ETag(File.ReadAllBytes(file)) : null;
        }

        private static string ETag(byte[] content)
        {
            return "\"" + BitConverter.ToString(MD5.Create().ComputeHash(content)).Replace("-", "") + "\"";
        }

        private void AddStorageApi()
        {
            api["Common/api/services/app/SampleData/QueryOSSInfo"] = c =>
            {
                var key = new StorageKey { AccessKeyId = "STS." + NewId(), AccessKeySecret = NewId(), SecurityToken = NewId() + NewId(), UserId = c.User.Id, DeadlineTime = DateTime.Now.AddHours(1) };
                lock (store)
                {
                    Save("sts", key.AccessKeyId, key);
                }
                return new { key.AccessKeyId, key.AccessKeySecret, key.SecurityToken, EndPoint = Address + "/oss", BucketName = Bucket, key.DeadlineTime };
            };
        }

        private void Storage(HttpListenerContext context, string rest)
        {
            var request = context.Request;
            var response = context.Response;
            int slash = rest.IndexOf('/');
            string bucket = slash < 0 ? rest : rest.Substring(0, slash);
            string key = slash < 0 ? "" : rest.Substring(slash + 1);
            string query = request.Url.Query;
            try
            {
                if (bucket != Bucket || key.Length == 0)
                {
                    throw new SiteException(404, "NoSuchBucket", "没有这个存储空间");
                }
                var file = ObjectFile(key);
                // GET needs no signature here and ignores any Range header, always answering the
                // whole object, whereas OSS honors ranges.
                if (request.HttpMethod == "GET")
                {
                    if (!File.Exists(file))
                    {
                        throw new SiteException(404, "NoSuchKey", "对象不存在");
                    }
                    CountUse(key);
                    Send(response, 200, "application/octet-stream", File.ReadAllBytes(file));
                    return;
                }
                Authenticate(request, bucket, key, query);
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                var uploadId = request.QueryString["uploadId"];
                var uploadDir = Path.Combine(Folder, "uploads", Path.GetFileName(uploadId ?? ""));
                lock (store)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    switch (request.HttpMethod)
                    {
                        case "HEAD":
                            if (!File.Exists(file))
                            {
                                throw new SiteException(404, "NoSuchKey", "对象不存在");
                            }
                            response.Headers["ETag"] = ETagOf(key);
                            response.StatusCode = 200;
                            response.Close();
                            return;
                        case "PUT" when uploadId == null:
                            File.WriteAllBytes(file, body);
                            response.Headers["ETag"] = ETag(body);
                            Send(response, 200, "text/plain", new byte[0]);
                            return;
                        case "PUT":
                            CheckUpload(uploadDir, key);
                            File.WriteAllBytes(Path.Combine(uploadDir, int.Parse(request.QueryString["partNumber"]).ToString("D5")), body);
                            response.Headers["ETag"] = ETag(body);
                            Send(response, 200, "text/plain", new byte[0]);
                            return;
                        case "POST" when query == "?uploads":
                            var id = NewId();
                            Directory.CreateDirectory(Path.Combine(Folder, "uploads", id));
                            File.WriteAllText(Path.Combine(Folder, "uploads", id, "key"), key);
                            Xml(response, 200, new XElement("InitiateMultipartUploadResult", new XElement("Bucket", bucket), new XElement("Key", key), new XElement("UploadId", id)));
                            return;
                        case "POST" when uploadId != null:
                            CheckUpload(uploadDir, key);
                            var parts = XElement.Parse(Encoding.UTF8.GetString(body)).Elements("Part").OrderBy(p => (int)p.Element("PartNumber")).ToList();
                            using (var content = new MemoryStream())
                            {
                                foreach (var part in parts)
                                {
                                    var partFile = Path.Combine(uploadDir, ((int)part.Element("PartNumber")).ToString("D5"));
                                    if (!File.Exists(partFile) || ETag(File.ReadAllBytes(partFile)).Trim('"') != ((string)part.Element("ETag") ?? "").Trim('"'))
                                    {
                                        throw new SiteException(400, "InvalidPart", "分片不存在或校验不符");
                                    }
                                    var bytes = File.ReadAllBytes(partFile);
                                    content.Write(bytes, 0, bytes.Length);
                                }
                                // The completed object's ETag here is the MD5 of the joined
                                // content, whereas OSS gives a multipart object a composite ETag
                                // that is not that MD5; no minimum part size is checked either,
                                // unlike OSS.
                                File.WriteAllBytes(file, content.ToArray());
                            }
                            Directory.Delete(uploadDir, true);
                            Xml(response, 200, new XElement("CompleteMultipartUploadResult", new XElement("Bucket", bucket), new XElement("Key", key), new XElement("ETag", ETagOf(key))));
                            return;
                        case "DELETE" when uploadId != null:
                            CheckUpload(uploadDir, key);
                            Directory.Delete(uploadDir, true);
                            Send(response, 204, "text/plain", new byte[0]);
                            return;
                        // Deleting a whole object, a DELETE without uploadId, is refused with 405
                        // here, where OSS deletes it.
                        default:
                            throw new SiteException(405, "MethodNotAllowed", "不支持的操作");
                    }
                }
            }
            catch (SiteException ex)
            {
                if (request.HttpMethod == "HEAD")
                {
                    response.StatusCode = ex.Status;
                    response.Close();
                    return;
                }
                Xml(response, ex.Status, new XElement("Error", new XElement("Code", ex.Code), new XElement("Message", ex.Message)));
            }
        }

        private static void CheckUpload(string uploadDir, string key)
        {
            if (!Directory.Exists(uploadDir) || File.ReadAllText(Path.Combine(uploadDir, "key")) != key)
            {
                throw new SiteException(404, "NoSuchUpload", "分片上传不存在");
            }
        }

        /// <summary>
        /// The request must carry a security token and an "OSS keyId:signature" made with the
        /// secret of that key over verb, content type, date, token and resource.
        /// </summary>
        private void Authenticate(HttpListenerRequest request, string bucket, string key, string subresource)
        {
            var authorization = request.Headers["Authorization"] ?? "";
            var token = request.Headers["x-oss-security-token"] ?? "";
            int colon = authorization.LastIndexOf(':');
            StorageKey granted;
            lock (store)
            {
                granted = authorization.StartsWith("OSS ") && colon > 4 ? Load<StorageKey>("sts", authorization.Substring(4, colon - 4)) : null;
            }
            if (granted == null || granted.SecurityToken != token)
            {
                throw new SiteException(403, "InvalidAccessKeyId", "临时授权无效");
            }
            if (granted.DeadlineTime < DateTime.Now)
            {
                throw new SiteException(403, "SecurityTokenExpired", "临时授权已过期");
            }
            // Content-MD5 is always signed as empty here and x-oss-security-token is the only
            // x-oss header signed, whereas OSS signs the request's Content-MD5 and every x-oss-
            // header.
            string toSign = request.HttpMethod + "\n\n" + (request.ContentType ?? "") + "\n" + request.Headers["Date"] + "\nx-oss-security-token:" + token + "\n/" + bucket + "/" + key + subresource;
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(granted.AccessKeySecret)))
            {
                if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign))) != authorization.Substring(colon + 1))
                {
                    throw new SiteException(403, "SignatureDoesNotMatch", "签名不符");
                }
            }
        }

        private static void Xml(HttpListenerResponse response, int status, XElement body)
        {
            Send(response, status, "application/xml", Encoding.UTF8.GetBytes(body.ToString()));
        }
    }
}
