using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Custom tags: tag titles and the places they are applied.
    /// </summary>
    public interface ICustomTagManager
    {
        /// <summary>
        /// Filters applications by task, object type and tag value.
        /// </summary>
        List<TagTitleAplyDto> GetTitleAplies(string taskid, int objectType, string tagvalue);
        /// <summary>
        /// Removes every application that matches the same three filters.
        /// </summary>
        void ClearTagAply(string taskid, int objectType, string tagvalue);

        void AddTitleAply(TagTitleAplyDto model);

        /// <summary>
        /// Bulk form of adding a single application.
        /// </summary>
        void AddTitleAplyList(List<TagTitleAplyDto> models);

        /// <summary>
        /// Deletes only the listed application ids within the task.
        /// </summary>
        void DeleteTagAply(string taskId, List<string> tagAplyIds);

        /// <summary>
        /// Removes every tag application in the task.
        /// </summary>
        bool DeleteTaskTagAply(string taskId);

        /// <summary>
        /// Removes the task's applications whose tag no longer exists.
        /// </summary>
        void ClearUselessRelation(string taskId);

        /// <summary>
        /// Every application of every task.
        /// </summary>
        List<TagApplyDto> GetArchiveTagApply();

        /// <summary>
        /// The task's applications of tags with the given busType.
        /// </summary>
        List<TagApplyDto> GetAllApplyDtosByTaskId(string taskId, string busType);

        /// <summary>
        /// The task's applications on the given tag values.
        /// </summary>
        List<TagApplyDto> GetTitleApliesByTagValue(string taskId, List<string> tagValues);

        #region 标签名称配置

        /// <summary>
        /// Inserts or updates, depending on the model, and returns a string, which may be the title
        /// id.
        /// </summary>
        string AddOrUpdateTagTitle(TagTitleDto model);
        List<TagTitleDto> GetTagTitleList(int titleType);

        /// <summary>
        /// Tags by id (every tag when tagIds is null); pageType 0 is every page.
        /// </summary>
        List<TagTitleDto> GetTagTitleList(int pageType, List<string> tagIds);

        /// <summary>
        /// Deletes the tags and their applications and returns the applications as they were.
        /// </summary>
        List<DeleteTagAndApplyDto> DelTagAndGetApply(List<string> tagIds);

        /// <summary>
        /// Reorders titles by moving one title next to another.
        /// </summary>
        void MoveTitle(string id, string nextid);
        void DelTagTitle(string id);
        #endregion

    }
}
