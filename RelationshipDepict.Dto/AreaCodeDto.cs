namespace RelationshipDepict.Dto
{
    using System;

    /// <summary>
    /// This type is an area code row. CodeType 0 marks a landline prefix and CodeType 1 marks a
    /// mobile number segment.
    /// </summary>
    public class AreaCodeDto
    {
        /// <summary>
        /// 主键（Id32）
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 区号类型0座机号码归属地1号段归属地
        /// </summary>
        public int CodeType { get; set; }

        /// <summary>
        /// 区号
        /// </summary>
        public string AreaCode { get; set; }

        /// <summary>
        /// 区号名称
        /// </summary>
        public string AreaName { get; set; }

        #region 基础字段

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建人（记录帐号ID）
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 修改人（记录帐号ID）
        /// </summary>
        public string Modifier { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 数据状态1是有效0是无效默认1
        /// </summary>
        public int IsEnabled { get; set; } = 1;

        #endregion
    }
}
