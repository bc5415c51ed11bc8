using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Survey archives. Most operations here are addressed by a task id.
    /// </summary>
    public interface ISurveyArchiveManager
    {
        /// <summary>
        /// 保存调查档案
        /// </summary>
        /// <param name="surveyArchiveDto"></param>
        /// <returns></returns>
        string SaveSurveyArchive(SurveyArchiveDto surveyArchiveDto);

        /// <summary>
        /// 删除调查档案
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        bool DeleteSurveyArchive(string taskId);

        /// <summary>
        /// 获取调查档案
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        List<SurveyArchiveDto> GetSurveyArchiveList(int pageIndex, int pageSize);

        /// <summary>
        /// 获取调查档案
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        SurveyArchiveDto GetSurveyArchive(string taskId);

        /// <summary>
        /// 更新预览图
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="imageData"></param>
        /// <returns></returns>
        bool UpdateThumbnail(string taskId, byte[] imageData);

        /// <summary>
        /// 更新打开时间
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        bool UpdateOpenTime(string taskId);

        /// <summary>
        /// 更新置顶状态
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="isTop"></param>
        /// <returns></returns>
        bool UpdateIsTopState(string taskId, bool isTop);


        /// <summary>
        /// Checks the given password for the task's archive.
        /// </summary>
        bool CheckPassword(string taskId, string password);


        /// <summary>
        /// Sets a new password for the task's archive.
        /// </summary>
        bool UpdatePassword(string taskId, string password);

        /// <summary>
        /// Writes the archive of the chart (relation or organization chart) and the case's data as
        /// CSV files into path.
        /// </summary>
        bool CommunityExportSurveyArchive(string chartId, string path);

        /// <summary>
        /// Stores what CommunityExportSurveyArchive wrote into path as a new archive, with new ids,
        /// and returns the new archive's id.
        /// </summary>
        string CommunityImportSurveyArchive(string path);
       
    }
}
