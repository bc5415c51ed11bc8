using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the element jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IElement
    {
        List<Dto.ElementDto> GetTaskAllElements(string taskId);
        List<Dto.PersonElementTypeDto> GetPersonElementTypeList();
    }
}
