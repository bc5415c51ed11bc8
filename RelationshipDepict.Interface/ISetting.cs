using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the setting jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ISetting
    {
        List<Dto.DictionaryInfoDto> GetAllDictionary();
        List<Dto.DictionaryTypeDto> GetAllDictionaryType();
        Dto.SystemSettingDto GetSetting(string key);
        bool SaveSetting(Dto.SystemSettingDto dto);
    }
}
