using System.Collections.Generic;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 基站码编辑Dto
    /// </summary>
    public class ManageJzmDto
    {
        /// <summary>
        /// 基站码总数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 基站码列表
        /// </summary>
        public List<JZMDto> JZMListDto { get; set; }

    }
   
}
