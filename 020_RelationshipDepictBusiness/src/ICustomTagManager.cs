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

        #region 标签名称配置

        /// <summary>
        /// Inserts or updates, depending on the model, and returns a string, which may be the title
        /// id.
        /// </summary>
        string AddOrUpdateTagTitle(TagTitleDto model);
        List<TagTitleDto> GetTagTitleList(int titleType);

        /// <summary>
        /// Reorders titles by moving one title next to another.
        /// </summary>
        void MoveTitle(string id, string nextid);
        void DelTagTitle(string id);
        #endregion

    }
}
