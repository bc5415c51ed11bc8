using System;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 导图模板: one template file (system or personal) holding the serialised diagram.
    /// </summary>
    public class TemplateModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PriviewName { get; set; }
        public bool IsSystem { get; set; }
        public bool CanEdit { get; set; }
        public DateTime CreateTime { get; set; }
        public string Creator { get; set; }
        public string ThemeId { get; set; }
        public string DiagramData { get; set; }
        public byte[] Thumbnail { get; set; }
    }
}
