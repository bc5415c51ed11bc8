using Miverio.IA.Client.Controls.Tag;
using System.Collections.Generic;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 标签IA接口
    /// </summary>
    interface ICustomTagClient
    {
        /// <summary>
        /// 任务打开初始化
        /// </summary>
        /// <param name="taskId"></param>
        void TaskCacheInit(string taskId);

        /// <summary>
        /// 任务打开销毁
        /// </summary>
        /// <param name="taskId"></param>
        void TaskCacheDispose(string taskId);

        /// <summary>
        /// 清理相关模型已经删除和不存在的模型
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        void ClearUselessRelation(string taskId);

        /// <summary>
        /// 清理相关模型已经删除和不存在的模型
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        void ClearTaskRelation(string taskId);

        /// <summary>
        /// 查询已定义标签集
        /// </summary>
        /// <returns></returns>
        CustomTagPageModel GetTagModels(int index, int pageSize,string tagType);
        /// <summary>
        /// 批量保存
        /// </summary>
        /// <param name="modifyTagModels"></param>
        /// <returns></returns>
        void SaveTags(List<CustomModifyTagModel> modifyTagModels);
        /// <summary>
        /// 标签验证
        /// </summary>
        /// <param name="tagIds"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        bool IsTitleIllegal(List<string> tagIds, string title,string titleType);
        
        /// <summary>
        /// 得到最近常用标签
        /// </summary>
        /// <param name="titleTypes"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        List<CustomTagModel> GetRecentTags(List<string> titleTypes, int count);

        /// <summary>
        /// 创建或更新标签
        /// </summary>
        /// <param name="TagApplyModels"></param>
        /// <param name="taskId"></param>
        void CreateOrUpdateTags(List<ModifyApplyCustomTagModel> TagApplyModels, string taskId);
        /// <summary>
        /// 通过标签值查询标签项
        /// </summary>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        ObjectCustomTagModel GetTagsByTagValue(string taskId, string tagValue);
        /// <summary>
        /// 通过标签值查询标签项集
        /// </summary>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        List<ObjectCustomTagModel> GetTagsByTagValues(string taskId, List<string> tagValues);
        /// <summary>
        /// 定义好的标签数量 
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="tagValues"></param>
        /// <returns></returns>
        List<CustomTagsCountModel> GetTagsCountByTagValues(string taskId, List<string> tagValues);
        /// <summary>
        /// 标签过滤
        /// </summary>
        /// <returns></returns>
        List<string> TagFilterByTagValues(string taskId, List<CustomTagModel> tags, List<string> keyValues);

    }
}
