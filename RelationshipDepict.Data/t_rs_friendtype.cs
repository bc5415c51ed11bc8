using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_friendtype 表的实体类
    /// </summary>
    [Table("t_rs_friendtype")]
    public class t_rs_friendtype : BaseInfo
    {
        /// <summary>
        /// CanEditAndDelete is only a stored flag, so callers must check it themselves. The
        /// property is spelled Createtime, and Dapper.Contrib uses that spelling as the column
        /// name.
        /// </summary>
        public t_rs_friendtype()
        {

        }
        /// <summary>
        /// 朋友发出者
        /// </summary>
        public string FromUserId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime Createtime { get; set; }
        /// <summary>
        /// 是否可以编辑和删除
        /// </summary>
        public Boolean CanEditAndDelete { get; set; }
    }
}
