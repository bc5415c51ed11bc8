/*
 * Declares operations on published thinking-map releases. Releases can be listed per master chart,
 * looked up by chart or diagram id, added, deleted and renamed, and given an unread count. Chart
 * ids can be mapped to their master chart ids. A release's attached files can be synchronized, and
 * download records can be added, updated, deleted and filtered by object type and a deadline.
 */
using System;
using System.Collections.Generic;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    public interface IReleaseManager
    {


        List<ThinkingMapRelease> GetMapReleases(string masterId);


        void SetMapUnRead(string diagramId, int unReadCount);

        ThinkingMapRelease GetMapRelease(string chartId);

        string DeleteRelease(string id);

        void AddRelease(ThinkingMapRelease mapRelease);

        string GetMasterChartId(string charId);


        /// <summary>
        /// Batch form of GetMasterChartId for several chart ids, returning MapReleaseDic entries
        /// instead of a single string.
        /// </summary>
        List<MapReleaseDic> GetMasterChartIds(List<string> charIds);
        ThinkingMapRelease GetChartReleaseByDiagramId(string diagramId);
        void RemaneReleaseThinkingChart(string diagramId, string name);


        /// <summary>
        /// 同步附件
        /// </summary>
        /// <param name="masterId"></param>
        /// <param name="diagarmId"></param>
        /// <param name="fileDtos"></param>
        void UpdateReleaseAttachFiles(string masterId, string diagarmId, List<FileInfoDTO> fileDtos);

        /// <summary>
        /// 添加和更新下载信息
        /// </summary>
        /// <param name="dtos"></param>
        /// <param name="objectType"></param>
        void AddOrUpdateDownloadPersistences(List<DownloadPersistenceDto> dtos, sbyte objectType);

        /// <summary>
        /// 获取负荷条件的下载信息对象
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="deadline"></param>
        /// <returns></returns>
        List<DownloadPersistenceDto> GetDeadLineDownloadData(sbyte objectType, DateTime deadline);

        /// <summary>
        /// 根据主键批量更新
        /// </summary>
        /// <param name="ObjectKeys"></param>
        void DeleteDownloadPersistence(List<string> ObjectKeys);
    }
}
