/*
 * Result of one import run: counts of inserted and repeated rows, the repeated records themselves,
 * and the list names involved.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 导入状态
    /// </summary>
    [DataContract]
    public class ImportState
    {
        /// <summary>
        /// 导入数量
        /// </summary>
        [DataMember]
        public int InsertCount { get; set; }

        /// <summary>
        /// 重复数量
        /// </summary>
        [DataMember]
        public int RepeatCount { get; set; }

        /// <summary>
        /// 重复的数据
        /// </summary>
        [DataMember]
        public List<ImportBase> RepeatList { get; set; }

        /// <summary>
        /// Typed as ImportBase, so it can hold any subclass named in that type's KnownType list.
        /// </summary>
        [DataMember]
        public List<ImportBase> SameBillRepeatList { get; set; }

        /// <summary>
        /// 涉及清单
        /// </summary>
        [DataMember]
        public List<string> ListName { get; set; }
    }
}
