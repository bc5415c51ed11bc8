/*
 * Carries phone number attribution rows together with a total count. Each row has short-named
 * location fields plus extension fields, an enabled flag, and audit fields with creation and
 * modification times.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Collections.Generic;

    public class CallAttrDto
    {
        public int TotalCount { get; set; }
        /// <summary>
        /// Null until assigned; TotalCount is set independently of this list's size.
        /// </summary>
        public List<CallAttributionDto> callAttrListDto { get; set; }
    }
    public class CallAttributionDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string ZT { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string SF { get; set; }

        /// <summary>
        /// 地市
        /// </summary>
        public string CS { get; set; }

        /// <summary>
        /// 省名
        /// </summary>
        public string SM { get; set; }

        /// <summary>
        /// 区号
        /// </summary>
        public string QH { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        public string YZBM { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime? SJ { get; set; }

        #region

        /// <summary>
        /// EXTEND1 to EXTEND5 are untyped string slots whose meaning is not fixed by this class.
        /// </summary>
        public string REMARK { get; set; }
        public string EXTEND1 { get; set; }
        public string EXTEND2 { get; set; }
        public string EXTEND3 { get; set; }
        public string EXTEND4 { get; set; }
        public string EXTEND5 { get; set; }
        /// <summary>
        /// CREATOR and MODIFIER are plain strings with no defaults, while both times below default
        /// to DateTime.Now in local time, taken when the object is constructed.
        /// </summary>
        public string CREATOR { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CREATETIME { get; set; } = DateTime.Now;
        /// <summary>
        /// ISENABLED defaults to 1, so a new row counts as enabled unless it is set to 0.
        /// </summary>
        public string MODIFIER { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime MODIFYTIME { get; set; } = DateTime.Now;
        /// <summary>
        /// 0未启用 1启用
        /// </summary>
        public int ISENABLED { get; set; } = 1;
        #endregion
    }
}
