namespace RelationshipDepict.Dto
{
    using System;

    /// <summary>
    /// This type is a special service number record. Number is the dialled number, and SourceNumber
    /// keeps the number it came from.
    /// </summary>
    public class TeFuHaoInfoDto
    {
        /// <summary>
        /// 主键（Id32）
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 号码
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 公司名
        /// </summary>
        public string CompanyName { get; set; }

        #region 基础字段

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 源号码
        /// </summary>
        public string SourceNumber { get; set; }

        /// <summary>
        /// 特服类型
        /// </summary>
        public string Type { get; set; }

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
