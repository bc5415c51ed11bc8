/*
 * Declares adding, renaming, applying, listing and deleting map styles, and reading or setting a
 * diagram's default style. The reading method also takes a byte style type.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the thinking-map styles; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IMapStyle
    {
        Dto.ThinkingMapStyleDto AddStyle(Dto.ThinkingMapStyleDto styleDto);
        void DeleteStyle(string styleId);
        Dto.ThinkingMapStyleDto ModifyStyleName(string styleId, string styleName);
        Dto.ThinkingMapStyleDto ApplyStyle(string styleId);
        List<Dto.ThinkingMapStyleDto> GetAllStyleData();
        string GetDiagramDefaultStyle(string diagramId, byte styleType);
        void SetDiagramDefaultStyle(string diagramId, string styleId);
    }
}
