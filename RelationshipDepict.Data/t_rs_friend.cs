using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_friend 表的实体类
    /// </summary>
    [Table("t_rs_friend")]
    public class t_rs_friend : BaseInfo
    {
        /// <summary>
        /// FromUserId is the user who sent the friendship and UserId is the friend. FriendTypeID
        /// matches a t_rs_friendtype row by string value only, and nothing here enforces that
        /// match.
        /// </summary>
        public t_rs_friend()
        {

        }
        /// <summary>
        /// 好友发出者
        /// </summary>
        public string FromUserId { get; set; }
        /// <summary>
        /// 好友
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 好友类型
        /// </summary>
        public string FriendTypeID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
