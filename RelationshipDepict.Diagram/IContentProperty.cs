using RelationshipDepict.Diagram.DiagramObject.CustomImport;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// The members every diagram object built by the custom import has. Node types without
    /// mapping attributes of their own get their import property list from these.
    /// </summary>
    public interface IContentProperty
    {
        string Id { get; set; }

        [ImportMappingField(MapType = PropertyMapType.Fixed, Name = "图标", IsRequired = false, Order = 1)]
        string Icon { get; set; }

        [ImportMappingField(MapType = PropertyMapType.Dynamic, Name = "名称", IsRequired = true, Order = 2)]
        string Name { get; set; }

        [ImportMappingField(MapType = PropertyMapType.MultiColumn, Name = "描述", IsRequired = false, Order = 3)]
        string Remark { get; set; }
    }
}
