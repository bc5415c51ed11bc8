/*
 * Holds in-memory lists of dictionary entries and dictionary types, mapped from the data cache,
 * and answers filtered lookups on them. Init rebuilds both lists from the "system/dictionary" and
 * "system/dictionarytype" cache keys, then fills in each entry's TypeName from the type list. The
 * constructor runs Init once and registers RefreshData on the message bus under
 * SystemContext.MessageKey, so each such message reloads the lists. Query methods return new List
 * instances, but the DTOs inside are the cached objects, so editing them changes later results.
 */
using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Diagram
{
    public class DictionaryCacheManager
    {
        /// <summary>
        /// Created during type initialization, so its constructor has loaded the cache and
        /// subscribed before first use.
        /// </summary>
        public static readonly DictionaryCacheManager Instance = new DictionaryCacheManager();

        private List<DictionaryTypeDto> _dicTypeList = new List<DictionaryTypeDto>();

        private List<DictionaryInfoDto> _dicInfoList = new List<DictionaryInfoDto>();

        public DictionaryCacheManager()
        {
            Init();

            MessageEventBus.Instance.UnSubscribe(SystemContext.MessageKey, RefreshData);
            MessageEventBus.Instance.Subscribe(SystemContext.MessageKey, RefreshData);
        }

        private void RefreshData(object sender, MessageEventArgs args)
        {
            Init();
        }

        /// <summary>
        /// A cache key that is absent leaves its list as it was, so a refresh without data keeps
        /// the previous contents. A present key clears the list and maps every element again.
        /// </summary>
        public void Init()
        {
            if (DataCache.ContainsKey("system/dictionary"))
            {
                dynamic dictionary = DataCache.Get<dynamic>("system/dictionary");

                _dicInfoList.Clear();

                foreach (var t in dictionary)
                {
                    _dicInfoList.Add(AutoMapperHelper.MapTo<DictionaryInfoDto>(t));
                }

            }

            if (DataCache.ContainsKey("system/dictionarytype"))
            {
                dynamic dictionaryType = DataCache.Get<dynamic>("system/dictionarytype");

                _dicTypeList.Clear();

                foreach (var t in dictionaryType)
                {
                    _dicTypeList.Add(AutoMapperHelper.MapTo<DictionaryTypeDto>(t));
                }

            }

            // Runs after both lists are rebuilt, so names come from the current types. An entry
            // whose TypeID matches no type Id gets an empty TypeName; for example, TypeID "t1"
            // with a type {Id "t1", Name "Color"} gives "Color".
            if (_dicInfoList != null && _dicTypeList != null)
            {
                _dicInfoList.ForEach(t =>
                {
                    var dicType = GetDictionaryTypeByID(t.TypeID);
                    t.TypeName = dicType == null ? string.Empty : dicType.Name;
                });
            }
        }

        public DictionaryTypeDto GetDictionaryTypeByID(string dicTypeID)
        {
            return _dicTypeList.FirstOrDefault(t => t.Id == dicTypeID);
        }

        public List<DictionaryTypeDto> GetShowDictionaryTypeList()
        {
            return _dicTypeList.Where(t => t.IsEnabled == true && t.CanShow == true).ToList();
        }

        public List<DictionaryTypeDto> GetChildrenDictionaryTypeList(string dicTypeID)
        {
            return _dicTypeList.Where(t => t.IsEnabled == true && t.CanShow == true && t.ParentID == dicTypeID).ToList();
        }

        /// <summary>
        /// Unlike the method above, this requires IsUse instead of CanShow.
        /// </summary>
        public List<DictionaryTypeDto> GetChildrenDictionaryTypeList2(string dicTypeID)
        {
            return _dicTypeList.Where(t => t.IsEnabled == true && t.ParentID == dicTypeID && t.IsUse == true).ToList();
        }

        public List<DictionaryInfoDto> GetEnabledDictionaryList()
        {
            return _dicInfoList.Where(t => t.IsEnabled == true).ToList();
        }

        public List<DictionaryInfoDto> GetEnabledDictionaryList(string dicTypeID)
        {
            return _dicInfoList.Where(t => t.TypeID == dicTypeID && t.IsEnabled == true).ToList();
        }

        /// <summary>
        /// Sorted ascending by Sort; OrderBy is stable, so entries with equal Sort values keep
        /// their cache order.
        /// </summary>
        public List<DictionaryInfoDto> GetUsedDictionaryList(string dicTypeID)
        {
            return _dicInfoList.Where(t => t.TypeID == dicTypeID && t.IsEnabled == true && t.IsUse == true).OrderBy(p => p.Sort).ToList();
        }

        public DictionaryInfoDto GetDictionaryByID(string id)
        {
            return _dicInfoList.FirstOrDefault(t => t.Id == id);
        }

        public List<DictionaryInfoDto> GetDictionaryList(string dicTypeID)
        {
            return _dicInfoList.Where(t => t.TypeID == dicTypeID).OrderBy(p => p.Sort).ToList();
        }
    }
}
