/*
 * Contract for saving synchronized user records and their pictures, reading them back, and
 * recording a separate last-sync time for friend, master, master-auth and schedule data.
 */
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    public interface IUserManager
    {
        void SynchronUsers(List<UserDto> users);

        /// <summary>
        /// Stores picture bytes for the user with the given id.
        /// </summary>
        void UpdateUsersPic(string id, byte[] picBytes);
        List<UserDto> GetUsers();

        UserSnycTimeDto GetUserSnycTime();

        void UpdateFirendSnycTime(DateTime FriendSnycTime);

        void UpdateMasterSnycTime(DateTime MasterSnycTime);

        void UpdateMasterAuthSnycTime(DateTime MasterAuthSnycTime);

        /// <summary>
        /// 更新云端日程时间
        /// </summary>
        /// <param name="ScheduleSnycTime"></param>
        void UpdateScheduleSnycTime(DateTime ScheduleSnycTime);
    }
}
