using System;
using System.IO;

namespace RelationshipDepict.Community
{
    /// <summary>
    /// Local folders of the community: downloaded thumbnails and avatars, and the files built for
    /// an upload. Both sit under the same "ThinkTool" root as the export temp folder.
    /// </summary>
    public class NameConstants
    {
        /// <summary>
        /// 社区下载缓存目录
        /// </summary>
        public static readonly string CommunityDownLoadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThinkTool", "CommunityDownLoad");

        /// <summary>
        /// 社区上传文件目录
        /// </summary>
        public static readonly string CommunityUploadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ThinkTool", "CommunityUpload");
    }
}
