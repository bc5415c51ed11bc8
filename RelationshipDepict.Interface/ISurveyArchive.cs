/*
 * Declares the survey-archive calls the service facade joins: save, read, page through and delete
 * archives, and change their thumbnail, open time, top flag or password, most of them found by
 * task id.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the surveyArchive jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ISurveyArchive
    {
        string SaveSurveyArchive(Dto.SurveyArchiveDto surveyArchiveDto);
        bool DeleteSurveyArchive(string taskId);
        List<Dto.SurveyArchiveDto> GetSurveyArchiveList(int pageIndex, int pageSize);
        Dto.SurveyArchiveDto GetSurveyArchive(string taskId);
        bool UpdateThumbnail(string taskId, byte[] imageData);
        bool UpdateOpenTime(string taskId);
        bool UpdateIsTopState(string taskId, bool isTop);
        bool CheckPassword(string taskId, string password);
        bool UpdatePassword(string taskId, string password);
        /// <summary>
        /// Export and import move an archive through a file path; export takes a chart id, and
        /// import returns a string.
        /// </summary>
        bool CommunityExportSurveyArchive(string chartId, string path);
        string CommunityImportSurveyArchive(string path);
    }
}
