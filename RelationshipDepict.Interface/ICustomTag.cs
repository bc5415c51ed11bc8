/*
 * Declares managing tag titles and their applications to a task's objects. This covers adding
 * single or batched applications, clearing or deleting them, adding, reordering and deleting
 * titles, and reading applications by task, object type or tag value.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the customTag jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ICustomTag
    {
        List<Dto.TagTitleAplyDto> GetTitleAplies(string taskid, int objectType, string tagvalue);
        void ClearTagAply(string taskid, int objectType, string tagvalue);
        void AddTitleAply(Dto.TagTitleAplyDto model);
        void AddTitleAplyList(List<Dto.TagTitleAplyDto> models);
        void DeleteTagAply(string taskId, List<string> tagAplyIds);
        bool DeleteTaskTagAply(string taskId);
        string AddOrUpdateTagTitle(Dto.TagTitleDto model);
        List<Dto.TagTitleDto> GetTagTitleList(int titleType);
        void MoveTitle(string id, string nextid);
        void DelTagTitle(string id);
        /// <summary>
        /// This overload of GetTagTitleList also takes a list of tag ids alongside the page type.
        /// </summary>
        List<Dto.TagTitleDto> GetTagTitleList(int pageType, List<string> tagIds);
        void ClearUselessRelation(string taskId);
        List<Dto.DeleteTagAndApplyDto> DelTagAndGetApply(List<string> tagIds);
        List<Dto.TagApplyDto> GetArchiveTagApply();
        List<Dto.TagApplyDto> GetAllApplyDtosByTaskId(string taskId, string busType);
        List<Dto.TagApplyDto> GetTitleApliesByTagValue(string taskId, List<string> tagValues);
    }
}
