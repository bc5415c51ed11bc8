/*
 * Declares maintenance of phone reference data (owner info, call attribution, area codes, base
 * station codes and TeFuHao records), plus lookup of phones within a task. Most reference types
 * follow one pattern: save returns a string, delete returns a bool, and lists are paged by
 * pageIndex and pageSize.
 */
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 电话号码管理接口
    /// </summary>
    public interface IPhoneDataManager
    {

        string SavePhoneUserInfo(PhoneUserInfoDto phoneUserInfoDto);
        bool DeletePhoneUserInfo(string Id);
        /// <summary>
        /// Single and bulk deletes of owner info both report their outcome as a bool.
        /// </summary>
        bool DeletePhoneUserInfos(List<string> ids);

        /// <summary>
        /// A paged keyword search; unlike the code lists below, it takes no codeType.
        /// </summary>
        List<PhoneUserInfoDto> GetPhoneUserInfoList(string keyword, int pageIndex, int pageSize);
        PhoneUserInfoDto GetPhoneUserInfo(string Id);

        string SaveCallAttribution(CallAttributionDto callAttributionDto);
        bool DeleteCallAttribution(string id);
        List<CallAttributionDto> GetCallAttributionList(string key, int pageIndex, int pageSize);
        CallAttributionDto GetCallAttributionById(string id);
        /// <summary>
        /// Takes the same key and paging arguments as GetCallAttributionList, but the result is
        /// wrapped in a CallAttrDto.
        /// </summary>
        CallAttrDto GetCallAttrList(string key, int pageIndex, int pageSize);
        /// <summary>
        /// Returns the same CallAttrDto wrapper, selected by one phone number.
        /// </summary>
        CallAttrDto  GetCallAttrListByPhone(string phone);


        /// <summary>
        /// The area code, base station and TeFuHao lists each take an extra int codeType alongside
        /// the key and paging.
        /// </summary>
        List<AreaCodeDto> GetAreaCodeInfoList(string key, int pageIndex, int pageSize, int codeType);
        string SaveAreaCodeInfo(AreaCodeDto dto);
        bool DeleteAreaCodeInfo(string Id);
        AreaCodeDto GetAreaCodeInfo(string Id);

        string SaveBaseStationCode(JZMDto dto);
        bool DeleteBaseStationCode(string Id);
        JZMDto GetBaseStationCode(string Id);
        List<JZMDto> GetBaseStationCodeInfoList(string key, int pageIndex, int pageSize, int codeType);
        /// <summary>
        /// Same parameters as GetBaseStationCodeInfoList, but the result is wrapped in a
        /// ManageJzmDto.
        /// </summary>
        ManageJzmDto GetJzmList(string key, int pageIndex, int pageSize, int codeType);


        string SaveTeFuHaoInfo(TeFuHaoInfoDto dto);
        bool DeleteTeFuHaoInfo(string Id);
        TeFuHaoInfoDto GetTeFuHaoInfo(string Id);
        List<TeFuHaoInfoDto> GetTeFuHaoInfoList(string key, int pageIndex, int pageSize, int codeType);

        /// <summary>
        /// 列表编辑画面-【修改】号码-根据任务id，电话号码id查询号码数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        PhoneDto GetPhone(string taskId, string id);

        /// <summary>
        /// 通过电话号码查询电话号码信息
        /// </summary>
        /// <returns></returns>
        PhoneDto GetPhoneByNO(string taskId,string phone);

        /// <summary>
        /// 根据目标id去查询任务下面所有的目标
        /// </summary>
        /// <param name="idsString"></param>
        /// <returns></returns>
        List<PhoneDto> GetPhoneList(string taskId, List<string> ids);


        /// <summary>
        /// 通过任务id查询电话号码信息
        /// </summary>
        /// <returns></returns>
        List<PhoneDto> GetPhoneListByPhons(string taskID, List<string> phoneHM);

        /// <summary>
        /// 获取当前号码的机主/同户人
        /// </summary>
        /// <param name="phoneNO"></param>
        /// <returns></returns>
        List<PhoneOwnerDto> GetPhoneOwners(string phoneNO);

        /// <summary>
        /// 获取任务下的所有电话号码
        /// </summary>
        /// <param name="taskId"></param>
        List<PhoneDto> GetTaskPhoneList(string taskId);

    }
}
