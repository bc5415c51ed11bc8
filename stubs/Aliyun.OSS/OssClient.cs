// Stand-in for the outside client library Aliyun.OSS (OssClient, its requests and results, and
// Aliyun.OSS.Common.OssException). It speaks the object storage REST calls over HTTP to the end
// point it is given, path-style ({endpoint}/{bucket}/{key}): HEAD for existence and ETag, PUT of an
// object, and the multipart upload (POST ?uploads, PUT ?partNumber&uploadId, POST ?uploadId,
// DELETE ?uploadId), each request signed with the temporary key (header x-oss-security-token and
// "OSS keyId:signature" over verb, type, date, token and resource). An error answer
// (<Error><Code/><Message/></Error>) becomes an OssException with the server's code; an end point
// that cannot be reached gives the code "ServiceUnavailable".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Aliyun.OSS.Common;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message, Exception inner = null) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string endpoint;
        private readonly string accessKeyId;
        private readonly string accessKeySecret;
        private readonly string securityToken;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.endpoint = endpoint.TrimEnd('/');
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
            this.securityToken = securityToken;
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            try
            {
                Send("HEAD", bucketName, key, "", null).Close();
                return true;
            }
            catch (OssException ex) when (ex.ErrorCode == "NoSuchKey")
            {
                return false;
            }
        }

        public PutObjectResult PutObject(string bucketName, string key, Stream content)
        {
            using (var buffer = new MemoryStream())
            {
                content.CopyTo(buffer);
                using (var response = Send("PUT", bucketName, key, "", buffer.ToArray()))
                {
                    return new PutObjectResult { ETag = ETagOf(response.Headers["ETag"]) };
                }
            }
        }

        public ObjectMetadata GetObjectMetadata(string bucketName, string key)
        {
            using (var response = Send("HEAD", bucketName, key, "", null))
            {
                return new ObjectMetadata { ETag = ETagOf(response.Headers["ETag"]) };
            }
        }

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            var answer = ReadXml(Send("POST", request.BucketName, request.Key, "?uploads", new byte[0]));
            return new InitiateMultipartUploadResult { UploadId = (string)answer.Element("UploadId") };
        }

        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            var part = new byte[request.PartSize ?? 0];
            int read = 0, n;
            while (read < part.Length && (n = request.InputStream.Read(part, read, part.Length - read)) > 0)
            {
                read += n;
            }
            var subresource = "?partNumber=" + request.PartNumber + "&uploadId=" + request.UploadId;
            using (var response = Send("PUT", request.BucketName, request.Key, subresource, part.Take(read).ToArray()))
            {
                return new UploadPartResult { PartETag = new PartETag(request.PartNumber ?? 0, ETagOf(response.Headers["ETag"])) };
            }
        }

        /// <summary>
        /// This stub returns a PutObjectResult; the Aliyun OSS SDK returns a
        /// CompleteMultipartUploadResult from this call.
        /// </summary>
        public PutObjectResult CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            var body = new XElement("CompleteMultipartUpload", request.PartETags.Select(p =>
                new XElement("Part", new XElement("PartNumber", p.PartNumber), new XElement("ETag", p.ETag))));
            var answer = ReadXml(Send("POST", request.BucketName, request.Key, "?uploadId=" + request.UploadId, Encoding.UTF8.GetBytes(body.ToString())));
            return new PutObjectResult { ETag = ETagOf((string)answer.Element("ETag")) };
        }

        public void AbortMultipartUpload(AbortMultipartUploadRequest request)
        {
            Send("DELETE", request.BucketName, request.Key, "?uploadId=" + request.UploadId, null).Close();
        }

        private HttpWebResponse Send(string method, string bucket, string key, string subresource, byte[] body)
        {
            // Builds a path-style address, endpoint/bucket/key, whereas the Aliyun OSS SDK by
            // default puts the bucket in the host name, bucket.endpoint.
            var url = endpoint + "/" + Uri.EscapeDataString(bucket) + "/" + string.Join("/", key.Split('/').Select(Uri.EscapeDataString)) + subresource;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Date = DateTime.UtcNow;
            string contentType = body != null ? "application/octet-stream" : "";
            request.Headers["x-oss-security-token"] = securityToken;
            string toSign = method + "\n\n" + contentType + "\n" + request.Date.ToUniversalTime().ToString("r") + "\nx-oss-security-token:" + securityToken + "\n/" + bucket + "/" + key + subresource;
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(accessKeySecret)))
            {
                request.Headers["Authorization"] = "OSS " + accessKeyId + ":" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
            }
            try
            {
                if (body != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                using (response)
                {
                    if (method == "HEAD")
                    {
                        throw new OssException(response.StatusCode == HttpStatusCode.NotFound ? "NoSuchKey" : response.StatusCode.ToString(), response.StatusDescription, ex);
                    }
                    var error = ReadXml(response);
                    throw new OssException((string)error.Element("Code"), (string)error.Element("Message"), ex);
                }
            }
            catch (WebException ex)
            {
                throw new OssException("ServiceUnavailable", "The object storage server at " + endpoint + " cannot be reached.", ex);
            }
        }

        /// <summary>The ETag without its quotes, as the client library hands it on.</summary>
        private static string ETagOf(string quoted)
        {
            return quoted?.Trim('"');
        }

        private static XElement ReadXml(WebResponse response)
        {
            using (response)
            using (var stream = response.GetResponseStream())
            {
                return XElement.Load(stream);
            }
        }
    }

    public class PutObjectResult
    {
        public string ETag { get; set; }
    }

    public class ObjectMetadata
    {
        public string ETag { get; set; }
    }

    public class PartETag
    {
        public PartETag(int partNumber, string eTag)
        {
            PartNumber = partNumber;
            ETag = eTag;
        }

        public int PartNumber { get; }

        public string ETag { get; }
    }

    public class InitiateMultipartUploadRequest
    {
        public InitiateMultipartUploadRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        public string BucketName { get; }

        public string Key { get; }
    }

    public class InitiateMultipartUploadResult
    {
        public string UploadId { get; set; }
    }

    public class UploadPartRequest
    {
        public UploadPartRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; }

        public string Key { get; }

        public string UploadId { get; }

        public Stream InputStream { get; set; }

        public long? PartSize { get; set; }

        public int? PartNumber { get; set; }
    }

    public class UploadPartResult
    {
        public PartETag PartETag { get; set; }
    }

    public class CompleteMultipartUploadRequest
    {
        public CompleteMultipartUploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; }

        public string Key { get; }

        public string UploadId { get; }

        public IList<PartETag> PartETags { get; } = new List<PartETag>();
    }

    public class AbortMultipartUploadRequest
    {
        public AbortMultipartUploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; }

        public string Key { get; }

        public string UploadId { get; }
    }
}
