// Stand-in for the parts of the outside EvroNix libraries that RelationshipDepict.ThinkingMap's thinking map uses for
// sharing, schedules and cloud attachments: EvroNix.DataSynchronization (the message helper
// that sends sync messages), EvroNix.Schedules (pushing schedule changes, the schedule detail
// dialog's buttons, the date-time picker), EvroNix.Web.Contract.Dto (cloud file records) and
// EvroNix.AttachFileManage (the attachment list). The synchronisation and cloud servers cannot
// be had here: messages are queued locally and never sent, and nothing is found in the cloud.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Controls;

namespace EvroNix.DataSynchronization
{
    /// <summary>Kind of data a sync message carries.</summary>
    public enum DToDataType
    {
        SCHEDULE
    }

    /// <summary>Kind of a share message.</summary>
    public enum V2ProcessDataType
    {
        ShareSychorinicated
    }

    /// <summary>Role of a participant in a schedule (a participant's UserRoleType).</summary>
    public enum SynergyModel : sbyte
    {
        ExecuteUser = 1,
        JoinUserAndReadUser = 2
    }

    /// <summary>A sync message: the shared file it belongs to, what it carries and the data.</summary>
    public class MsgInfo
    {
        public MsgInfo(string shareFile, DToDataType dataType, object[] data)
        {
            ShareFile = shareFile;
            DataType = dataType;
            Data = data;
        }

        public string ShareFile { get; private set; }

        public DToDataType DataType { get; private set; }

        public object[] Data { get; private set; }
    }

    /// <summary>Queues sync and share messages; with no server they stay queued.</summary>
    public static class ProtocalMsgHelper
    {
        private static readonly ConcurrentQueue<object> queue = new ConcurrentQueue<object>();

        /// <summary>Messages waiting to be sent.</summary>
        public static int PendingCount
        {
            get { return queue.Count; }
        }

        public static void AddMsg(MsgInfo msg)
        {
            queue.Enqueue(msg);
        }

        /// <summary>Queues the sharing of a schedule.</summary>
        public static void AddShareMessage(string scheduleId)
        {
            queue.Enqueue(scheduleId);
        }

        /// <summary>Queues a share message about the data for the given users.</summary>
        public static void AddShareMessage(object data, V2ProcessDataType type, int operaType, DateTime time, List<object> userIds)
        {
            queue.Enqueue(new object[] { data, type, operaType, time, userIds });
        }
    }
}

namespace EvroNix.Schedules
{
    public static class ScheduleManage
    {
        /// <summary>Queues the change of a schedule for sending.</summary>
        public static void PushScheduleChanged(object schedule, ScheduleOperateEnum operate)
        {
            EvroNix.DataSynchronization.SynchManage.Instance.PushScheduleToQueue(schedule, operate);
        }
    }
}

namespace EvroNix.Schedules.View
{
    /// <summary>The schedule detail dialog; only the button it was closed with is used.</summary>
    public class ScheduleDetailViewModel
    {
        public enum BtnExecute
        {
            Save,
            Cancel
        }
    }
}

namespace EvroNix.Schedules.Controls
{
    /// <summary>Picks a single date or a date-time range and the reminders of a schedule.</summary>
    public class HDateTimePicker : Control
    {
        public DateTime? OneDate { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public TimeSpan? BeginTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        /// <summary>The reminders, a List of EvroNix.Schedules.Model.RemindTimeModel.</summary>
        public object RemindTimes { get; set; }
    }
}

namespace EvroNix.Web.Contract.Dto
{
    public enum BrainFilePathType
    {
        Local = 0,
        OSS = 1
    }

    /// <summary>What identifies a file in the cloud: hashes and name.</summary>
    public class FileFeatureDto
    {
        public string MD5 { get; set; }

        public string Hash { get; set; }

        public string FileName { get; set; }
    }

    public class FileFeatureRequestDto
    {
        public List<FileFeatureDto> FileFeatureDtos { get; set; } = new List<FileFeatureDto>();
    }

    /// <summary>A file kept in the cloud.</summary>
    public class BrainFileStorageDto
    {
        public string Id { get; set; }

        public string MD5 { get; set; }

        public string Hash { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public sbyte FilePathType { get; set; }

        public long FileSize { get; set; }

        public string OSSETag { get; set; }

        public string Extensions { get; set; }
    }

    /// <summary>The answer to a finished upload: the stored record.</summary>
    public class BrainFileUploadResultDto
    {
        public BrainFileStorageDto fileStorageDto { get; set; }
    }

    /// <summary>The result of sending a file to the object storage.</summary>
    public class OssUploadResult
    {
        public bool IsSuccess { get; set; }

        public string OSSPath { get; set; }

        public string ETag { get; set; }

        public string Message { get; set; }
    }
}

namespace EvroNix.AttachFileManage
{
    /// <summary>The view model of the attachment list; it raises DeleteAttachFileEvent as sender.</summary>
    public class AttachFileListViewModel
    {
    }
}
