namespace RelationshipDepict.Dto
{
    ///<summary>PhoneUserDto: </summary>
    public class PhoneUserDto
    {
        /// <summary>
        ///  号码
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        ///  人员姓名列表
        /// </summary>
        public string PersonNameList { get; set; }

        /// <summary>
        ///  可能用户
        /// </summary>
        public string MaybeUser { get; set; }
    }
}
