/*
 * Keeps an in-memory, per-task index of tag applications, keyed first by task id and then by tag
 * value, with each entry holding the list of applied-tag models for that value. The constructor
 * fills the whole index from the service, TaskCacheInit refreshes one task, Reload replaces chosen
 * tag values of a task already cached, and the query and delete methods read or trim the stored
 * lists. A shared ManualResetEvent is reset while a load runs and set when it ends. Most readers
 * call WaitLoading first, so they block until any load in progress has finished.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Miverio.IA.Client.Controls {
    internal class CustomTagApplyCache {
        /// <summary>
        /// Outer key is task id and inner key is tag value. ArchiveTagCacheInit swaps in a new
        /// instance, so callers must not hold on to an old reference.
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<string, CustomApplyTagRelationModel>> cApplyDic = new ConcurrentDictionary<string, ConcurrentDictionary<string, CustomApplyTagRelationModel>>();
        /// <summary>
        /// The field is static, so all instances share one event, and every constructor replaces it
        /// with a new unset event.
        /// </summary>
        static ManualResetEvent tagLoadingEvent;

        public CustomTagApplyCache() {
            // The event must exist before ArchiveTagCacheInit calls Reset on it. Starting unset
            // keeps readers blocked until the first load sets it.
            tagLoadingEvent = new ManualResetEvent(false);
            ArchiveTagCacheInit();
        }

        /// <summary>
        /// Only checks key presence and does not wait for a load, so it can report empty while a
        /// load is still running.
        /// </summary>
        public bool IsTaskCacheEmpty(string taskId) { return !cApplyDic.ContainsKey(taskId); }

        public void ArchiveTagCacheInit() {
            // Unsetting the event makes the readers that call WaitLoading block until the finally
            // block sets it again.
            tagLoadingEvent.Reset();

            try {
                List<TagApplyDto> tagApplyDtos = CustomTagServiceProxy.Instance.GetArchiveTagApply();
                // The dictionary is replaced only after the service call returns. If that call
                // throws, the previous index stays in place.
                cApplyDic = new ConcurrentDictionary<string, ConcurrentDictionary<string, CustomApplyTagRelationModel>>();


                var applyModels = AutoMapperHelper.MapToList<CustomApplyTagModel>(tagApplyDtos);

                // Example: rows (A,"x"), (A,"x"), (A,"y"), (B,"x") become {A: {x: 2 models, y: 1},
                // B: {x: 1}}.
                var taskGroupModles = applyModels.GroupBy(t => t.TaskId);

                foreach (var taskGroupModle in taskGroupModles) {

                    var tagApplyDic = new ConcurrentDictionary<string, CustomApplyTagRelationModel>();

                    var applyGroupModels = taskGroupModle.GroupBy(t => t.TagValue);

                    foreach (var applyGroup in applyGroupModels) {
                        // Rows whose tag value is null or empty are dropped, so such values never
                        // become keys.
                        if (!string.IsNullOrEmpty(applyGroup.Key)) {
                            CustomApplyTagRelationModel relationModel = new CustomApplyTagRelationModel();
                            relationModel.ApplyTagModels = applyGroup.ToList();
                            relationModel.TagValue = applyGroup.Key;
                            tagApplyDic.TryAdd(relationModel.TagValue, relationModel);
                        }
                    }

                    cApplyDic.TryAdd(taskGroupModle.Key, tagApplyDic);

                }

            } catch (Exception e) {
                // Any failure is wrapped and rethrown, but the finally block still sets the event,
                // so waiting readers are released.
                throw new MiverioException("档案标签初始化异常", e);
            } finally {
                tagLoadingEvent.Set();
            }
        }

        public void TaskCacheInit(string taskId) {
            tagLoadingEvent.Reset();
            try {
                // Fetches every application row for this one task, and the results are grouped by
                // tag value below.
                var dto = CustomTagServiceProxy.Instance.GetAllApplyDtosByTaskId(taskId, 1.ToString());
                var resAppDtos = AutoMapperHelper.MapToList<CustomApplyTagModel>(dto);
                var resAppGroups = resAppDtos.GroupBy(t => t.TagValue);
                ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic;
                // If the task is already cached, each fetched tag value overwrites or adds its
                // entry in place. Tag values that were not fetched keep their old entries.
                if (cApplyDic.TryGetValue(taskId, out apDic)) {
                    if (apDic == null) {
                        apDic = new ConcurrentDictionary<string, CustomApplyTagRelationModel>();
                    }
                    foreach (var resAppGroup in resAppGroups) {
                        // Only null keys are skipped here, so an empty tag value can become a key,
                        // unlike in the full initialisation.
                        if (resAppGroup.Key == null) {
                            continue;
                        }
                        CustomApplyTagRelationModel relationModel = new CustomApplyTagRelationModel();
                        relationModel.ApplyTagModels = resAppGroup.ToList();
                        relationModel.TagValue = resAppGroup.Key;
                        apDic.AddOrUpdate(relationModel.TagValue, relationModel, (key, value) => relationModel);
                    }
                }
                else {
                    ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic2 =
                                                                  new ConcurrentDictionary<string, CustomApplyTagRelationModel>();
                    foreach (var resAppGroup in resAppGroups) {
                        if (resAppGroup.Key == null) {
                            continue;
                        }
                        CustomApplyTagRelationModel relationModel = new CustomApplyTagRelationModel();
                        relationModel.ApplyTagModels = resAppGroup.ToList();
                        relationModel.TagValue = resAppGroup.Key;
                        apDic2.AddOrUpdate(relationModel.TagValue, relationModel, (key, value) => relationModel);
                    }
                    // If the task was not cached, a new inner dictionary is built and stored under
                    // the task id.
                    cApplyDic.AddOrUpdate(taskId, apDic2, (key, value) => apDic2);
                }
            } finally {
                tagLoadingEvent.Set();
            }

        }

        /// <summary>
        /// Does not wait for loading. It replaces the task's inner dictionary with a new one that
        /// keeps at most the entry whose key equals the task id itself. The task stays present
        /// afterwards, so IsTaskCacheEmpty returns false for it.
        /// </summary>
        public void TaskCacheDispose(string taskId) {
            ConcurrentDictionary<string, CustomApplyTagRelationModel> dic;
            if (cApplyDic.TryGetValue(taskId, out dic)) {
                CustomApplyTagRelationModel model;
                dic.TryGetValue(taskId, out model);
                ConcurrentDictionary<string, CustomApplyTagRelationModel> dica;
                cApplyDic.TryRemove(taskId, out dica);
                ConcurrentDictionary<string, CustomApplyTagRelationModel> newDic = new ConcurrentDictionary<string, CustomApplyTagRelationModel>();
                if (model != null) {
                    newDic.TryAdd(taskId, model);
                }
                cApplyDic.TryAdd(taskId, newDic);
            }
        }

        /// <summary>
        /// 批量删除标签所引用的题名,并返回已清缓存的标签值
        /// </summary>
        /// <param name="applyTuples"></param>
        /// <returns></returns>
        public List<string> DeleteTagValueByRelations(List<TagAndApplyTuple> applyTuples) {
            // Null or empty input returns an empty list without waiting on a load.
            List<string> tagValues = new List<string>();
            if (applyTuples == null) {
                return tagValues;
            }
            if (applyTuples.Count == 0) {
                return tagValues;
            }

            // Tuples are grouped by task and then by tag value, so each cached list is scanned
            // once for each group.
            var groupTuples = applyTuples.GroupBy(t => t.taskId);
            WaitLoading();
            foreach (var gTuple in groupTuples) {
                ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic;
                if (cApplyDic.TryGetValue(gTuple.Key, out apDic)) {
                    foreach (var kTuples in gTuple.GroupBy(t => t.TagValue)) {
                        CustomApplyTagRelationModel relationModel;
                        if (apDic.TryGetValue(kTuples.Key, out relationModel)) {
                            // Removes every model whose TitleId matches the tagId of any tuple in
                            // the group. This changes the cached list in place.
                            relationModel.ApplyTagModels.RemoveAll(t => kTuples.Any(p => p.tagId == t.TitleId));
                            // The tag value is reported whenever its entry exists, even if nothing
                            // was removed. The same value can appear once for each task that has
                            // it.
                            tagValues.Add(kTuples.Key);
                        }

                    }
                }
            }

            return tagValues;
        }



        public List<string> GetTagApplyValueByTagIds(List<string> tagIds) {
            List<string> tagValues = new List<string>();
            if (tagIds == null) {
                return tagValues;
            }
            if (tagIds.Count == 0) {
                return tagValues;
            }

            // The ids go into a dictionary for constant-time lookup. Distinct avoids the
            // duplicate-key exception that ToDictionary would throw on repeated ids.
            var tagIdDic = tagIds.Distinct().ToDictionary(t => t);


            WaitLoading();
            // Scans every task, so a tag value used in several tasks that reference the ids is
            // added once for each of those tasks.
            foreach (var item in cApplyDic) {
                foreach (var apItem in item.Value) {
                    if (apItem.Value.ApplyTagModels.Any(t => tagIdDic.ContainsKey(t.TitleId))) {
                        tagValues.Add(apItem.Key);
                    }
                }
            }

            return tagValues;
        }

        public CustomApplyTagRelationModel GetApplyRelation(string taskId, string tagValue) {
            WaitLoading();
            ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic;
            CustomApplyTagRelationModel relationModel;
            // Returns null when either the task or the tag value is missing.
            if (cApplyDic.TryGetValue(taskId, out apDic) && apDic.TryGetValue(tagValue, out relationModel)) {
                return relationModel;
            } else {
                return null;
            }

        }

        public List<CustomApplyTagRelationModel> GetApplyRelations(string taskId, List<string> tagValues) {
            List<CustomApplyTagRelationModel> models = new List<CustomApplyTagRelationModel>();
            if (tagValues == null) {
                return models;
            }
            if (tagValues.Count == 0) {
                return models;
            }
            WaitLoading();
            ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic;
            if (cApplyDic.TryGetValue(taskId, out apDic)) {
                // Returns only the values that are found, in input order, and skips missing ones
                // without leaving a placeholder.
                foreach (string tagValue in tagValues) {
                    CustomApplyTagRelationModel relationModel;
                    if (apDic.TryGetValue(tagValue, out relationModel)) {
                        models.Add(relationModel);
                    }
                }
            }
            return models;
        }

        /// <summary>
        /// 只获取存在应用关系的标签
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="tagValues"></param>
        /// <returns></returns>
        public List<CustomApplyTagRelationModel> GetCertainApplyRelations(string taskId, List<string> tagValues) {
            List<CustomApplyTagRelationModel> models = new List<CustomApplyTagRelationModel>();
            if (tagValues == null) {
                return models;
            }
            if (tagValues.Count == 0) {
                return models;
            }
            WaitLoading();
            ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic;
            if (cApplyDic.TryGetValue(taskId, out apDic)) {
                foreach (string tagValue in tagValues) {
                    CustomApplyTagRelationModel relationModel;
                    if (apDic.TryGetValue(tagValue, out relationModel)) {
                        // Unlike GetApplyRelations, this leaves out entries whose model list is
                        // null or empty. That includes entries emptied by
                        // DeleteTagValueByRelations.
                        if (relationModel.ApplyTagModels != null
                            && relationModel.ApplyTagModels.Count != 0) {
                            models.Add(relationModel);
                        }
                    }
                }
            }
            return models;
        }

        public void Reload(string taskId, List<string> tagValues) {
            WaitLoading();
            ConcurrentDictionary<string, CustomApplyTagRelationModel> apDic;

            // Only a task already in the cache is reloaded. For an unknown task the call does
            // nothing and makes no service request.
            if (cApplyDic.TryGetValue(taskId, out apDic)) {
                var models = AutoMapperHelper.MapToList<CustomApplyTagModel>(CustomTagServiceProxy.Instance.GetTitleApliesByTagValue(taskId, tagValues));
                var groupResult = models.GroupBy(t => t.TagValue);

                // Every requested tag value is written back, even one the service returned no rows
                // for. In that case ApplyTagModels is left unset, which GetCertainApplyRelations
                // then filters out.
                foreach (string tagValue in tagValues) {
                    CustomApplyTagRelationModel relationModel = new CustomApplyTagRelationModel();
                    relationModel.TagValue = tagValue;
                    var item = groupResult.FirstOrDefault(t => t.Key == tagValue);
                    if (item != null) {
                        relationModel.ApplyTagModels = item.ToList();
                    }
                    apDic.AddOrUpdate(relationModel.TagValue, relationModel, (key, value) => relationModel);
                }

            }
        }

        /// <summary>
        /// Blocks the caller until the shared event is set, meaning no load is in progress. There
        /// is no timeout.
        /// </summary>
        void WaitLoading() {
            tagLoadingEvent.WaitOne();
        }
    }
}
