/*
 * Reads all dictionary entries and dictionary types, and gets or saves one system setting by key.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface ISettingManager
    {
        List<DictionaryInfoDto> GetAllDictionary();
        List<DictionaryTypeDto> GetAllDictionaryType();
        SystemSettingDto GetSetting(string key);
        /// <summary>
        /// Reports the outcome of the save as a bool.
        /// </summary>
        bool SaveSetting(SystemSettingDto dto);
    }
}
