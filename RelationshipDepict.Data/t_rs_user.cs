using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_user 表的实体类
    /// </summary>
    [Table("t_rs_user")]
    public class t_rs_user : BaseInfo
    {
        /// <summary>
        /// Profile row for a user. PicETag stores the MD5 of the avatar saved in Ico, so compare it
        /// with the MD5 of a new picture to decide whether Ico must be replaced. ModifyTime and
        /// BirthDate are nullable. Sex is a plain int with no values defined here. IDCard, Phone
        /// and Email hold personal data in plain string columns.
        /// </summary>
        public t_rs_user()
        {

        }
        /// <summary>
        /// 手机
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public Byte[] Ico { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyTime { get; set; }
        /// <summary>
        /// 保存图片时取得图片Md5码，用于下次比较图片是否更换
        /// </summary>
        public string PicETag { get; set; }
        /// <summary>
        /// 个性签名
        /// </summary>
        public string Signature { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? BirthDate { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        public string IDCard { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 所在地
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// 专业
        /// </summary>
        public string Major { get; set; }
        /// <summary>
        /// 年级
        /// </summary>
        public string Grade { get; set; }
        /// <summary>
        /// 届
        /// </summary>
        public string Promotion { get; set; }
        /// <summary>
        /// 高校电子表格唯一Identity
        /// </summary>
        public string IdentityId { get; set; }
    }
}
