/*
 * Manages labels applied to objects within a task on the client, pairing an in-memory cache of tag
 * definitions with a per-task cache of tag applications keyed by object value. Reads go to the
 * caches, and most task-scoped reads first load the task's application cache if it is empty.
 * Writes call CustomTagServiceProxy first, then reload or prune the affected cache entries, then
 * publish TagChangeEvent per affected object value plus one TagFilterChangeEvent. Task-scoped
 * public methods reject a null or empty task id with MiverioException before doing anything else.
 * The remaining types are the data shapes these methods exchange and a title-based equality
 * comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 档案标签客户端
    /// 原始设计 参考《档案关系修改描述V1.4》
    /// 重构设计 参考《关系应用设计V5.0》
    /// </summary>
    public class CustomTagClient : ICustomTagClient, IDisposable
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static CustomTagClient _Instance;
        /// <summary>
        /// Lazily created single instance shared by the whole client; both caches live inside it,
        /// so every caller sees the same cached state.
        /// </summary>
        public static CustomTagClient Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from creating a second
                // instance.
                if (_Instance == null)
                {
                    // obj is a static field with an initializer, so it is already set by the time
                    // this getter first runs.
                    lock (obj)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new CustomTagClient();
                        }
                    }
                }
                return _Instance;
            }
        }
        /// <summary>
        /// 档案级标签缓存
        /// </summary>
        private CustomTagCache cTagCache = new CustomTagCache();
        /// <summary>
        /// 档案事项缓存
        /// </summary>
        private CustomTagApplyCache cTagApplyCache = new CustomTagApplyCache();
        /// <summary>
        /// 构造函数
        /// </summary>
        private CustomTagClient()
        {

        }

        /// <summary>
        /// 加载档案级标签
        /// </summary>
        public void Init()
        {

        }

        /// <summary>
        /// 缓存加载打开档案标签
        /// </summary>
        /// <param name="taskId"></param>
        public void TaskCacheInit(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            // Loads the application cache for this task; the read methods below run the same step
            // on demand when IsTaskCacheEmpty reports nothing loaded.
            cTagApplyCache.TaskCacheInit(taskId);
        }
        /// <summary>
        /// 缓存加载关闭关闭档案标签
        /// </summary>
        /// <param name="taskId"></param>
        public void TaskCacheDispose(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            // Only the cached data for the task is dropped; relations held by the service are
            // untouched, unlike ClearTaskRelation.
            cTagApplyCache.TaskCacheDispose(taskId);
        }

        /// <summary>
        /// 清除无用Tag和事项关系
        /// </summary>
        public void ClearUselessRelation(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            // The work happens entirely on the service; neither cache is refreshed by this call.
            CustomTagServiceProxy.Instance.ClearUselessRelation(taskId);
        }

        /// <summary>
        /// 清除档案关系
        /// </summary>
        public void ClearTaskRelation(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            // Server-side relations are deleted first, then the task's cached applications are
            // dropped so later reads reload from the service rather than return the removed tags.
            CustomTagServiceProxy.Instance.DeleteTaskTagAply(taskId);
            cTagApplyCache.TaskCacheDispose(taskId);
        }
        #region 标签树
        /// <summary>
        /// 根据标签类型和索引 获取标签列表
        /// </summary>
        /// <param name="index"></param>
        /// <param name="pageSize"></param>
        /// <param name="tagType"></param>
        /// <returns></returns>
        public CustomTagPageModel GetTagModels(int index, int pageSize, string tagType)
        {
            // Paging and filtering by type are done by the tag cache; the arguments are passed
            // through unchanged.
            return cTagCache.GetTagModels(index, pageSize, tagType);
        }


        /// <summary>
        /// 标签树保存
        /// </summary>
        /// <param name="modifyTagModels">只有增删改，才有标签集合</param>
        public void SaveTags(List<CustomModifyTagModel> modifyTagModels)
        {
            #region 准备参数
            List<CustomTagModel> deleteModels = new List<CustomTagModel>();
            List<CustomTagModel> updateModels = new List<CustomTagModel>();
            List<string> changeResult = new List<string>();

            // Splits the batch into deletions and edits, with deletion winning when one tag
            // appears in both; on null or empty input the two empty lists created above are kept.
            ClassifyTags(modifyTagModels, ref deleteModels, ref updateModels);
            // Both sets are replaced by what GetSameTagsByTitle returns for them, and those
            // returned models supply every id used from here on.
            deleteModels = cTagCache.GetSameTagsByTitle(deleteModels);
            updateModels = cTagCache.GetSameTagsByTitle(updateModels);
            var deleteModelIds = deleteModels.Select(t => t.Id).ToList();
            #endregion
            #region 数据保存
            if (deleteModelIds != null && deleteModelIds.Count != 0)
            {
                // The service deletes the tags and returns their tag-to-application pairs, which
                // are mapped so the application cache can drop those relations and report the
                // object values that lost a tag; those values are queued for notification.
                var tagAndApplyFacade = AutoMapperHelper.MapToList<TagAndApplyTuple>(CustomTagServiceProxy.Instance.DelTagAndGetApply(deleteModelIds));
                changeResult.AddRange(cTagApplyCache.DeleteTagValueByRelations(tagAndApplyFacade));
                // Tag definitions leave the cache only after the service call returned; an
                // exception there skips this step and every event below.
                cTagCache.DeleteCacheByTagIds(deleteModelIds);
            }

            var updateModelIds = updateModels.Select(t => t.Id).ToList();
            if (updateModelIds != null && updateModelIds.Count != 0)
            {
                //保存后
                TagStyleSynchronization(updateModels);

                foreach (var updateModel in updateModels)
                {
                    TagTitleDto tagTitleDto = AutoMapperHelper.MapTo<TagTitleDto>(updateModel);
                    // One service call per edited tag, so a failure partway leaves the earlier
                    // titles saved while the cache has not yet been reloaded.
                    CustomTagServiceProxy.Instance.AddOrUpdateTagTitle(tagTitleDto);
                }
                // The edited tags are re-read into the cache, and every object value currently
                // carrying one of them is queued so its display refreshes.
                cTagCache.ReloadCacheByTagIds(updateModelIds);
                changeResult.AddRange(cTagApplyCache.GetTagApplyValueByTagIds(updateModelIds));
            }
            // An object affected by both a deletion and an edit is queued twice; Distinct gives it
            // a single TagChangeEvent.
            changeResult = changeResult.Distinct().ToList();
            changeResult.ForEach(t => MessageEventBus.Instance.Publish(MessageTokens.TagChangeEvent, t, new MessageEventArgs()));
            // The filter event fires once per save, even when the batch changed nothing, with a
            // null sender.
            MessageEventBus.Instance.Publish(MessageTokens.TagFilterChangeEvent, null, new MessageEventArgs());
            #endregion


        }
        #endregion
        /// <summary>
        /// 检查档案标题是否可用
        /// </summary>
        /// <param name="tagIds">标签类型，如果是新的则为null</param>
        /// <param name="title">标签标题</param>
        /// <param name="titleType">标签类型</param>
        public bool IsTitleIllegal(List<string> tagIds, string title, string titleType)
        {
            // Any incomplete input (missing title, null tagIds, missing titleType) counts as
            // illegal and returns true without consulting the cache.
            if (string.IsNullOrEmpty(title))
            {
                return true;
            }
            if (tagIds == null)
            {
                return true;
            }
            //为空检查
            if (string.IsNullOrEmpty(titleType))
            {
                return true;
            }
            // With complete input the answer is whatever the tag cache's repeat check reports for
            // this title and type against the given ids.
            return cTagCache.IsTitleRepeat(tagIds, title, titleType);
        }

        #region 档案级标签
        /// <summary>
        /// 获取最近使用的标签
        /// </summary>
        /// <param name="titleTypes">业务标签类型</param>
        /// <param name="count">数量</param>
        /// <returns></returns>
        public List<CustomTagModel> GetRecentTags(List<string> titleTypes, int count)
        {
            // Selection and ordering of recent tags are left to the tag cache; titleTypes and
            // count are passed through.
            return cTagCache.GetRecentTags(titleTypes, count);
        }
        #endregion

        #region 事项和标签模块
        /// <summary>
        /// 创建或编辑多条标签
        /// </summary>
        /// <param name="TagApplyModels"></param>
        /// <param name="taskId"></param>
        public void CreateOrUpdateTags(List<ModifyApplyCustomTagModel> TagApplyModels, string taskId)
        {
            // The task id is validated before the list, so an empty id throws even when there is
            // nothing to save.
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            if (TagApplyModels == null)
            {
                return;
            }
            if (TagApplyModels.Count == 0)
            {
                return;
            }
            // The cached old relation of each object drives the diff below, so the task's
            // applications are loaded first if none are cached.
            if (cTagApplyCache.IsTaskCacheEmpty(taskId))
            {
                cTagApplyCache.TaskCacheInit(taskId);
            }

            //需要被添加的标签，因为方法都是多个异步
            List<Tuple<CustomTagModel, List<ModifyApplyCustomTagModel>>> models = new List<Tuple<CustomTagModel, List<ModifyApplyCustomTagModel>>>();

            //需要被删除的标签
            List<string> tags = new List<string>();
            #region 设置models和tags
            // For each object, the titles it should end with are diffed against the titles it has
            // now. Example: cached {A, B} and requested {B, C} give createTitles {C} and
            // deleteTitles {A}, and B is left alone.
            foreach (var applyModel in TagApplyModels)
            {
                //首先查出就列表
                CustomApplyTagRelationModel oldApplyTagRelationModel = cTagApplyCache.GetApplyRelation(taskId, applyModel.TagValue);
                //新列表和旧列表的差集 新alpha+新beta-旧alpha-旧beta=beta新-旧alpha（有可能标签重复，所以需要distinct）整理出来 可以形成新标签
                List<Tuple<string, CustomTagModel>> idTitlePairs = new List<Tuple<string, CustomTagModel>>();
                List<string> oldTitleNames = new List<string>();
                // An object with no cached relation has no old titles, so every requested title is
                // created and nothing is deleted.
                if (oldApplyTagRelationModel != null)
                {
                    foreach (var applyTagModel in oldApplyTagRelationModel.ApplyTagModels)
                    {
                        // Applications whose tag definition is missing from the tag cache are
                        // skipped, so their titles count as absent and are created again if
                        // requested.
                        CustomTagModel tag = cTagCache.GetCustomModel(applyTagModel.TitleId);
                        if (tag != null)
                        {
                            idTitlePairs.Add(new Tuple<string, CustomTagModel>(applyTagModel.Id, tag));
                        }
                    }
                }

                // Distinct because one object can carry several applications whose tags share a
                // title.
                oldTitleNames = idTitlePairs.Select(t => t.Item2.Title).Distinct().ToList();
                //从idTitlePairs中 提取出 模型中的title名单里没有的--GT 
                var createTitles = applyModel.TitleNames.Except(oldTitleNames).ToList();

                //从名=>标签名 对中筛选 看是否在现有的名单中
                var deleteTitles = oldTitleNames.Except(applyModel.TitleNames).ToList();
                #region 整理出需要被创建的标签
                // New tags are grouped by title plus TitleType across the whole batch, so one new
                // title requested on three objects becomes one tag with three objects and one
                // service call.
                foreach (var titleName in createTitles)
                {
                    //标签必填的三个字段在创建时确认，其余字段在关键字的时候添加
                    var model = models.FirstOrDefault(t => t.Item1.Title == titleName && t.Item1.TitleType == applyModel.TitleType);
                    if (model == null)
                    {
                        // A new tag gets the default colors, BusType 1 and the current time as
                        // both ApplyTime and UpdateTime; Id and Creater start empty.
                        CustomTagModel tagModel = new CustomTagModel()
                        {
                            Title = titleName,


                            ApplyTime = DateTime.Now,

                            BusType = 1,
                            Color = CustomTagCommon.BackgroundColor,
                            Foreground = CustomTagCommon.ForegroundColor,
                            TitleType = applyModel.TitleType,
                            UpdateTime = DateTime.Now,
                            Creater = "",
                            Id = ""
                        };
                        //总有相同的，重新取颜色
                        var oldTag = cTagCache.GetSameTagByTitle(titleName, applyModel.TitleType);
                        // When a cached tag already has this title and type, its colors are reused
                        // so the same title looks the same everywhere.
                        if (oldTag != null)
                        {
                            tagModel.Color = oldTag.Color;
                            tagModel.Foreground = oldTag.Foreground;
                        }

                        Tuple<CustomTagModel, List<ModifyApplyCustomTagModel>> tuple = new Tuple<CustomTagModel, List<ModifyApplyCustomTagModel>>(tagModel, new List<ModifyApplyCustomTagModel>() { applyModel });
                        models.Add(tuple);
                    }
                    else
                    {
                        // An earlier object in this batch already requested this title and type,
                        // so this object joins that tag's list.
                        model.Item2.Add(applyModel);
                    }
                }
                #endregion
                #region 整理出需要被删除的标签
                // Deletion works on application ids (Item1), not tag ids: every old application of
                // this object whose title was dropped is collected, including duplicates sharing
                // that title.
                var tagNames = idTitlePairs.Where(oldTagModel => deleteTitles.Contains(oldTagModel.Item2.Title)).Select(oldTagModel => oldTagModel.Item1).ToList();
                tags.AddRange(tagNames);
                #endregion
            }
            #endregion
            List<string> tagIds = new List<string>();
            #region 保存模型
            // Each grouped tag becomes one TagTitleAplyDto per object, all sent together in a
            // single AddTitleAplyList call.
            foreach (var model in models)
            {
                List<TagTitleAplyDto> applys = new List<TagTitleAplyDto>();
                foreach (var tagApply in model.Item2)
                {
                    // UpdateTime is always set when the model is built above, so .Value cannot
                    // throw here; int.Parse throws if TitleType is not numeric.
                    applys.Add(new TagTitleAplyDto()
                    {
                        Id = model.Item1.Id,
                        BusType = model.Item1.BusType,
                        Color = model.Item1.Color,
                        Title = model.Item1.Title,
                        TitleType = int.Parse(model.Item1.TitleType),
                        UpdateTime = model.Item1.UpdateTime.Value,
                        Creater = model.Item1.Creater,
                        TaskId = taskId,
                        TagValue = tagApply.TagValue,
                        ObjectType = tagApply.ObjectType
                    });
                }
                CustomTagServiceProxy.Instance.AddTitleAplyList(applys);
                foreach (TagTitleAplyDto dto in applys)
                {
                    // The ids collected from the DTOs after the call are the tags reloaded into
                    // the cache below.
                    tagIds.Add(dto.Id);
                }
            }
            #endregion
            #region 保存并整理删除标签集
            // All deletions go in one call after every addition; it is made even when the list of
            // applications to remove is empty.
            CustomTagServiceProxy.Instance.DeleteTagAply(taskId, tags);
            // Distinct because several groups can contribute the same id.
            cTagCache.ReloadCacheByTagIds(tagIds.Distinct().ToList());
            #endregion
            //拿到所有的tagValue对象
            var tagValues = TagApplyModels.Select(t => t.TagValue).Distinct().ToList();
            //加载接口并存储
            cTagApplyCache.Reload(taskId, tagValues);
            // Every object in the batch is notified, including ones whose titles did not change;
            // null or empty values are skipped.
            foreach (var t in tagValues)
            {
                if (!string.IsNullOrEmpty(t))
                {
                    MessageEventBus.Instance.Publish(MessageTokens.TagChangeEvent, t, new MessageEventArgs());
                }
            }

            // Unlike SaveTags, this filter event passes the client itself as the sender.
            MessageEventBus.Instance.Publish(MessageTokens.TagFilterChangeEvent, this, new MessageEventArgs());


        }

        /// <summary>
        /// 根据TagValue获取所有的标签
        /// </summary>
        /// <param name="taskId">档案Id</param>
        /// <param name="tagValue">对象值</param>
        /// <returns>标签</returns>
        public ObjectCustomTagModel GetTagsByTagValue(string taskId, string tagValue)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            if (cTagApplyCache.IsTaskCacheEmpty(taskId))
            {
                cTagApplyCache.TaskCacheInit(taskId);
            }
            // An object with no cached relation gets an empty Tags list rather than null, supplied
            // by the ObjectCustomTagModel constructor.
            CustomApplyTagRelationModel oldApplyTagRelationModel = cTagApplyCache.GetApplyRelation(taskId, tagValue);
            if (oldApplyTagRelationModel == null)
            {
                return new ObjectCustomTagModel() { tagValue = tagValue };
            }

            // Several applications can point at one tag, so title ids are deduplicated before
            // lookup; results are newest ApplyTime first, and a null ApplyTime sorts last under
            // descending order.
            var titleids = oldApplyTagRelationModel.ApplyTagModels.Select(t => t.TitleId).Distinct().ToList();
            var tags = cTagCache.GetCustomModels(titleids).OrderByDescending(t => t.ApplyTime).ToList();
            return new ObjectCustomTagModel() { tagValue = tagValue, Tags = tags, };
        }


        /// <summary>
        /// 根据TagValues获取所有的标签
        /// </summary>
        /// <param name="taskId">档案Id</param>
        /// <param name="tagValues">对象值集合</param>
        /// <returns>标签</returns>
        public List<ObjectCustomTagModel> GetTagsByTagValues(string taskId, List<string> tagValues)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            List<ObjectCustomTagModel> models = new List<ObjectCustomTagModel>();
            if (tagValues == null)
            {
                return models;
            }
            if (tagValues.Count == 0)
            {
                return models;
            }
            if (cTagApplyCache.IsTaskCacheEmpty(taskId))
            {
                cTagApplyCache.TaskCacheInit(taskId);
            }
            // Values with no cached relation are left out, so the result can be shorter than
            // tagValues; its order follows tagValues and, unlike the single-value method, tags are
            // not sorted.
            tagValues.ForEach(t =>
            {
                CustomApplyTagRelationModel oldApplyTagRelationModel = cTagApplyCache.GetApplyRelation(taskId, t);
                if (oldApplyTagRelationModel != null)
                {
                    var titleids = oldApplyTagRelationModel.ApplyTagModels.Select(p => p.TitleId).Distinct().ToList();
                    var tags = cTagCache.GetCustomModels(titleids);

                    ObjectCustomTagModel model = new ObjectCustomTagModel() { tagValue = t, Tags = tags };
                    models.Add(model);
                }
            });
            return models;
        }


        /// <summary>
        /// 依据对象ID的集合获取对象被应用的标签统计
        /// </summary>
        /// <param name="taskId">档案Id</param>
        /// <param name="tagValues">需要统计的对象ID的集合</param>
        /// <returns>标签统计</returns>
        public List<CustomTagsCountModel> GetTagsCountByTagValues(string taskId, List<string> tagValues)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            List<CustomTagsCountModel> models = new List<CustomTagsCountModel>();
            if (tagValues == null)
            {
                return models;
            }
            if (tagValues.Count == 0)
            {
                return models;
            }
            // Applications of all given objects are flattened and grouped by tag id, so Count
            // counts applications, not distinct objects. Example: X carries tag T twice and Y
            // once, giving Count 3 and ApplyIds [X, X, Y].
            var applyModels = cTagApplyCache.GetApplyRelations(taskId, tagValues).ToList().SelectMany(t => t.ApplyTagModels).ToList();
            var groupmodels = applyModels.GroupBy(t => t.TitleId);
            foreach (var value in groupmodels)
            {
                // Groups whose tag definition is missing from the tag cache are dropped from the
                // statistics.
                var Tag = cTagCache.GetCustomModel(value.Key);
                if (Tag != null)
                {
                    CustomTagsCountModel model = new CustomTagsCountModel() { Count = value.Count(), Tag = Tag, ApplyIds = value.Select(t => t.TagValue).ToList() };
                    models.Add(model);
                }
            }
            return models;
        }


        /// <summary>
        /// 依据标签ID的集合获取应用了这些标签的对象值
        /// </summary>
        /// <param name="taskId">档案Id</param>
        /// <param name="tagIds">标签ID的集合</param>
        /// <returns>对象值的集合</returns>
        public List<string> GetTagValuesByTagIds(string taskId, List<string> tagIds)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }

            List<string> models = new List<string>();
            // A null or empty tagIds list returns an empty result before the cache is touched.
            if (tagIds == null)
            {
                return models;
            }
            if (tagIds.Count == 0)
            {
                return models;
            }
            if (cTagApplyCache.IsTaskCacheEmpty(taskId))
            {
                cTagApplyCache.TaskCacheInit(taskId);
            }
            // taskId is not passed to this lookup; it only decides which task's cache gets loaded
            // beforehand.
            models = cTagApplyCache.GetTagApplyValueByTagIds(tagIds);
            return models;
        }

        /// <summary>
        /// 依据筛选标签获取匹配的对象的集合
        /// </summary>
        /// <param name="taskId">档案</param>
        /// <param name="tags">检索项</param>
        /// <param name="keyValues">可检索对象的IDs</param>
        /// <returns>匹配对象的集合</returns>
        public List<string> TagFilterByTagValues(string taskId, List<CustomTagModel> tags, List<string> keyValues)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new MiverioException("档案数据异常", new Exception("档案Id为空"));
            }
            // An empty tag filter throws, whereas an empty keyValues list below just yields no
            // matches.
            if (tags == null)
            {
                throw new MiverioException("标签数据异常", null);

            }
            if (tags.Count == 0)
            {
                throw new MiverioException("标签数据异常", null);
            }
            List<string> models = new List<string>();
            if (keyValues == null)
            {
                return models;
            }
            if (keyValues.Count == 0)
            {
                return models;
            }
            var relations = cTagApplyCache.GetCertainApplyRelations(taskId, keyValues).ToList();

            foreach (var r in relations)
            {
                foreach (var item in r.ApplyTagModels)
                {
                    // An object matches when any of its applications uses any filter tag, compared
                    // by id (OR semantics). Example: filter {T1, T2} and object X carrying both
                    // adds X twice; the Distinct at the end returns it once.
                    if (tags.Any(t => t.Id == item.TitleId))
                    {
                        models.Add(r.TagValue);
                    }
                }
            }
            return models.Distinct().ToList();
        }
        #endregion

        #region 私有的工具方法
        /// <summary>
        /// 全局保证档案标签域的基础表现样式一致
        /// </summary>
        /// <param name="tagModels"></param>
        private void TagStyleSynchronization(List<CustomTagModel> tagModels)
        {
            // Called once per tag domain so the edited tags' styling is applied within archive,
            // object and record-row tags alike.
            cTagCache.TagStyleSynchronization(tagModels, CustomTagCommon.ArchiveTag);
            cTagCache.TagStyleSynchronization(tagModels, CustomTagCommon.ObjectTag);
            cTagCache.TagStyleSynchronization(tagModels, CustomTagCommon.RecordRowsTag);
        }


        /// <summary>
        /// 将数据分类到删除集合和更新操作
        /// </summary>
        /// <param name="modifyTagModels"></param>
        /// <param name="deleteModels"></param>
        /// <param name="updateModels"></param>
        private void ClassifyTags(List<CustomModifyTagModel> modifyTagModels, ref List<CustomTagModel> deleteModels, ref List<CustomTagModel> updateModels)
        {
            // Returning before reassignment leaves the caller's lists as they were on null or
            // empty input.
            if (modifyTagModels == null)
            {
                return;
            }
            if (modifyTagModels.Count == 0)
            {
                return;
            }
            // Fresh lists replace whatever the caller passed in, so any prior contents are
            // discarded.
            deleteModels = new List<CustomTagModel>();
            updateModels = new List<CustomTagModel>();
            var deletes = modifyTagModels.Where(t => t.operationEnum == ModifyTagOperationEnum.删除);
            var updates = modifyTagModels.Where(t => t.operationEnum == ModifyTagOperationEnum.编辑);
            foreach (var t in deletes)
            {
                foreach (var tag in t.Tags)
                {
                    // Deletions are deduplicated by Id across all delete operations.
                    if (deleteModels.FirstOrDefault(p => p.Id == tag.Id) == null)
                    {
                        deleteModels.Add(tag);
                    }
                }
            }
            foreach (var t in updates)
            {
                foreach (var tag in t.Tags)
                {
                    var temp1 = deleteModels.FirstOrDefault(p => p.Id == tag.Id);
                    var temp2 = updateModels.FirstOrDefault(p => p.Id == tag.Id);
                    // A tag is kept as an edit only if it is neither being deleted nor already
                    // listed; a tag present in both a delete and an edit item ends up only in
                    // deleteModels.
                    if (temp1 == null && temp2 == null)
                    {
                        updateModels.Add(tag);
                    }
                }
            }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Neither cache is cleared here; a task's cached applications are dropped through
        /// TaskCacheDispose or ClearTaskRelation.
        /// </summary>
        public void Dispose()
        {
            //缓存的释放并不完备
        }
        #endregion
        /// <summary>
        /// 防止并发调用 单例添加的对象
        /// </summary>
        private static object obj = new object();
    }
    #region model
    /// <summary>
    /// 一个对象上修改的标签操作
    /// </summary>
    public class ModifyApplyCustomTagModel
    {
        public ModifyApplyCustomTagModel()
        {
            // Starting with an empty list means a model with no titles set removes every existing
            // title in CreateOrUpdateTags, instead of failing in the Except calls on null.
            TitleNames = new List<string>();
        }

        public string TagValue
        {
            get;
            set;
        }
        /// <summary>
        /// The full set of titles the object should end with, not a delta: existing titles missing
        /// from it are removed.
        /// </summary>
        public List<string> TitleNames
        {
            get;
            set;
        }
        /// <summary>
        /// Must hold a number when a new tag is saved, since CreateOrUpdateTags converts it with
        /// int.Parse.
        /// </summary>
        public string TitleType
        {
            get;
            set;
        }
        /// <summary>
        /// Copied onto each TagTitleAplyDto created for this object.
        /// </summary>
        public int ObjectType
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 客户端的对象和标签对应的model
    /// </summary>
    public class ObjectCustomTagModel
    {
        public ObjectCustomTagModel()
        {
            // Starting with an empty list keeps results for untagged objects free of null.
            Tags = new List<CustomTagModel>();
        }

        public List<CustomTagModel> Tags
        {
            get;
            set;
        }

        public string tagValue
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 客户端标签模型
    /// </summary>
    public class CustomTagModel : ViewModelBase
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        public string Id
        {
            get;
            set;
        }
        /// <summary>
        /// 标签标题
        /// </summary>
        public string Title
        {
            get;
            set;
        }
        /// <summary>
        /// 标签类型
        /// </summary>
        public string TitleType
        {
            get;
            set;
        }
        /// <summary>
        /// 标签背景色
        /// </summary>
        public string Color
        {
            get;
            set;
        }
        /// <summary>
        /// 标签标题颜色
        /// </summary>
        public string Foreground
        {
            get;
            set;
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? UpdateTime
        {
            // Nullable, but every model built in CreateOrUpdateTags sets it before its value is
            // read for saving.
            get;
            set;
        }
        /// <summary>
        /// 应用时间
        /// </summary>
        public DateTime? ApplyTime
        {
            // Orders the tags returned by GetTagsByTagValue, newest first.
            get;
            set;
        }
        /// <summary>
        /// 业务域枚举
        /// </summary>
        public int BusType
        {
            get;
            set;
        }
        /// <summary>
        /// 创建者
        /// </summary>
        public string Creater
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 档案级树结构的标签分页
    /// </summary>
    public class CustomTagPageModel
    {
        public CustomTagPageModel()
        {
            GTagModels = new List<GCustomTagModel>();
        }
        /// <summary>
        /// 页面标签集合
        /// </summary>
        public List<GCustomTagModel> GTagModels
        {
            get;
            set;
        }
        /// <summary>
        /// 分页总数量
        /// </summary>
        public int PageCount
        {
            get;
            set;
        }
        /// <summary>
        /// 当前索引
        /// </summary>
        public int CurrentIndex
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 对象应用标签统计
    /// </summary>
    public class CustomTagsCountModel
    {
        /// <summary>
        /// 标签
        /// </summary>
        public CustomTagModel Tag { get; set; }
        /// <summary>
        /// 计数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// IDs集合
        /// </summary>
        public List<string> ApplyIds { get; set; }
    }
    /// <summary>
    /// 用于标签标题是否重复的比较
    /// </summary>
    class CustomTagCompare : IEqualityComparer<CustomTagModel>
    {

        /// <summary>
        /// Two models are equal only by Title; Id, TitleType and colors are ignored, and a null on
        /// either side is never equal.
        /// </summary>
        public bool Equals(CustomTagModel x, CustomTagModel y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            //Define the Equals method to perform the task you need for the comparing 
            if (x.Title == y.Title)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hashing the title keeps the hash in line with Equals, so title-equal models share a
        /// bucket; a null model hashes to 0.
        /// </summary>
        public int GetHashCode(CustomTagModel obj)
        {
            if (obj == null)
            {
                return 0;
            }
            //Define the GetHashCode method to return the HashCodeyou want for the comparing. 

            return obj.Title.GetHashCode();
        }
    }
    #endregion
}
