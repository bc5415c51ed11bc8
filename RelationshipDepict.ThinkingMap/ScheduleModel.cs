/*
 * Holds one schedule item with its cloud id, local modify time, flags and participants. It builds
 * a ScheduleDto from them for transfer. DelUser changes the participant list, and GetScheduleDto
 * reads that list when it is called.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 事项：事项详情可显示的一条事项及其参与人。
    /// </summary>
    public class ScheduleModel : ViewModelBase
    {
        public string Id { get; set; }

        public string CloudScheduleId { get; set; }

        public DateTime LocalModifyTime { get; set; }

        /// <summary>
        /// 是否本人发出
        /// </summary>
        public bool IsSendByMe { get; set; }

        private bool _isWaitRefresh;
        /// <summary>
        /// 是否等待刷新
        /// </summary>
        public bool IsWaitRefresh
        {
            get { return _isWaitRefresh; }
            set { _isWaitRefresh = value; OnPropertyChanged("IsWaitRefresh"); }
        }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Starts empty, so DelUser and GetScheduleDto work without any setup.
        /// </summary>
        public ObservableCollection<SyncScheduleParticipant> Participants { get; set; } = new ObservableCollection<SyncScheduleParticipant>();

        /// <summary>
        /// 移除参与人；null 不做任何事
        /// </summary>
        public void DelUser(SyncScheduleParticipant participant)
        {
            if (participant != null)
            {
                Participants.Remove(participant);
            }
        }

        public ScheduleDto GetScheduleDto()
        {
            // The DTO gets a new list built from each participant's GetDto at call time, so later
            // changes to Participants don't reach a DTO already built. IsSendByMe and
            // IsWaitRefresh are not copied into it.
            return new ScheduleDto
            {
                Id = Id,
                CloudScheduleId = CloudScheduleId,
                IsDeleted = IsDeleted,
                LocalModifyTime = LocalModifyTime,
                Participants = Participants.Select(p => p.GetDto()).ToList()
            };
        }
    }
}
