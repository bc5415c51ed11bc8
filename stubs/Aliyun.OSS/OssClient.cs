// Stand-in for the outside client library Aliyun.OSS (OssClient, its requests and results, and
// Aliyun.OSS.Common.OssException). The object storage server it talks to cannot be had here: the
// requests keep what the caller puts in them, and every call that would reach the server throws
// an OssException, as a client does when the server at its endpoint cannot be reached.
using System;
using System.Collections.Generic;
using System.IO;
using Aliyun.OSS.Common;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message) : base(message)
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

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.endpoint = endpoint;
        }

        public bool DoesObjectExist(string bucketName, string key)
        {
            throw Unreachable();
        }

        public PutObjectResult PutObject(string bucketName, string key, Stream content)
        {
            throw Unreachable();
        }

        public ObjectMetadata GetObjectMetadata(string bucketName, string key)
        {
            throw Unreachable();
        }

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            throw Unreachable();
        }

        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            throw Unreachable();
        }

        public PutObjectResult CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            throw Unreachable();
        }

        public void AbortMultipartUpload(AbortMultipartUploadRequest request)
        {
            throw Unreachable();
        }

        private OssException Unreachable()
        {
            return new OssException("ServiceUnavailable", "The object storage server at " + endpoint + " cannot be reached.");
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
