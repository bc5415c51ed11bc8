// Stand-in for EvroNix.DataSynchronization and EvroNix.Web.Contract of the outside EvroNix
// libraries: the local store of synchronised objects (users, diagrams, schedules) and the queue
// of changes waiting to be sent. The synchronisation server cannot be had here: objects and
// queued changes are kept locally, and every call that would ask the server answers as an
// unreachable server does (a failed response, no data).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EvroNix.Schedules;
using EvroNix.Web.Contract;

namespace EvroNix.Web.Contract
{
    public enum TargetAuthorityEnum
    {
        None = 0,
        Read = 1,
        Edit = 2,
        Manage = 3
    }

    /// <summary>The answer of the synchronisation server to a request.</summary>
    public class SyncResponse
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }
    }

    /// <summary>A log entry of a schedule as the server sends it.</summary>
    public class BrainScheduleLogDto
    {
        public string Id { get; set; }

        public string ScheduleId { get; set; }

        public int OperationType { get; set; }

        public string OperationName { get; set; }

        public string Content { get; set; }

        public DateTime? OperationTime { get; set; }
    }

    /// <summary>How many changes of a released diagram version the user has not read.</summary>
    public class VersionReadData
    {
        public int UnReadCount { get; set; }
    }
}

namespace EvroNix.DataSynchronization
{
    /// <summary>An object kept in step with the server, found by its SyncId.</summary>
    public interface ISyncModelBase
    {
        string SyncId { get; set; }
    }

    /// <summary>A data record of a synchronised object.</summary>
    public interface ISyncDtoBase
    {
        string SyncId { get; set; }
    }

    public class SyncUserModel : ISyncModelBase
    {
        public string SyncId { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public string Avatar { get; set; }
    }

    public class SyncSnergyModel : ISyncModelBase
    {
        public string SyncId { get; set; }

        public string Name { get; set; }

        public string MasterDiagramId { get; set; }

        public int Unread { get; set; }
    }

    public class SyncScheduleModel : ISyncModelBase
    {
        public string SyncId { get; set; }

        public string Id { get; set; }

        public string NodeId { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>The schedule record as it was kept (the caller's own schedule data), or null.</summary>
        public object Schedule { get; set; }

        /// <summary>The kept schedule record, typed by the caller.</summary>
        public dynamic GetScheduleDto()
        {
            return Schedule;
        }
    }

    /// <summary>The local cache of synchronised schedules.</summary>
    public class CacheManager
    {
        public static CacheManager Instance { get; } = new CacheManager();

        private CacheManager()
        {
        }

        /// <summary>Drops the locally kept schedule of that Id.</summary>
        public void RemoveSchedule(string scheduleId)
        {
            SynchManage.Instance.RemoveSchedule(scheduleId);
        }

        /// <summary>Whether a schedule is kept locally for that node.</summary>
        public bool ContainsKey(string nodeId)
        {
            return GetScheduleModel(nodeId) != null;
        }

        /// <summary>The schedule kept locally for that node, or null.</summary>
        public SyncScheduleModel GetScheduleModel(string nodeId)
        {
            return SynchManage.Instance.FindScheduleByNodeId(nodeId) as SyncScheduleModel;
        }
    }

    /// <summary>Whether the synchronisation server is out of reach; here it always is.</summary>
    public static class NetWorkDetection
    {
        public static bool IsNetDisconnected
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The local side of synchronisation: keeps the synchronised objects by SyncId and queues the
    /// changes to send; requests to the server fail as an unreachable server's do.
    /// </summary>
    public class SynchManage
    {
        private const string Unreachable = "The synchronisation server cannot be reached.";

        private readonly ConcurrentDictionary<string, ISyncModelBase> models = new ConcurrentDictionary<string, ISyncModelBase>();
        private readonly ConcurrentQueue<KeyValuePair<object, ScheduleOperateEnum>> scheduleQueue = new ConcurrentQueue<KeyValuePair<object, ScheduleOperateEnum>>();

        public static SynchManage Instance { get; } = new SynchManage();

        private SynchManage()
        {
        }

        /// <summary>Keeps the object in the local store under its SyncId.</summary>
        public void DataSync(ISyncModelBase model)
        {
            if (model?.SyncId != null)
            {
                models[model.SyncId] = model;
            }
        }

        /// <summary>The kept object of that SyncId (a SyncUserModel, SyncSnergyModel, ...), or null.</summary>
        public dynamic FindBySyncId(string syncId)
        {
            ISyncModelBase model;
            return syncId != null && models.TryGetValue(syncId, out model) ? model : null;
        }

        public ISyncModelBase FindScheduleByNodeId(string nodeId)
        {
            foreach (ISyncModelBase model in models.Values)
            {
                var schedule = model as SyncScheduleModel;
                if (schedule != null && schedule.NodeId == nodeId)
                {
                    return schedule;
                }
            }
            return null;
        }

        /// <summary>Queues the change of a schedule for sending.</summary>
        public void PushScheduleToQueue(object schedule, ScheduleOperateEnum operate)
        {
            scheduleQueue.Enqueue(new KeyValuePair<object, ScheduleOperateEnum>(schedule, operate));
        }

        /// <summary>Queues the deletion (or its revert) of schedules for sending.</summary>
        public void PushDeleteScheduleToQueue(object schedules, ScheduleOperateEnum operate)
        {
            scheduleQueue.Enqueue(new KeyValuePair<object, ScheduleOperateEnum>(schedules, operate));
        }

        /// <summary>Changes waiting to be sent, oldest first.</summary>
        public int PendingCount
        {
            get { return scheduleQueue.Count; }
        }

        internal void RemoveSchedule(string scheduleId)
        {
            foreach (var pair in models)
            {
                var schedule = pair.Value as SyncScheduleModel;
                if (schedule != null && schedule.Id == scheduleId)
                {
                    ISyncModelBase removed;
                    models.TryRemove(pair.Key, out removed);
                }
            }
        }

        /// <summary>Participants are kept by the server: none is removed here.</summary>
        public int RemoveParticipant(string scheduleId, string userId)
        {
            return 0;
        }

        /// <summary>Participants are kept by the server: none is reset here.</summary>
        public int ResetParticipant(string scheduleId, string userId)
        {
            return 0;
        }

        public SyncResponse AuthortityAdd(string masterId, string userSyncId, TargetAuthorityEnum authority)
        {
            return new SyncResponse { IsSuccess = false, Msg = Unreachable };
        }

        /// <summary>The log is on the server: none can be had.</summary>
        public List<BrainScheduleLogDto> GetScheduleLog(string scheduleId)
        {
            return new List<BrainScheduleLogDto>();
        }

        /// <summary>Read marks are on the server: none can be had.</summary>
        public VersionReadData GetVersionReadData(string masterDiagramId, string diagramId)
        {
            return null;
        }
    }
}
