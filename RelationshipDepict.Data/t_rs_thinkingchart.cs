using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_thinkingchart 表的实体类
    /// </summary>
    [Table("t_rs_thinkingchart")]
    public class t_rs_thinkingchart : BaseInfo
    {
        /// <summary>
        /// A diagram row. Diagramdata holds the whole diagram as a string and Thumbnail holds it as
        /// bytes, so a query that selects every column loads both. IsTop, HasSynergy and IsRename
        /// are Boolean, unlike the Byte flags in t_rs_schedules. Unset Sort and State read as 0,
        /// and unset DateTime columns as DateTime.MinValue. Column names follow the property
        /// spelling, for example Modifyerid and Createtime.
        /// </summary>
        public t_rs_thinkingchart()
        {

        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public string Diagramdata { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        public Int32 Sort { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creatorid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Createtime { get; set; }
        /// <summary>
        /// 修改者
        /// </summary>
        public string Modifyerid { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime Modifytime { get; set; }
        /// <summary>
        /// 是否置顶
        /// </summary>
        public Boolean IsTop { get; set; }
        /// <summary>
        /// 思维导图的状态
        /// </summary>
        public Int32 State { get; set; }
        /// <summary>
        /// 是否有协同
        /// </summary>
        public Boolean HasSynergy { get; set; }
        /// <summary>
        /// 思维导图覆盖图
        /// </summary>
        public Byte[] Thumbnail { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 打开时间
        /// </summary>
        public DateTime OpenTime { get; set; }
        /// <summary>
        /// 默认的思维导图的Subject，可编辑
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 是否是重命名图表
        /// </summary>
        public Boolean IsRename { get; set; }
        /// <summary>
        /// 记录图表MD5码
        /// </summary>
        public string MD5 { get; set; }
        /// <summary>
        /// 绑定的用户Id
        /// </summary>
        public string BindUser { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 图表Id
        /// </summary>
        public string DiagramId { get; set; }
    }
}
