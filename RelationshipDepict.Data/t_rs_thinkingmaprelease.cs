using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_thinkingmaprelease 表的实体类
    /// </summary>
    [Table("t_rs_thinkingmaprelease")]
    public class t_rs_thinkingmaprelease : BaseInfo
    {
        /// <summary>
        /// A published version of a diagram. Versions is a string, so ordering by it compares text,
        /// and "10" sorts before "9". ReleasePhone stores the publisher's phone next to
        /// ReleaseUserId. CreateTime falls back to DateTime.MinValue when unset.
        /// </summary>
        public t_rs_thinkingmaprelease()
        {

        }
        /// <summary>
        /// DiagramId
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 思维导图发布Id
        /// </summary>
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 思维导图主题
        /// </summary>
        public string MasterName { get; set; }
        /// <summary>
        /// 发布者手机号
        /// </summary>
        public string ReleasePhone { get; set; }
        /// <summary>
        /// 发布者Id
        /// </summary>
        public string ReleaseUserId { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 是否为最新变更日志
        /// </summary>
        public Boolean IsMaster { get; set; }
        /// <summary>
        /// 发布备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Versions { get; set; }
        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }
        /// <summary>
        /// 未阅读过的变更日志
        /// </summary>
        public int Unread { get; set; }
        /// <summary>
        /// 父图表Id
        /// </summary>
        public string ParentDiagramId { get; set; }
        /// <summary>
        /// 父发布Id
        /// </summary>
        public string ParentReleaseId { get; set; }
    }
}
