/*
 * Reads a task's tag values, either by title type and object type or by one title id, and imports
 * a batch of tag applications.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface IBusinessTagManager
    {
        List<string> GetBusTagValues(string taskId, int titleType, int objectType);

        List<string> GetBusTagValueByTitle(string taskId, string titleId);

        void ImportTitleAplyList(List<TagTitleAplyDto> models);
    }
}
