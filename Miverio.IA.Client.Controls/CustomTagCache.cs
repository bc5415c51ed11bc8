/*
 * Keeps an in-memory copy of the custom tags, keyed by tag Id, and answers lookup, paging and
 * duplicate-title queries against it. DicInit fills the copy from CustomTagServiceProxy when the
 * cache is built. A fixed map turns each title type into a group, so a query about one type also
 * matches the other types of its group. Callers keep the copy current by calling
 * DeleteCacheByTagIds and ReloadCacheByTagIds after tags change on the service. Several methods
 * return or edit the cached model objects themselves, so later lookups see any change made to a
 * returned tag.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Custom;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Controls
{
    public class CustomTagCache
    {
        /// <summary>
        /// Cached tags keyed by Id. DicInit fills it once, and after that only the delete and
        /// reload methods add or remove entries.
        /// </summary>
        private ConcurrentDictionary<string, CustomTagModel> cTagDic;

        /// <summary>
        /// Maps a tag type key to the title types counted as one group. A key is either a title
        /// type number as a string or one of the CustomTagCommon names. Methods that index this map
        /// directly throw KeyNotFoundException for any other key.
        /// </summary>
        private Dictionary<string, List<string>> TagTypeDic;
        /// <summary>
        /// The type map is built before the tag load, and any exception from the service call in
        /// DicInit propagates out of this constructor.
        /// </summary>
        public CustomTagCache()
        {
            TagTypeDicInit();
            DicInit();
        }

        #region Methods

        private void TagTypeDicInit()
        {
            TagTypeDic = new Dictionary<string, List<string>>();
            // The basic group holds one title type and is reached both by its number and by the
            // ArchiveTag name.
            TagTypeDic.Add(((int)EnumOnDataTitleType.BasicTags).ToString(), new List<string> { ((int)EnumOnDataTitleType.BasicTags).ToString() });
            TagTypeDic.Add(CustomTagCommon.ArchiveTag, new List<string> { ((int)EnumOnDataTitleType.BasicTags).ToString() });

            // These five keys each get their own list of the same four title types, so a query on
            // any object-related type matches all four. Example: GetSameTagByTitle(t, the
            // ObjectTag name) finds a cached tag of type Remark titled t.
            TagTypeDic.Add(((int)EnumOnDataTitleType.ObjectTag).ToString(), new List<string> { ((int)EnumOnDataTitleType.ObjectTag).ToString(), ((int)EnumOnDataTitleType.ImageUrl).ToString(), ((int)EnumOnDataTitleType.Remark).ToString(), ((int)EnumOnDataTitleType.NetspecGzmc).ToString() });
            TagTypeDic.Add(((int)EnumOnDataTitleType.ImageUrl).ToString(), new List<string> { ((int)EnumOnDataTitleType.ObjectTag).ToString(), ((int)EnumOnDataTitleType.ImageUrl).ToString(), ((int)EnumOnDataTitleType.Remark).ToString(), ((int)EnumOnDataTitleType.NetspecGzmc).ToString() });
            TagTypeDic.Add(((int)EnumOnDataTitleType.Remark).ToString(), new List<string> { ((int)EnumOnDataTitleType.ObjectTag).ToString(), ((int)EnumOnDataTitleType.ImageUrl).ToString(), ((int)EnumOnDataTitleType.Remark).ToString(), ((int)EnumOnDataTitleType.NetspecGzmc).ToString() });
            TagTypeDic.Add(((int)EnumOnDataTitleType.NetspecGzmc).ToString(), new List<string> { ((int)EnumOnDataTitleType.ObjectTag).ToString(), ((int)EnumOnDataTitleType.ImageUrl).ToString(), ((int)EnumOnDataTitleType.Remark).ToString(), ((int)EnumOnDataTitleType.NetspecGzmc).ToString() });
            TagTypeDic.Add(CustomTagCommon.ObjectTag, new List<string> { ((int)EnumOnDataTitleType.ObjectTag).ToString(), ((int)EnumOnDataTitleType.ImageUrl).ToString(), ((int)EnumOnDataTitleType.Remark).ToString(), ((int)EnumOnDataTitleType.NetspecGzmc).ToString() });

            // The record rows group holds one title type and is reached both by the RecordRowsTag
            // name and by its number.
            TagTypeDic.Add(CustomTagCommon.RecordRowsTag, new List<string> { ((int)EnumOnDataTitleType.RecordRowsTag).ToString()});
            TagTypeDic.Add(((int)EnumOnDataTitleType.RecordRowsTag).ToString(), new List<string> { ((int)EnumOnDataTitleType.RecordRowsTag).ToString() });

            // Title types of the analysis screens beyond these (WeChat person rows, phone
            // counterparts, phone records) each form a group of their own.
            foreach (var own in new[] { (int)RelationshipDepict.Diagram.TagTypeEnum.IdCard, (int)RelationshipDepict.Analysis.TitleType.手动标签, (int)RelationshipDepict.Analysis.TitleType.BigBlackList })
            {
                // Dictionary.Add throws ArgumentException on a duplicate key, so each value here
                // must differ from every key added above.
                TagTypeDic.Add(own.ToString(), new List<string> { own.ToString() });
            }
        }

        private void DicInit()
        {
            cTagDic = new ConcurrentDictionary<string, CustomTagModel>();
            // Loads with a null id list, whereas ReloadCacheByTagIds passes specific ids.
            var list = AutoMapperHelper.MapToList<CustomTagModel>(CustomTagServiceProxy.Instance.GetTagTitleList((int)EnumPageType.All, null));

            foreach (var item in list)
            {
                // If the list repeats an Id, TryAdd keeps the first tag with that Id.
                cTagDic.TryAdd(item.Id, item);
            }
        }
        #endregion

        #region 聙氓聽聜Common氓聤聽猫陆陆氓聮聦氓聢聽茅聶陇忙聴露木
        /// <summary>
        /// Ids that are not cached are ignored. A null Id inside the list makes TryRemove throw
        /// ArgumentNullException.
        /// </summary>
        public void DeleteCacheByTagIds(List<string> tagIds)
        {
            if (tagIds == null)
            {
                return;
            }
            if (tagIds.Count == 0)
            {
                return;
            }

            foreach (var tagId in tagIds)
            {
                CustomTagModel cTag;
                cTagDic.TryRemove(tagId, out cTag);
            }
        }

        public void ReloadCacheByTagIds(List<string> tagIds)
        {
            if (tagIds == null)
            {
                return;
            }
            if (tagIds.Count == 0)
            {
                return;
            }

            // Only the listed Ids are fetched. An Id the service no longer returns stays in the
            // cache unchanged, so a removed tag needs DeleteCacheByTagIds.
            var tags = CustomTagServiceProxy.Instance.GetTagTitleList((int)EnumPageType.All, tagIds);
            var eTags = AutoMapperHelper.MapToList<CustomTagModel>(tags);
            foreach (var tag in eTags)
            {
                // AddOrUpdate inserts new tags and replaces the cached object for an existing Id
                // with the fresh one.
                cTagDic.AddOrUpdate(tag.Id, tag, (key, value) => tag);
            }
        }
        #endregion

        #region 忙拢聙忙聼楼氓聮聦猫聨路氓聫聳忙聽聡莽颅戮木
        /// <summary>
        /// Returns null for a null or empty Id, or for an Id that is not cached.
        /// </summary>
        public CustomTagModel GetCustomModel(string tagId)
        {
            if (string.IsNullOrEmpty(tagId))
            {
                return null;
            }
            CustomTagModel cTag;
            if (cTagDic.TryGetValue(tagId, out cTag))
            {
                return cTag;
            }


            return null;

        }

        /// <summary>
        /// Missing Ids are skipped and a repeated Id gives a repeated entry. The result is sorted
        /// newest ApplyTime first, not in input order.
        /// </summary>
        public List<CustomTagModel> GetCustomModels(List<string> tagIds)
        {
            var result = new List<CustomTagModel>();
            if (tagIds == null)
            {
                return result;
            }

            foreach (var tagId in tagIds)
            {
                CustomTagModel cTag;
                if (cTagDic.TryGetValue(tagId, out cTag))
                {
                    result.Add(cTag);
                }
            }
            return result.OrderByDescending(t => t.ApplyTime).ToList();
        }

        /// <summary>
        /// Builds one page of distinct titles for the group of tagType, with a zero-based index. A
        /// negative index turns paging off: every title group comes back and CurrentIndex stays
        /// unset. The page is empty when pageSize is zero or less, or when tagType is empty or not
        /// a group key.
        /// </summary>
        public CustomTagPageModel GetTagModels(int index, int pageSize, string tagType)
        {
            var result = new CustomTagPageModel();
            if (pageSize <= 0)
            {
                return result;
            }
            if (string.IsNullOrEmpty(tagType))
            {
                return result;
            }
            List<string> titleTypes = new List<string>();
            // If tagType is not a key, an empty page is returned.
            if (TagTypeDic.TryGetValue(tagType, out titleTypes))
            {
                if (titleTypes == null)
                {
                    return result;
                }
                if (titleTypes.Count == 0)
                {
                    return result;
                }
            }
            else
            {
                return result;
            }


            int skip = 0;
            if (index >= 0)
            {
                skip = index * pageSize;
                // Returns an empty page, without PageCount, once skip reaches the number of cached
                // tags of all types.
                if (skip >= cTagDic.Count)
                {
                    return result;
                }
            }

            // Sorting before GroupBy matters. GroupBy keeps first-seen order, so groups come
            // ordered by their newest tag and each group starts with its newest tag. Example:
            // x(Mon), y(Tue), x(Wed) give x[Wed, Mon] then y[Tue]. Tags with blank titles are left
            // out.
            var tagModels = cTagDic.Select(t => t.Value).Where(t => titleTypes.Any(p => p == t.TitleType) && !string.IsNullOrWhiteSpace(t.Title)).OrderByDescending(t => t.ApplyTime).GroupBy(t => t.Title);

            // count is the number of distinct titles, taken before paging.
            int count = tagModels.Count();
            if (index >= 0)
            {
                tagModels = tagModels.Skip(skip).Take(pageSize).ToList();
            }

            var eTagModels = new List<GCustomTagModel>();
            foreach (var tagModel in tagModels)
            {

                var first = tagModel.FirstOrDefault();
                if (first != null)
                {
                    // The newest tag of each title supplies the values shown. SameTypeAndTitleIds
                    // carries the Ids of all the group's tags that share that title.
                    var gTag = AutoMapperHelper.MapTo<GCustomTagModel>(first);
                    gTag.SameTypeAndTitleIds = tagModel.Select(t => t.Id).ToList();
                    eTagModels.Add(gTag);
                }
            }
            result.GTagModels = eTagModels;
            // Ceiling division: 23 titles with pageSize 10 give 2 full pages plus 1, so PageCount
            // is 3. Zero titles give 0.
            if (count % pageSize != 0)
            {
                result.PageCount = (count / pageSize) + 1;
            }
            else
            {
                result.PageCount = (count / pageSize);
            }
            if (index >= 0)
            {
                result.CurrentIndex = index;
                // An index past the last page is reported as PageCount.
                if (index > result.PageCount)
                {
                    result.CurrentIndex = result.PageCount;
                }
            }
            return result;
        }
        /// <summary>
        /// Matches TitleType exactly. Unlike the other queries, it does not widen the type to its
        /// group.
        /// </summary>
        public List<CustomTagModel> GetTagsByTitleType(string titleType)
        {
            return cTagDic.Where(t => t.Value.TitleType == titleType).Select(t => t.Value).ToList();
        }

        /// <summary>
        /// Widens each listed type to its group and appends the widened types to the caller's list
        /// itself; a deduplicated copy then replaces the local variable. Unknown types throw
        /// KeyNotFoundException. Example: a list holding the ObjectTag name becomes the four object
        /// title types. Results come newest first, then by Title, capped at count; a count of zero
        /// or less gives an empty list.
        /// </summary>
        public List<CustomTagModel> GetRecentTags(List<string> titleTypes, int count)
        {
            if (titleTypes == null)
            {
                return new List<CustomTagModel>();
            }
            if (titleTypes.Count == 0)
            {
                return new List<CustomTagModel>();
            }
            foreach (var titleType in titleTypes.Distinct().ToList())
            {
                titleTypes.AddRange(TagTypeDic[titleType]);
            }
            titleTypes = titleTypes.Distinct().ToList();
            // Join yields each tag whose TitleType is in the deduplicated list, and
            // CustomTagCompare then decides which of those tags count as equal.
            return cTagDic.ToList().Join(titleTypes, cTag => cTag.Value.TitleType, titleType => titleType, (cTag, titleType) => cTag.Value).Distinct(new CustomTagCompare()).OrderByDescending(t => t.ApplyTime).ThenBy(t => t.Title).Take(count).ToList();

        }
        /// <summary>
        /// Returns the first cached tag with exactly this title whose type is in titleType's group,
        /// or null. When several tags match, dictionary order decides which one is returned.
        /// </summary>
        public CustomTagModel GetSameTagByTitle(string title, string titleType)
        {
            if (string.IsNullOrEmpty(title))
            {
                return null;
            }
            if (string.IsNullOrEmpty(titleType))
            {
                return null;
            }
            var titleTypes = TagTypeDic[titleType];
            return cTagDic.Where(t => t.Value.Title == title).Join(titleTypes, a => a.Value.TitleType, b => b, (a, b) => a.Value).FirstOrDefault();
        }

        /// <summary>
        /// For each given tag found in the cache, finds the cached tags in its group whose title
        /// equals its cached copy's title. It overwrites their Title, Color and Foreground in place
        /// with the given tag's values and returns them. Matching on the cached title lets a rename
        /// carry over to sibling tags. Every given tag's TitleType must be a group key, even when
        /// that tag is not cached.
        /// </summary>
        public List<CustomTagModel> GetSameTagsByTitle(List<CustomTagModel> tags)
        {
            var result = new List<CustomTagModel>();
            if (tags == null)
            {
                return result;
            }
            if (tags.Count == 0)
            {
                return result;
            }
            var cTags = new List<CustomTagModel>();
            foreach (var tag in tags)
            {
                CustomTagModel cTag;
                if (cTagDic.TryGetValue(tag.Id, out cTag))
                {
                    if (cTag != null)
                    {
                        cTags.Add(cTag);
                    }
                }
            }
            // Collects the cached tags that share a title with any of the cached copies found
            // above.
            var relTags = cTagDic.Join(cTags, a => a.Value.Title, b => b.Title, (a, b) => a.Value).ToList();
            foreach (var tag in tags)
            {
                var tagTypes = TagTypeDic[tag.TitleType];
                var sameModel = relTags.FirstOrDefault(t => t.Id == tag.Id);
                if (sameModel == null)
                {
                    continue;
                }
                var sameTags = relTags.Where(t => t.Title == sameModel.Title).Join(tagTypes, a => a.TitleType, b => b, (a, b) => a).ToList();
                if (sameTags == null)
                {
                    continue;
                }
                foreach (var sameTag in sameTags)
                {
                    // These writes change the cached objects themselves, so the cache shows the
                    // new title and style without a reload.
                    sameTag.Title = tag.Title;
                    sameTag.Color = tag.Color;
                    sameTag.Foreground = tag.Foreground;
                }
                result.AddRange(sameTags);
            }
            return result;
        }
        /// <summary>
        /// True when some cached tag in titleType's group has this exact title and an Id outside
        /// tagIds, so the tags being edited don't count against themselves. Example: renaming tag a
        /// to x, where only a already has x, gives false. tagIds must not be null, and titleType
        /// must be a group key.
        /// </summary>
        public bool IsTitleRepeat(List<string> tagIds, string title, string titleType)
        {
            var tagTypes = TagTypeDic[titleType];
            return cTagDic.Where(t => t.Value.Title == title).Join(tagTypes, a => a.Value.TitleType, b => b, (a, b) => a.Value.Id).ToList().Except(tagIds).Count() != 0;
        }
        #endregion
        #region 忙聽路氓录聫氓聬聦忙颅楼木

        /// <summary>
        /// Works on the given list, not the cache. Among tags whose type is in tagType's group,
        /// each set sharing a title takes Color and Foreground from its newest tag by ApplyTime.
        /// Tags outside the group are left as they are.
        /// </summary>
        public void TagStyleSynchronization(List<CustomTagModel> tagModels, string tagType)
        {
            var tagTypes = TagTypeDic[tagType];
            var relTags = tagModels.Join(tagTypes, a => a.TitleType, b => b, (a, b) => a);
            if (relTags != null)
            {
                foreach (var relTag in relTags.OrderByDescending(t => t.ApplyTime).GroupBy(t => t.Title))
                {
                    var first = relTag.FirstOrDefault();
                    if (first != null)
                    {
                        foreach (var tag in relTag)
                        {
                            tag.Title = first.Title;
                            tag.Color = first.Color;
                            tag.Foreground = first.Foreground;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
