/*
 * Carries one mind-map diagram with its content string, owner and timestamps, display flags,
 * password and thumbnail, version type and release state. IsEncryption is computed from Password
 * rather than stored, and every other member is a plain settable value.
 */
using System;
using System.Runtime.Serialization;
using RelationshipDepict.Dto.Enum;
 
namespace RelationshipDepict.Dto
{
 


    [DataContract]
    public class ThinkingChartDto
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// DiagramData holds the diagram content as one string, and no shape is enforced here.
        /// </summary>
        [DataMember]
        public string DiagramData { get; set; }
        [DataMember]
        public int Sort { get; set; }
        [DataMember]
        public string Creatorid { get; set; }
        [DataMember]
        public DateTime Createtime { get; set; }
        [DataMember]
        public string Modifyerid { get; set; }
        [DataMember]
        public DateTime Modifytime { get; set; }
        [DataMember]
        public bool IsTop { get; set; }
        //是否加密
        [DataMember]
        public bool IsEncryption { get { return !string.IsNullOrEmpty(Password); } private set { } }
        //是否已删除
        [DataMember]
        public int State { get; set; }
        /// <summary>
        /// 是否有协作者
        /// </summary>
        [DataMember]
        public bool HasSynergy { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        [DataMember]
        public byte[] Thumbnail
        {
            // Thumbnail holds raw bytes and may be null; the auto-property hands out the same
            // array reference, so callers share it rather than getting a copy.
            get;set;
        }
        /// <summary>
        /// Password drives IsEncryption: null or empty text makes it false, and any other text
        /// makes it true, so "abc" gives true. The empty private setter discards any value assigned
        /// to IsEncryption, including one read during deserialization, so the flag always follows
        /// Password.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public DateTime OpenTime { get; set; }
        /// <summary>
        /// 主题名称
        /// </summary>
        [DataMember]
        public string Subject { get; set; }
        /// <summary>
        /// 是否被重命名
        /// </summary>
        [DataMember]
        public bool IsRename { get; set; }
        /// <summary>
        /// 画布类型
        /// </summary>
        [DataMember]
        public DiagramTypes DiagramType { get; set; }
        /// <summary>
        /// 绑定用户，为草稿最原始版本所属于的用户
        /// </summary>
        [DataMember]
        public string BindUser { get; set; }
        /// <summary>
        /// 判断是否是草稿，为0
        /// </summary>
        [DataMember]
        public string MD5 { get; set; }
        /// <summary>
        /// 标签展示所需主题，由发布时主题生成
        /// </summary>
        [DataMember]
        public string DisplayTabName { get; set; }

        /// <summary>
        /// 是否发布
        /// </summary>
        [DataMember]
        public bool HasChangedToRelease { get; set; }
        /// <summary>
        /// 对应Enum:MindmapState  1为绿，2为橙，3为灰，4为红
        /// </summary>
        [DataMember]
        public int StateType { get; set; }

        /// <summary>
        /// 新发布的画布
        /// </summary>
        [DataMember]
        public bool HasUpdate { get; set; }

        [DataMember]
        public bool IsNewRelease { get; set; }

        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// DiagramId sits beside Id as a separate string, and nothing here ties the two together.
        /// </summary>
        [DataMember]
        public string DiagramId { get; set; }
    }




}
