/*
 * Holds one schedule participant as a plain model, copied field by field from a
 * ScheduleParticipantDto and back into a new DTO by GetDto. A SyncUserModel can also be assigned
 * to it directly, which gives a participant with only UserId and CreateTime set.
 */
using System;
using EvroNix.DataSynchronization;
using RelationshipDepict.Dto;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 事项参与人: a participant of a node's schedule, made from and packed into ScheduleParticipantDto.
    /// </summary>
    public class SyncScheduleParticipant
    {
        public string Id { get; set; }
        public string ScheduleId { get; set; }
        public string UserId { get; set; }
        public int UserRoleType { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }

        public SyncScheduleParticipant()
        {
        }

        /// <summary>
        /// dto must not be null. All six fields are copied one to one, so GetDto on the result
        /// returns a DTO with the same values.
        /// </summary>
        public SyncScheduleParticipant(ScheduleParticipantDto dto)
        {
            Id = dto.Id;
            ScheduleId = dto.ScheduleId;
            UserId = dto.UserId;
            UserRoleType = dto.UserRoleType;
            Creator = dto.Creator;
            CreateTime = dto.CreateTime;
        }

        public ScheduleParticipantDto GetDto()
        {
            return new ScheduleParticipantDto
            {
                Id = Id,
                ScheduleId = ScheduleId,
                UserId = UserId,
                UserRoleType = UserRoleType,
                Creator = Creator,
                CreateTime = CreateTime
            };
        }

        /// <summary>
        /// A cloud user taken as a participant: the user's SyncId is the participant's UserId.
        /// </summary>
        public static implicit operator SyncScheduleParticipant(SyncUserModel user)
        {
            if (user == null)
            {
                return null;
            }
            // Id, ScheduleId and Creator stay null, UserRoleType stays 0, and CreateTime is the
            // local time of the conversion.
            return new SyncScheduleParticipant { UserId = user.SyncId, CreateTime = DateTime.Now };
        }
    }
}
