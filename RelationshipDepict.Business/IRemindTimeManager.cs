/*
 * Declares the reminder operations. A client's reminders can be synchronized for a set of
 * schedules, and reminders can be read by schedule, node, time or local reminder id. Single
 * reminders can be added, deleted, marked as reminded and modified. Each lookup takes both a user
 * id and a machine code, so reminders stored under either identity are searched.
 */
using System;
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    public interface IRemindTimeManager
    {
        /// <summary>
        /// 同步提醒
        /// </summary>
        List<RemindTimeDto> SynchRemindTimes(string userId, string machineCode, List<string> scheduleIds, List<RemindTimeDto> remindTimeDtos);

        /// <summary>
        /// 根据日程Id批量获取提醒
        /// </summary>
        List<RemindTimeDto> GetRemindTimeDataBySchedule(string userId, string machineCode, List<string> scheduleIds);

        /// <summary>
        /// 根据节点Id获取提醒
        /// </summary>
        List<RemindTimeDto> GetRemindTimeDataByNode(string userId, string machineCode, string masterDiagramId, string diagramId);

        /// <summary>
        /// 根据用户获取指定时间以后的提醒
        /// </summary>
        List<RemindTimeDto> GetRemindTimeDataByUserId(string userId, string machineCode, DateTime datetime);

        /// <summary>
        /// 根据本地RemindId获取提醒
        /// </summary>
        RemindTimeDto GetRemindTimeDataByLocalRId(string userId, string machineCode, string localRemindId);

        /// <summary>
        /// The single-record write methods take the operator id and operation time from the caller
        /// and stamp them on the record instead of reading the clock.
        /// </summary>
        RemindTimeDto AddRemindTime(RemindTimeDto remindDto, string operatorId, DateTime operationTime);

        void DeleteRemindTime(string Id, string operatorId, DateTime operationTime);

        void AlreadyReminded(string Id, string operatorId, DateTime operationTime);

        RemindTimeDto ModifyRemindTime(RemindTimeDto timeDto, string operatorId, DateTime operationTime);

        /// <summary>
        /// 更新提醒CloudTime
        /// </summary>
        void UpdateRemindTimeCloudTime(string userId, string machineCode, List<string> objectIds, DateTime cloudTime);
    }
}
