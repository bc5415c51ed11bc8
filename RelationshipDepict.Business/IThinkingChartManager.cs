using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    public interface IThinkingChartManager
    {
        /// <summary>
        /// 获取一个用户的所有导图
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        List<ThinkingChartDto> GetAllChartByUserId(string userId);
        /// <summary>
        /// 根据导图id找最近打开的chart
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        OpenChartDto GetLatelyOpenChartDto(string masterId);
        /// <summary>
        /// 根据图表Id获取导图
        /// </summary>
        /// <param name="chartId"></param>
        /// <returns></returns>
        OpenChartDto GetOpenChartDto(string chartId);
        /// <summary>
        /// 更新导图的最近打开时间
        /// </summary>
        /// <param name="chartId"></param>
        /// <returns></returns>
        bool UpdateOpenTime(string chartId);
        /// <summary>
        /// 更新导图的是否置顶状态
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="isTop"></param>
        /// <returns></returns>
        bool UpdateIsTopState(string chartId, bool isTop);
        /// <summary>
        /// 批量更新导图的状态(最近沟通/置顶/回收站)
        /// </summary>
        /// <param name="chartIds"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        bool UpdateFileState(List<string> chartIds, int state);
        /// <summary>
        /// 检测图表密码
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        bool CheckPassword(string chartId, string password);
        /// <summary>
        /// 更新图表密码
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        bool UpdatePassword(string chartId, string password);
        /// <summary>
        /// 导出导图
        /// </summary>
        /// <param name="chartId">导图Id</param>
        /// <param name="path">存储位置</param>
        /// <returns></returns>
        bool ExportChart(string chartId, string path);
        /// <summary>
        /// 导入导图
        /// </summary>
        /// <param name="chartId">导图Id</param>
        /// <param name="path">存储位置</param>
        /// <param name="userId">导入人</param>
        /// <returns></returns>
        bool ImportChart(string chartId, string path, string userId);
        /// <summary>
        /// 新建导图
        /// </summary>
        /// <param name="info"></param>
        void AddChart(ThinkingChartDto info);
        /// <summary>
        /// 新建草稿
        /// </summary>
        /// <param name="draft"></param>
        void AddDraftChart(ThinkingDraft draft);
        /// <summary>
        /// 获取草稿
        /// </summary>
        /// <param name="chartId"></param>
        /// <returns></returns>
        ThinkingDraft GetThinkingDraft(string chartId);
        /// <summary>
        /// 获得导图名称
        /// </summary>
        /// <param name="chartId"></param>
        /// <returns></returns>
        string GetChartTabName(string chartId);
        /// <summary>
        /// 更新导图
        /// </summary>
        /// <param name="info"></param>
        void UpdateChart(ThinkingChartDto info);
        /// <summary>
        /// 根据masterid删除导图
        /// </summary>
        /// <param name="masterId"></param>
        void DeleteMasterChart(string masterId);
        /// <summary>
        /// 根据id重命名导图
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="name"></param>
        void RemaneChart(string chartId, string name);
        /// <summary>
        /// 根据MasterDiagramId重命名导图
        /// </summary>
        /// <param name="masterdiagramId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        bool ReNameChartByMasterDiagramId(string masterdiagramId, string name);
        /// <summary>
        /// 获得导图信息
        /// </summary>
        /// <param name="chartId"></param>
        /// <returns></returns>
        ThinkingChartDto GetChart(string chartId);
        /// <summary>
        /// 根据主导图Id获得导图信息
        /// </summary>
        /// <param name="masterCharId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        ThinkingChartDto GetChartBaseInfoByMasterChartid(string masterCharId, string userId);
        /// <summary>
        /// 更新导图缩略图
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="imgByte"></param>
        void UpdateThumbnail(string chartId, byte[] imgByte);
        /// <summary>
        /// 更新导图的创建者id
        /// </summary>
        /// <param name="machineCode"></param>
        void UpdateThinkingChartCreatorid(string machineCode);
        /// <summary>
        /// 判断是否存在字段
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        bool CheckColumnExists(string tableName, string columnName);
        /// <summary>
        /// 通过MasterId获取导图名称
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        string GetMasterName(string masterId);
        /// <summary>
        /// 通过图表id获取导图id
        /// </summary>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        string GetChartId(string diagramId);
        /// <summary>
        /// 批量获取子弹类型的对象
        /// </summary>
        /// <param name="masterIds"></param>
        /// <returns></returns>
        List<ScheduleTargetDto> GetScheduleTargets(List<string> masterIds);
        /// <summary>
        /// 批量获取导图的图片
        /// </summary>
        /// <param name="chartIds"></param>
        /// <returns></returns>
        List<ThinkingChartDto> GetThinkingChartImages(List<string> chartIds);
        /// <summary>
        /// 更新导图是否加密
        /// </summary>
        /// <param name="masterCharId"></param>
        /// <param name="password"></param>
        void UpdateChartEncryption(string masterCharId, string password);
    }
}
