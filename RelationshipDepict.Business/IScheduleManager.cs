using System.Collections.Generic;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Schedules, their pending operation queue and recent participants.
    /// </summary>
    public interface IScheduleManager
    {
        /// <summary>
        /// 同步schedule
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        void SynchSchedule(List<ScheduleDto> dtos);

        void DeleteSchedule(string scheduleId);

        /// <summary>
        /// 根据cloudScheduleId 获取日程
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="cloudScheduleId"></param>
        /// <returns></returns>
        ScheduleDto GetScheduleDtoByCloudScheduleId(string userId, string cloudScheduleId);

        /// <summary>
        /// 根据Id获取日程
        /// </summary>
        /// <param name="scheduleId"></param>
        /// <returns></returns>
        ScheduleDto GetScheduleDtoByScheduleId(string scheduleId);
        /// <summary>
        /// 根据Id获取日程
        /// </summary>
        /// <param name="scheduleIds"></param>
        /// <returns></returns>
        List<ScheduleDto> GetScheduleDtoByScheduleIds(List<string> scheduleIds);

        /// <summary>
        /// 根据cloudScheduleIds 获取日程
        /// </summary>
        /// <param name="cloudScheduleIds"></param>
        /// <returns></returns>
        List<ScheduleDto> GetScheduleDtoByCloudScheduleIds(List<string> cloudScheduleIds);

        /// <summary>
        /// get userid schedules
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        List<ScheduleDto> GetSchedulesByUserId(string userId);

        /// <summary>
        /// get schedules
        /// </summary>
        /// <returns></returns>
        List<ScheduleDto> GetSchedules(int isSynced, int isDeleted, string modifier, string localMachineCode = "");

        /// <summary>
        /// 全部删除
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        bool DeleteSchedulesByMasterId(string masterId);


        /// <summary>
        /// The queue is looked up by user id and machine code together.
        /// </summary>
        List<ScheduleOperationQueueDto> GetScheduleQueues(string userId, string machineCode);

        void AddScheduleQueue(ScheduleOperationQueueDto dto);

        void RemoveScheduleQueue(string id);

        /// <summary>
        /// 获取最近参与者
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        List<ScheduleParticipantDto> GetRecentlyParticipants(string userId);
    }
}
