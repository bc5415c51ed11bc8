using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the businessTag jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IBusinessTag
    {
        List<string> GetBusTagValues(string taskId,int titleType,int objectType);
        List<string> GetBusTagValueByTitle(string taskId, string titleId);
        void ImportTitleAplyList(List<Dto.TagTitleAplyDto> models);
    }
}
