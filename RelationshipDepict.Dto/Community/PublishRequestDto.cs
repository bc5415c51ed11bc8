/*
 * Carries what publishing a diagram to the community needs: name, client and server map types,
 * industry, description and share permission, plus a tag and a path for each of the picture, the
 * PDF and the data package.
 */
namespace RelationshipDepict.Dto.Community
{
    /// <summary>
    /// 发布图谱到社区的请求
    /// </summary>
    public class PublishRequestDto
    {
        public string Name { get; set; }

        public string ClientMapType { get; set; }

        public string ServerMapType { get; set; }

        public string IndustryType { get; set; }

        public string Describe { get; set; }

        public string SharePower { get; set; }

        public string ImgTag { get; set; }

        public string ImgPath { get; set; }

        public string PDFTag { get; set; }

        public string PDFPath { get; set; }

        public string DataZipTag { get; set; }

        public string DataZipPath { get; set; }
    }
}
