using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_synergy 表的实体类
    /// </summary>
    [Table("t_rs_synergy")]
    public class t_rs_synergy : BaseInfo
    {
        /// <summary>
        /// Links DiagramId with UserId and FromUserId. By the CreatorId note, batch cancelling is
        /// allowed only when CreatorId equals FromUserId, and nothing in this entity checks that.
        /// </summary>
        public t_rs_synergy()
        {

        }
        /// <summary>
        /// 思维导图的Id
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// 给用户发消息的人
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 此人可能是系统自动发消息，也可能是此人发消息
        /// </summary>
        public string FromUserId { get; set; }
        /// <summary>
        /// 创建人ID，唯有创建人ID和FormId相同时才能批量取消协同
        /// </summary>
        public string CreatorId { get; set; }
        /// <summary>
        /// 建立协同的时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
