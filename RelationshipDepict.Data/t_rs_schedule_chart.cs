/*
 * Dapper.Contrib row type for table t_rs_schedule_chart that ties a schedule Id to master diagram,
 * diagram and node Ids.
 */
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_schedule_chart 表的实体类
    /// </summary>
    [Table("t_rs_schedule_chart")]
    public class t_rs_schedule_chart : BaseInfo
    {
        public t_rs_schedule_chart()
        {

        }
        public string ScheduleId { get; set; }
        /// <summary>
        /// These three links start as null until set.
        /// </summary>
        public string MasterDiagramId { get; set; } = null;
        public string DiagramId { get; set; } = null;
        public string NodeId { get; set; } = null;
    }
}
