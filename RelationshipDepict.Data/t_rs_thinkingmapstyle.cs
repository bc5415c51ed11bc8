using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_thinkingmapstyle 表的实体类
    /// </summary>
    [Table("t_rs_thinkingmapstyle")]
    public class t_rs_thinkingmapstyle : BaseInfo
    {
        /// <summary>
        /// StyleType values are 0 system, 1 branch, 2 theme, 3 node and 4 all nodes. Because the
        /// field is a Byte, values up to 255 are not rejected here. Every pinned style has Sort 0,
        /// so pinned styles need another field to order among themselves.
        /// </summary>
        public t_rs_thinkingmapstyle()
        {

        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 类型（权限类型）0=系统样式，1=分支样式，2=主题样式，3=节点样式，4=全节点样式
        /// </summary>
        public Byte StyleType { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string StyleContent { get; set; }
        /// <summary>
        /// 是否是预安装
        /// </summary>
        public Boolean IsSystemPreinstall { get; set; }
        /// <summary>
        /// 最近应用时间
        /// </summary>
        public DateTime ApplyTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 排序，置顶样式都为0
        /// </summary>
        public Int32 Sort { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public Byte[] Ico { get; set; }
        /// <summary>
        /// 是否被隐藏掉(在创建新图表、更换当前思维导图样式时使用)
        /// </summary>
        public Boolean IsHide { get; set; }
    }
}
