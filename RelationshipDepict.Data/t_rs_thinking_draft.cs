using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_thinking_draft 表的实体类
    /// </summary>
    [Table("t_rs_thinking_draft")]
    public class t_rs_thinking_draft : BaseInfo
    {
        /// <summary>
        /// Ties a draft copy to its source diagram, its release and its master diagram, each by a
        /// string Id. UserId is marked as unused for now.
        /// </summary>
        public t_rs_thinking_draft()
        {

        }
        /// <summary>
        /// 原始Diagram ID
        /// </summary>
        public string SourceDiagramId { get; set; }
        /// <summary>
        /// 草稿Diagram ID
        /// </summary>
        public string DraftDiagramId { get; set; }
        /// <summary>
        /// 所对应的发布ID
        /// </summary>
        public string ReleaseDiagramId { get; set; }
        /// <summary>
        /// Master Diagram ID
        /// </summary>
        public string MasterDiagramId { get; set; }
        /// <summary>
        /// 创建者ID（暂不用)
        /// </summary>
        public string UserId { get; set; }
    }
}
