namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 用户对图谱的点赞状态，Status 为 1 表示已点赞
    /// </summary>
    public class UserLikeDiagramDto
    {
        public string DiagramId { get; set; }

        public int Status { get; set; }
    }
}
