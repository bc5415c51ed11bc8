/*
 * Wraps an Aliyun OSS client built from temporary STS credentials so it can create folder marker
 * objects, upload a local file in 100 KB multipart parts, abort that upload and check whether
 * objects exist. The client is created lazily on first use from the credentials that the public
 * constructor stores. StartUpload, StopUpload and IsWorking share the working flag and the upload
 * ID. A second StartUpload is refused while the flag is set, and StopUpload aborts the upload
 * whose ID StartUpload last stored.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using System;
using System.Collections.Generic;
using System.IO;


namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// 阿里云oss操作类型
    /// </summary>
    public class OSSManager
    {
        /// <summary>
        /// Set while StartUpload runs, read by StopUpload and IsWorking, and cleared in the finally
        /// blocks of both StartUpload and StopUpload.
        /// </summary>
        bool working = false;
        /// <summary>
        /// The access key identifier.
        /// </summary>
        public string AccessKeyId { get; private set; }

        /// <summary>
        /// The access key secret.
        /// </summary>
        public string AccessKeySecret { get; private set; }

        /// <summary>
        /// The security token.
        /// </summary>
        public string SecurityToken { get; private set; }

        /// <summary>
        /// 结束点
        /// </summary>

        public string EndPoint { get; private set; }

        /// <summary>
        /// The name of the bucket.
        /// </summary>
        public string BucketName { get; private set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime DeadlineTime { get; private set; }

        /// <summary>
        /// Backing field for ossStsClient; it stays null until the first member that needs the
        /// client reads that property.
        /// </summary>
        private Aliyun.OSS.OssClient _ossStsClient;
        /// <summary>
        /// Static, so one lock is shared by every OSSManager instance while any of them creates its
        /// client.
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// 上传ID
        /// </summary>
        private string uploadId { get; set; }

        /// <summary>
        /// Gets the aliyun oss sts client.
        /// </summary>
        /// <value>The aliyun oss sts client.</value>
        private OssClient ossStsClient
        {
            get
            {
                // Double-checked creation: the unlocked check skips the lock once the client
                // exists, and the second check inside the lock stops two threads that both saw
                // null from each building a client.
                if (_ossStsClient == null)
                {
                    lock (lockobj)
                    {
                        if (_ossStsClient == null)
                        {
                            InitOSSClient();
                        }
                    }
                }
                return _ossStsClient;
            }

        }

        /// <summary>
        /// Hidden so that an instance can only be built through the validating constructor.
        /// </summary>
        private OSSManager()
        {
        }
        /// <summary>
        /// STS颁发的安全令牌，类似于Session ID
        /// </summary>
        /// <param name="accessKeyId">Access key identifier.</param>
        /// <param name="accessKeySecret">Access key secret.</param>
        /// <param name="securityToken">Security token.</param>
        /// <param name="endPoint">End point.</param>
        /// <param name="bucketName">Bucket name.</param>
        public OSSManager(string accessKeyId, string accessKeySecret, string securityToken, string endPoint, string bucketName, DateTime deadlineTime)
        {
            // Each credential, the endpoint and the bucket must be non-null and non-empty,
            // otherwise construction fails with a plain Exception naming the parameter;
            // deadlineTime is stored without any check.
            if (string.IsNullOrEmpty(accessKeyId))
            {
                throw new Exception("accessKeyId参数异常");
            }
            if (string.IsNullOrEmpty(accessKeySecret))
            {
                throw new Exception("accessKeySecret参数异常");
            }
            if (string.IsNullOrEmpty(securityToken))
            {
                throw new Exception("securityToken参数异常");
            }
            if (string.IsNullOrEmpty(endPoint))
            {
                throw new Exception("endPoint参数异常");
            }
            if (string.IsNullOrEmpty(bucketName))
            {
                throw new Exception("bucketName参数异常");
            }
            AccessKeyId = accessKeyId;
            AccessKeySecret = accessKeySecret;
            SecurityToken = securityToken;
            EndPoint = endPoint;
            BucketName = bucketName;
            DeadlineTime = deadlineTime;
            working = false;
        }

        /// <summary>
        /// 初始化OSS客户端
        /// </summary>
        private void InitOSSClient()
        {
            // Uses the four-argument constructor that takes the STS security token along with the
            // key pair.
            _ossStsClient = new Aliyun.OSS.OssClient(EndPoint, AccessKeyId, AccessKeySecret, SecurityToken);

        }

        /// <summary>
        /// 通过路径创建文件夹
        /// </summary>
        /// <param name="dirs">需要创建的文件夹层级集合</param>
        /// <returns>如果创建成功或已存在返回最后一级文件夹的名称 否则返回空字符串</returns>
        public string UpLoadDir(List<string> dirs)
        {
            // A null list throws, while an empty list skips the loop and returns an empty string.
            if (dirs == null)
            {
                throw new Exception("osswen文件夹创建失败：目录为空");
            }
            string result = "";
            string keyName = "";
            // Keys accumulate level by level, so each iteration handles the path of all levels so
            // far; for example a list of "a" and "b" gives "a/" and then "a/b/".
            for (int i = 0; i < dirs.Count; i++)
            {
                // An empty segment throws partway through, and levels handled in earlier
                // iterations stay created.
                if (string.IsNullOrEmpty(dirs[i]))
                {
                    throw new Exception("osswen文件夹创建失败：" + dirs[i]);
                }
                keyName += dirs[i];
                // A folder here is a zero-byte object whose key ends in a slash; the slash is
                // appended only when the segment lacks one.
                if (!keyName.EndsWith("/"))
                {
                    keyName += "/";
                }

                // Existing levels are left as they are and only recorded as the latest confirmed
                // key.
                if (ossStsClient.DoesObjectExist(BucketName, keyName))
                {
                    result = keyName;
                    continue;
                }
                else
                {
                    Stream sm = new MemoryStream(new byte[0]);
                    try
                    {
                        PutObjectResult response = ossStsClient.PutObject(BucketName, keyName, sm);
                        // A level counts as created only when the put returns an ETag; otherwise
                        // result keeps the previous level's key.
                        if (response != null && !string.IsNullOrEmpty(response.ETag))
                        {
                            result = keyName;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("文件夹：" + keyName + "创建失败", ex);
                    }
                }
            }
            // This is the full key of the deepest confirmed level, including its trailing slash,
            // not just the last segment.
            return result;
        }
        /// <summary>
        /// 开始文件上传
        /// </summary>
        /// <param name="localFileName">本地文件全名与路径</param>
        /// <param name="OssPath">文件上传OSS路径</param>
        /// <returns>文件etag和路径</returns>
        public Tuple<string, string> StartUpload(string localFileName, string OssPath)
        {
            // A second call while one is running throws before the try, so the finally below
            // does not clear the running upload's busy state.
            if (!working)
            {
                working = true;
            }
            else
            {
                throw new Infrastructure.Core.Exceptions.MiverioException("有文件正在上传");
            }
            try
            {

                // If an object already sits at the target key, its ETag is returned and nothing is
                // uploaded, so an existing object is never replaced.
                if (ossStsClient.DoesObjectExist(BucketName, OssPath))
                {
                    string etag = ossStsClient.GetObjectMetadata(BucketName, OssPath).ETag;
                    return new Tuple<string, string>(etag, OssPath);
                }
                //表明当前上传的文件
                InitiateMultipartUploadRequest initRequest = new InitiateMultipartUploadRequest(BucketName, OssPath);
                // The upload ID is kept in a field so that StopUpload can abort this same
                // multipart upload.
                InitiateMultipartUploadResult initResponse = ossStsClient.InitiateMultipartUpload(initRequest);
                uploadId = initResponse.UploadId;
                int partSize = 100 * 1024;//100kb
                FileInfo file = new FileInfo(localFileName);
                long fileSize = file.Length;
                // Ceiling division: a 256000-byte file with 102400-byte parts gives 2 full parts
                // plus a 51200-byte remainder, so 3 parts. A zero-length file gives 0 parts, and
                // the completion request then carries no part ETags.
                long partCount = fileSize / partSize;
                if (fileSize % partSize != 0)
                {
                    partCount++;
                }
                var partETags = new List<PartETag>();
                using (var fs = File.Open(localFileName, FileMode.Open))
                {
                    for (int i = 0; i < partCount; i++)
                    {
                        long startPos = partSize * (long)i;
                        // Every part request reads from the same stream, so the stream is moved to
                        // the part's start offset each time.
                        fs.Seek(startPos, SeekOrigin.Begin);
                        // Every part is partSize except the last, which takes what is left; in the
                        // 256000-byte example, part 3 is 256000 - 204800 = 51200 bytes.
                        long curPartSize = partSize < fileSize - startPos ? partSize : fileSize - startPos;

                        // OSS numbers parts from 1, hence i + 1.
                        UploadPartRequest uploadPartRequest = new UploadPartRequest(BucketName, OssPath, uploadId)
                        {
                            InputStream = fs,
                            PartSize = curPartSize,
                            PartNumber = i + 1
                        };
                        UploadPartResult uploadPartResult = ossStsClient.UploadPart(uploadPartRequest);
                        partETags.Add(uploadPartResult.PartETag);
                    }
                }
                // The service assembles the object from the part ETags collected here in upload
                // order.
                CompleteMultipartUploadRequest completeMultipartUploadRequest = new
                CompleteMultipartUploadRequest(BucketName, OssPath, uploadId);
                foreach (var partETag in partETags)
                {
                    completeMultipartUploadRequest.PartETags.Add(partETag);
                }
                PutObjectResult putObjectResult = ossStsClient.CompleteMultipartUpload(completeMultipartUploadRequest);
                var tag = putObjectResult.ETag;
                return new Tuple<string, string>(tag, OssPath);
            }
            catch (Exception ex)
            {
                OssException oe = ex as OssException;
                // NoSuchUpload means the upload ID no longer exists, for example after StopUpload
                // aborted it. That case returns null instead of a tuple, so callers must expect
                // null; any other error is rethrown.
                if (oe != null && oe.ErrorCode == "NoSuchUpload")
                {
                    return null;
                }
                throw ex;
            }
            finally
            {
                // Runs on every path after the busy check, including the early return for an
                // existing object, so a finished or failed upload frees the instance for the next
                // one.
                working = false;
            }
        }
        /// <summary>
        /// 停止上传
        /// </summary>
        public void StopUpload(string OssPath)
        {
            // Nothing is aborted when no upload is running.
            if (!working)
            {
                return;
            }
            try
            {
                // A separate client is built from the same credentials instead of using the lazily
                // created one.
                var client = new OssClient(EndPoint, AccessKeyId, AccessKeySecret, SecurityToken);
                // uploadId is whatever StartUpload last stored.
                var abortMultipartUpload = new AbortMultipartUploadRequest(BucketName, OssPath, uploadId);
                client.AbortMultipartUpload(abortMultipartUpload);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The flag is cleared even if the abort fails, so IsWorking reports idle
                // afterwards.
                working = false;
            }
        }
        /// <summary>
        /// 文件是否存在
        /// </summary>
        /// <param name="OssPath"></param>
        /// <returns></returns>
        public bool FileExist(string OssPath)
        {
            // This is a plain key lookup, so a folder is found only with its trailing slash.
            return ossStsClient.DoesObjectExist(BucketName, OssPath);
        }
        /// <summary>
        /// 是否处于上传状态
        /// </summary>
        /// <returns></returns>
        public bool IsWorking()
        {
            // The flag is set as soon as StartUpload passes its check and cleared when StartUpload
            // or StopUpload ends.
            return working;
        }
    }
}
