/*
 * Plain data holder for a person's identity and contact fields, with no validation or persistence;
 * DisplayName only mirrors Name.
 */
namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 画像中新建的人员（设为账户/电话/微信的使用人时创建，未保存）
    /// </summary>
    public class UserPersonModel
    {
        public string Id { get; set; }

        public string TaskId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            // There is no setter and the class raises no change notification, so a bound view sees
            // a changed Name only when it reads the property again.
            get { return Name; }
        }

        /// <summary>
        /// 证件号码
        /// </summary>
        public string IDCard { get; set; }

        /// <summary>
        /// 身份证号
        /// </summary>
        public string CarNO { get; set; }

        public string Phone { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string Nickname { get; set; }
    }
}
