/*
 * Input that pairs a client sample Id with a list of sample Ids, built on WepApiBaseDto.
 */
namespace RelationshipDepict.Dto
{
    using System.Collections.Generic;

    /// <summary>
    /// The list starts as an empty list rather than null.
    /// </summary>
    public class CallBackMySampleDataStateInputDto : WepApiBaseDto
    {
        /// <summary>
        /// 上游方客户样本Id
        /// </summary>
        public string ClientSampleDataId { get; set; }

        /// <summary>
        /// 引擎鹰眼样本Id列表
        /// </summary>
        public List<string> SampleDataSumarys { get; set; } = new List<string>();
    }
}
