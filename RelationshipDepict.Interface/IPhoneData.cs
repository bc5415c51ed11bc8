/*
 * Declares maintenance of phone reference data. Phone user info, call attributions, area codes,
 * base station codes and 特服号 entries each have a Save, a Delete, a Get-by-id and a paged list
 * method. Every Save method returns a string and every Delete method returns a bool. It also
 * declares lookups of a task's phones and of a number's owners.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the phoneData jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IPhoneData
    {
        string SavePhoneUserInfo(Dto.PhoneUserInfoDto phoneUserInfoDto);
        bool DeletePhoneUserInfo(string Id);
        /// <summary>
        /// Batch form of DeletePhoneUserInfo, taking a list of ids.
        /// </summary>
        bool DeletePhoneUserInfos(List<string> ids);
        List<Dto.PhoneUserInfoDto> GetPhoneUserInfoList(string keyword, int pageIndex, int pageSize);
        Dto.PhoneUserInfoDto GetPhoneUserInfo(string Id);
        string SaveCallAttribution(Dto.CallAttributionDto callAttributionDto);
        bool DeleteCallAttribution(string id);
        List<Dto.CallAttributionDto> GetCallAttributionList(string key, int pageIndex, int pageSize);
        Dto.CallAttributionDto GetCallAttributionById(string id);
        /// <summary>
        /// Returns a CallAttrDto, either from a paged key search or from a single phone number.
        /// </summary>
        Dto.CallAttrDto GetCallAttrList(string key, int pageIndex, int pageSize);
        Dto.CallAttrDto GetCallAttrListByPhone(string phone);
        /// <summary>
        /// The area code, base station, Jzm and TeFuHao listings also take an int codeType besides
        /// the key and paging.
        /// </summary>
        List<Dto.AreaCodeDto> GetAreaCodeInfoList(string key, int pageIndex, int pageSize, int codeType);
        string SaveAreaCodeInfo(Dto.AreaCodeDto dto);
        bool DeleteAreaCodeInfo(string Id);
        Dto.AreaCodeDto GetAreaCodeInfo(string Id);
        string SaveBaseStationCode(Dto.JZMDto dto);
        bool DeleteBaseStationCode(string Id);
        Dto.JZMDto GetBaseStationCode(string Id);
        List<Dto.JZMDto> GetBaseStationCodeInfoList(string key, int pageIndex, int pageSize, int codeType);
        Dto.ManageJzmDto GetJzmList(string key, int pageIndex, int pageSize, int codeType);
        string SaveTeFuHaoInfo(Dto.TeFuHaoInfoDto dto);
        bool DeleteTeFuHaoInfo(string Id);
        Dto.TeFuHaoInfoDto GetTeFuHaoInfo(string Id);
        List<Dto.TeFuHaoInfoDto> GetTeFuHaoInfoList(string key, int pageIndex, int pageSize, int codeType);
        Dto.PhoneDto GetPhone(string taskId, string id);
        Dto.PhoneDto GetPhoneByNO(string taskId, string phone);
        /// <summary>
        /// Two lookups by a list of numbers: one takes the parameter hms and the other takes
        /// phones.
        /// </summary>
        List<Dto.PhoneDto> GetPhoneListByPhons(string taskId, List<string> hms);
        List<Dto.PhoneDto> GetPhoneList(string taskId, List<string> phones);
        List<Dto.PhoneOwnerDto> GetPhoneOwners(string phoneNO);
        List<Dto.PhoneDto> GetTaskPhoneList(string taskId);
    }
}
