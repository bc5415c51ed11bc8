/*
 * Wraps the file service for uploads, downloads and file metadata. One shared instance keeps a
 * connection in _server for registering files, while the other calls open a fresh connection
 * through CreateNewWcfConnection_Real each time. Registering sends name, extension, size and MD5;
 * the server returns the file's Guid and whether it already exists, and UploadFile sends the bytes
 * only when it does not.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Miverio.IA.Client.Controls.Attachment
{
    public class NewFileServiceProxy
    {

        //下载使用流Stream模式Http(32)，上传使用Buffered
        IFileService _server = CreateNewWcfConnection_Upload();

        #region 单例
        /// <summary>
        /// One MD5 object is shared by every caller, so each hash is computed under a lock on it.
        /// </summary>
        static MD5 _md5 = MD5.Create();
        private static NewFileServiceProxy _instance = new NewFileServiceProxy();
        public static NewFileServiceProxy Instance
        {
            get { return _instance; }
        }
        #endregion
        private NewFileServiceProxy()
        {
        }


        public static IFileService CreateNewWcfConnection_Upload()
        {
            return CreateNewWcfConnection_Real(ServiceConsts.FileServerUrl3, TransferMode.Buffered, Int32.MaxValue);
        }

        private static IFileService CreateNewWcfConnection_Download()
        {
            return CreateNewWcfConnection_Real(ServiceConsts.FileServerUrl2, TransferMode.StreamedResponse, 8L * 1024 * 1024 * 1024);
        }

        private static IFileService CreateNewWcfConnection_Real(string url, TransferMode model, long size)
        {
            // Returns whatever proxy SystemContext.ProxyFactory creates, or null when no factory
            // is set.
            return SystemContext.ProxyFactory?.CreateProxy<IRelationshipDepict>();
        }




        public Stream DownloadFile(Guid guid)
        {
            return CreateNewWcfConnection_Download().DownloadFile(guid);
        }

        public Task<byte[]> DownloadFileAsync(Guid guid)
        {
            return Task.Factory.StartNew(() =>
            {
                // Buffers the whole file in memory, starting at 4 MB capacity, and returns it as
                // one array from a thread-pool task.
                using (MemoryStream result = new MemoryStream(4 * 1024 * 1024))
                {
                    using (Stream st = CreateNewWcfConnection_Download().DownloadFile(guid))
                    {
                        st.CopyTo(result);
                    }
                    return result.ToArray();
                }
            });
        }



        public Guid CreateFile(String path)
        {
            bool exist;
            byte[] md5 = null;
            return CreateFile(path, out exist, out md5);
        }

        public Guid CreateFile(String path, out bool exist, out byte[] md5)
        {
            FileInfo fi = new FileInfo(path);
            // The hash covers the whole file. UPLOAD_TRUNK_SIZE serves here only as the FileStream
            // buffer size.
            using (Stream stream = new BufferedStream(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, UPLOAD_TRUNK_SIZE, FileOptions.SequentialScan), 4 * 1024 * 1024))
            {
                lock (_md5) { md5 = _md5.ComputeHash(stream); }
            }
            // FileInfo.Extension keeps its leading dot, and Name drops the extension: for
            // report.pdf the server gets .pdf and report. No bytes are uploaded here.
            return _server.CreateFile(new RelationshipDepict.Dto.FileInfoDTO { Extension = fi.Extension, Filesize = fi.Length, Md5 = HashCodeHelper.ByteArrayToHexString(md5), Name = Path.GetFileNameWithoutExtension(path) }, out exist);
        }

        const int UPLOAD_TRUNK_SIZE = 8 * 1024 * 1024;

        /// <summary>
        /// 分块上传文件的一个分块
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public Task<Guid> UploadFileTrunkAsync(Guid guid, FileInfo fi)
        {
            // The task is created unstarted, so it runs only after the caller calls Start. The
            // whole file is read into one array and sent as a single chunk from offset zero.
            return new Task<Guid>(() =>
            {
                IFileService server = CreateNewWcfConnection_Upload();
                using (FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] trunk = new byte[fs.Length];
                    fs.Read(trunk, 0, trunk.Length);
                    server.UploadFileTrunk(guid, trunk, 0, trunk.Length);
                }
                return guid;
            });
        }

        public RelationshipDepict.Dto.FileInfoWithoutMD5Dto GetFileInfo(Guid guid)
        {
            return CreateNewWcfConnection_Upload().GetFileInfoWithoutMD5(guid);
        }

        /// <summary>
        /// 获取文件内容（UTF8文本）
        /// </summary>
        /// <param name="guid">文件Guid</param>

        public String GetFileContent(Guid guid)
        {
            byte[] content = CreateNewWcfConnection_Upload().GetFileContent(guid);
            // An empty file gives an empty string; anything else is decoded as UTF-8.
            if (content.Length == 0)
            {
                return string.Empty;
            }
            return UTF8Encoding.UTF8.GetString(content);
        }

        public Guid UploadFile(byte[] fileData, string name, string extension)
        {
            byte[] md5 = null;
            bool exist = false;
            using (Stream stream = new BufferedStream(new MemoryStream(fileData)))
            {
                lock (_md5) { md5 = _md5.ComputeHash(stream); }
            }
            var guid = _server.CreateFile(new RelationshipDepict.Dto.FileInfoDTO
            {
                Extension = extension,
                Filesize = fileData.LongLength,
                Md5 = HashCodeHelper.ByteArrayToHexString(md5),
                Name = Path.GetFileNameWithoutExtension(name)
            }, out exist);
            //不存在一样的文件时才上传
            if (!exist)
            {
                // The bytes go over a new connection, not _server, and only when the server
                // reported no existing file.
                CreateNewWcfConnection_Upload().UploadFileTrunk(guid, fileData, 0, fileData.Length);
            }
            return guid;
        }
    }
}
