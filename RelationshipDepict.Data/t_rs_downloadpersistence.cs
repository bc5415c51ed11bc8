using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_downloadpersistence 表的实体类
    /// </summary>
    [Table("t_rs_downloadpersistence")]
    public class t_rs_downloadpersistence : BaseInfo
    {
        /// <summary>
        /// One pending download per row. Deadline and CreateTime are not nullable, so an unset
        /// value is stored as DateTime.MinValue. ObjectType is a signed byte, so its range is -128
        /// to 127.
        /// </summary>
        public t_rs_downloadpersistence()
        {

        }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 对象ID
        /// </summary>
        public string ObjectKey { get; set; }
        /// <summary>
        /// 下载链接
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// 截止时间
        /// </summary>
        public DateTime Deadline { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 对象类型
        /// </summary>
        public SByte ObjectType { get; set; }
    }
}
