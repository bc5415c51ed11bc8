using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Saved diagram in a task. DiagramData holds the diagram as a string, and Sort sets its
    /// position among the task's diagrams.
    /// </summary>
    [DataContract]
    ///<summary>RelationshipChartDto: </summary>
    public class RelationshipChartDto
    {
        #region fields

        /// <summary>
        ///  图表id
        /// </summary>
        [DataMember]
        public String Id { get; set; }

        /// <summary>
        ///  所属任务Id
        /// </summary>
        [DataMember]
        public String TaskId { get; set; }

        /// <summary>
        ///  图表名称
        /// </summary>
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        ///  图谱数据
        /// </summary>
        [DataMember]
        public String DiagramData { get; set; }

        /// <summary>
        ///  顺序
        /// </summary>
        [DataMember]
        public int Sort { get; set; }

    #endregion
    }
}
