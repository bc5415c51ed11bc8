// Stand-in for EvroNix.Schedules, EvroNix.Schedules.Model and EvroNix.Schedules.Interface of the
// outside EvroNix libraries: the states and operations of a schedule (a task hung on a
// thinking-map node), its reminders and log entries.
using System;
using System.Collections.Generic;

namespace EvroNix.Schedules
{
    public enum ScheduleStates
    {
        None,
        NewTask,
        Ready,
        Activate,
        Inactive,
        InProgress,
        Doing,
        NotDone,
        Done,
        Complete,
        Complated,
        RemindDone,
        Abort
    }

    /// <summary>What was done to a schedule; a log entry's OperationType holds this number
    /// (2 and 3 mark the completion states, 13 and 14 sharing).</summary>
    public enum ScheduleOperateEnum
    {
        All = 0,
        Add = 1,
        InProgress = 2,
        Complated = 3,
        Share = 13,
        RelieveShare = 14,
        Create = 20,
        Update = 21,
        Change = 22,
        Delete = 23,
        Remove = 24,
        Revert = 25,
        RevertFromDeleted = 26,
        PermanentDeleteRevert = 27,
        DeleteWithLinkTo = 28,
        DeleteWithoutSynergy = 29,
        DeleteSchedule = 30,
        DelSchedule = 31,
        DelUser = 32,
        AddMemeber = 33,
        DelMemeber = 34,
        AddFile = 35,
        DeleteFile = 36,
        Icon = 37,
        UpdateIcon = 38,
        ContentChanged = 39,
        ModifyTime = 40,
        ResetTime = 41,
        RemoveTime = 42,
        DeleteTime = 43,
        UpdateRemindList = 44,
        AssignTask = 45,
        ParterRevertAssignTask = 46,
        ToReady = 47,
        ToExecute = 48,
        ToDone = 49,
        Quote = 50,
        ReferenceitsOwnchart = 51,
        EditReferenceDiagramId = 52,
        UpdateHasScheduleModel = 53,
        UpdateUnHasScheduleModel = 54
    }

    /// <summary>One entry of a schedule's log as a view lists it.</summary>
    public class ScheduleLogModel
    {
        public string Name { get; set; }

        public int State { get; set; }

        public string Content { get; set; }

        public DateTime? ModifyTime { get; set; }

        public bool IsLaster { get; set; }
    }
}

namespace EvroNix.Schedules.Model
{
    public enum RemindObjectType : sbyte
    {
        Schedule = 1
    }

    public enum ShareOperaType
    {
        Add = 1,
        Remove = 2
    }

    /// <summary>A reminder time of a schedule.</summary>
    public class RemindTimeModel
    {
        public string Id { get; set; }

        public string ObjectId { get; set; }

        public sbyte ObjectType { get; set; }

        public DateTime RemindTime { get; set; }

        /// <summary>The user the reminder is for.</summary>
        public string UserId { get; set; }
    }

    /// <summary>The start, end and reminders of a schedule.</summary>
    public class ScheduleTimeModel
    {
        public DateTime? OneDate { get; set; }

        public DateTime? BeginDate { get; set; }

        public TimeSpan? BeginTimes { get; set; }

        public DateTime? EndDate { get; set; }

        public TimeSpan? EndTimes { get; set; }

        public bool HasRemindTime { get; set; }

        public List<RemindTimeModel> RemindTimeModels { get; set; } = new List<RemindTimeModel>();
    }
}

namespace EvroNix.Schedules.Interface
{
    /// <summary>An object that has a schedule time.</summary>
    public interface IScheduleTime
    {
        Schedules.Model.ScheduleTimeModel GetScheduleTimeModel();
    }
}
