/*
 * Carries a count plus a list of bank card attribution rows, as plain classes with no
 * serialization attributes.
 */
namespace RelationshipDepict.Dto
{
    using System.Collections.Generic;

    public class BankAttriDto
    {
        public int TotalCount { get; set; }
        /// <summary>
        /// Null until assigned; TotalCount is set separately and is not taken from this list's
        /// Count.
        /// </summary>
        public List<BankAttributionDto> bankAttrListDto { get; set; }
    }
    /// <summary>
    /// Has the same fields as BankCardAttibutionDto, plus Id.
    /// </summary>
    public class BankAttributionDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 银行名
        /// </summary>
        public string BankName { get; set; }
        /// <summary>
        /// 卡类型
        /// </summary>
        public string BankCardType { get; set; }
        /// <summary>
        /// 省份（市）
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        ///区 
        /// </summary>
        public string Region { get; set; }
        /// <summary>
        /// 归属
        /// </summary>
        public string Attribution { get; set; }
    }
}
