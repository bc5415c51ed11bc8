/*
 * Holds one public community diagram for display: the publisher's nick name and avatar, a cover
 * image, a category, view, like and use counters, and where its data package can be fetched.
 * PublishAuth holds a publish permission id.
 */
namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 社区中公开的一张图谱
    /// </summary>
    public class CommunityDiagramDto
    {
        public string DiagramId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string NickName { get; set; }

        public string Avatar { get; set; }

        /// <summary>
        /// 发布权限Id
        /// </summary>
        public string PublishAuth { get; set; }

        /// <summary>
        /// CoverImageUrl and coverImageTag sit side by side here, much as PublishRequestDto pairs
        /// ImgPath with ImgTag.
        /// </summary>
        public string CoverImageUrl { get; set; }

        public string coverImageTag { get; set; }

        public string ClientModuleCategory { get; set; }

        public int TotalGlanceCount { get; set; }

        public int TotalDoLikeCount { get; set; }

        public int TotalUseCount { get; set; }

        /// <summary>
        /// 图谱数据包的下载地址
        /// </summary>
        public string DataZipUrl { get; set; }
    }
}
