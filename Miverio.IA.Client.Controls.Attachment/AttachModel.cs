namespace Miverio.IA.Client.Controls.Attachment
{
    /// <summary>
    /// Plain transfer object for an attachment record. Id is the attachment table key, and FileID
    /// is the key used by the file service.
    /// </summary>
    public class AttachModel
    {
        /// <summary>
        /// 附件ID（内部系统附件表的guid）
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// FileID文件id文件服务器的guid
        /// </summary>
        public string FileID { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public decimal FileSize { get; set; }

        /// <summary>
        /// 归属谁
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// 归属类型
        /// </summary>
        public string OwnerType { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FileFullName { get; set; }

        /// <summary>
        /// 文件是否成功上传
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// MD5文件验证
        /// </summary>
        public byte[] Md5 { get; set; }
    }
}
