/*
 * Holds one mind-map node's text together with optional schedule data: a date or time range,
 * reminders, participants, files, a picture, icons, a description and a reference to another
 * diagram. Every property raises change notifications for UI binding. Schedule data leaves the
 * node through GetScheduleDto and comes back through UpdateSchedule, which SyncData also reaches,
 * overwriting the node from a received ScheduleDto. Editing SubjectText on a node that has a
 * schedule publishes a LocalScheduleChanged message. Each of the five date and time setters
 * recomputes TimeTips, and that setter in turn drives HasTime.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroNix.DataSynchronization;
using EvroNix.Schedules;
using EvroNix.Schedules.Interface;
using EvroNix.Schedules.Model;
using EvroNix.Web.Contract;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
	public class TextInfoModel : ViewModelBase, ISysBaseModelSerialize, ICopyModel, ISyncModelBase, IScheduleTime
	{
		private string _SubjectText;
		private string _SyncUserId;
		/// <summary>
		/// Starts as true, and UpdateSchedule sets it back to true whenever a schedule is applied.
		/// </summary>
		private bool _IsSendByMe = true;
		private SyncUserModel _Operator;
		private bool _HasSchedule;
		private string _ScheduleId;
		private string _CloudScheduleId;
		/// <summary>
		/// A plain field with no change notification. UpdateSchedule fills it from the DTO, but
		/// GetScheduleDto does not export it.
		/// </summary>
		public bool IsDelay;
		private ScheduleStates _ScheduleState;
		private int _ScheduleProgress;
		private ObservableCollection<SyncScheduleParticipant> _Participants = new ObservableCollection<SyncScheduleParticipant>();
		private string _MasterDiagramId;
		private bool _IsOfflineOperation;
		private bool _IsConflict;
		private bool _HasTime;
		private DateTime? _OneDate;
		private DateTime? _BeginDate;
		private DateTime? _EndDate;
		private TimeSpan? _BeginTimes;
		private TimeSpan? _EndTimes;
		private string _TimeTips;
		/// <summary>
		/// Starts as an empty list. GetScheduleDto replaces it with a new empty list whenever
		/// HasSchedule is false.
		/// </summary>
		private List<RemindTimeModel> remindTimeModels = new List<RemindTimeModel>();
		private bool _HasFile;
		private ObservableCollection<FileInfoModel> _Files = new ObservableCollection<FileInfoModel>();
		private string quoteName;
		private bool _HasDiagaramReference;
		private string _ReferenceDiagramId;
		private string _CreatorId;
		private DateTime _CreateTime;
		private string _ModifierId;
		private DateTime? _ModifyTime;
		private DateTime _LocalModifyTime;
		private bool _HasPicture;
		private FileInfoModel _Picture;
		private ObservableCollection<IconModel> _Icons = new ObservableCollection<IconModel>();
		private bool _HasDescription;
		private bool _IsDescriptionChecked;
		private string _Description;

		/// <summary>
		/// Set to a new GUID string by the constructor, and exported as the DTO's NodeId.
		/// </summary>
		public string Id
		{
			get;
			set;
		}

		public string SubjectText
		{
			get
			{
				return this._SubjectText;
			}
			set
			{
				// Assigning the same text raises no notification and publishes nothing.
				if (this._SubjectText != value)
				{
					this._SubjectText = value;
					base.OnPropertyChanged("SubjectText");
					// Publishes only while the node has a schedule. The message carries a
					// one-element list holding a DTO built from the node's current state,
					// including the new text.
					if (this.HasSchedule)
					{
						MessageEventBus.Instance.Publish(MessageTokens.LocalScheduleChanged, this, new MessageEventArgs
						{
							Argument = new List<ScheduleDto>
							{
								this.GetScheduleDto()
							},
							EventType = ScheduleOperateEnum.Change.ToString(),
							Source = this
						});
					}
				}
			}
		}

		public string SyncUserId
		{
			get { return this._SyncUserId; }
			set
			{
				this._SyncUserId = value;
				base.OnPropertyChanged("SyncUserId");
			}
		}

		public bool IsSendByMe
		{
			get { return this._IsSendByMe; }
			set
			{
				this._IsSendByMe = value;
				base.OnPropertyChanged("IsSendByMe");
			}
		}

		/// <summary>
		/// 节点的图标组是否隐藏
		/// </summary>
		public bool IsHidden
		{
			get { return this._IsHidden; }
			set
			{
				this._IsHidden = value;
				base.OnPropertyChanged("IsHidden");
			}
		}

		private bool _IsHidden;

		public SyncUserModel Operator
		{
			get { return this._Operator; }
			set
			{
				this._Operator = value;
				base.OnPropertyChanged("Operator");
			}
		}

		public bool HasSchedule
		{
			get
			{
				return this._HasSchedule;
			}
			set
			{
				this._HasSchedule = value;
				base.OnPropertyChanged("HasSchedule");
			}
		}

		public string ScheduleId
		{
			get
			{
				return this._ScheduleId;
			}
			set
			{
				this._ScheduleId = value;
				base.OnPropertyChanged("ScheduleId");
			}
		}

		public string CloudScheduleId
		{
			get
			{
				return this._CloudScheduleId;
			}
			set
			{
				this._CloudScheduleId = value;
				base.OnPropertyChanged("CloudScheduleId");
			}
		}

		public ScheduleStates ScheduleState
		{
			get
			{
				return this._ScheduleState;
			}
			set
			{
				// Moving to Complete first records the previous state. For example, state X set to
				// Complete leaves LastScheduleState = X. Setting Complete again while already
				// Complete makes LastScheduleState Complete.
				if (value == ScheduleStates.Complete)
				{
					this.LastScheduleState = this.ScheduleState;
				}
				this._ScheduleState = value;
				base.OnPropertyChanged("ScheduleState");
			}
		}

		/// <summary>
		/// Raises no notification. It is exported as the DTO's LastState and overwritten from it in
		/// UpdateSchedule.
		/// </summary>
		public ScheduleStates LastScheduleState { get; set; }

		public int ScheduleProgress
		{
			get
			{
				return this._ScheduleProgress;
			}
			set
			{
				this._ScheduleProgress = value;
				base.OnPropertyChanged("ScheduleProgress");
			}
		}

		public ObservableCollection<SyncScheduleParticipant> Participants
		{
			get
			{
				return this._Participants;
			}
			set
			{
				this._Participants = value;
				base.OnPropertyChanged("Participants");
			}
		}

		public string MasterDiagramId
		{
			get { return this._MasterDiagramId; }
			set
			{
				this._MasterDiagramId = value;
				base.OnPropertyChanged("MasterDiagramId");
			}
		}

		public string DiagramId { get; set; }

		public bool IsOfflineOperation
		{
			get
			{
				return this._IsOfflineOperation;
			}
			set
			{
				this._IsOfflineOperation = value;
				base.OnPropertyChanged("IsOfflineOperation");
			}
		}

		public bool IsConflict
		{
			get
			{
				return this._IsConflict;
			}
			set
			{
				this._IsConflict = value;
				base.OnPropertyChanged("IsConflict");
			}
		}

		/// <summary>
		/// Copied to and from the DTO unchanged, and reset to false by RemoveSchedule.
		/// </summary>
		public bool IsRevertFromDeleted { get; set; }

		public bool HasTime
		{
			get
			{
				return this._HasTime;
			}
			set
			{
				this._HasTime = value;
				base.OnPropertyChanged("HasTime");
			}
		}

		public DateTime? OneDate
		{
			get
			{
				return this._OneDate;
			}
			set
			{
				this._OneDate = value;
				base.OnPropertyChanged("OneDate");
				// Rebuilds TimeTips, which also updates HasTime.
				this.SetTimeTips();
			}
		}

		public DateTime? BeginDate
		{
			get
			{
				return this._BeginDate;
			}
			set
			{
				this._BeginDate = value;
				base.OnPropertyChanged("BeginDate");
				this.SetTimeTips();
			}
		}

		public DateTime? EndDate
		{
			get
			{
				return this._EndDate;
			}
			set
			{
				this._EndDate = value;
				base.OnPropertyChanged("EndDate");
				this.SetTimeTips();
			}
		}

		public TimeSpan? BeginTimes
		{
			get
			{
				return this._BeginTimes;
			}
			set
			{
				this._BeginTimes = value;
				base.OnPropertyChanged("BeginTimes");
				this.SetTimeTips();
			}
		}

		public TimeSpan? EndTimes
		{
			get
			{
				return this._EndTimes;
			}
			set
			{
				this._EndTimes = value;
				base.OnPropertyChanged("EndTimes");
				this.SetTimeTips();
			}
		}

		public string TimeTips
		{
			get
			{
				return this._TimeTips;
			}
			set
			{
				this._TimeTips = value;
				// HasTime follows the text, so an empty result from SetTimeTips turns HasTime off.
				this.HasTime = !string.IsNullOrEmpty(value);
				base.OnPropertyChanged("TimeTips");
			}
		}

		public List<RemindTimeModel> RemindTimeModels
		{
			get
			{
				return this.remindTimeModels;
			}
			set
			{
				this.remindTimeModels = value;
				base.OnPropertyChanged("RemindTimeModels");
			}
		}

		public bool HasFile
		{
			get
			{
				return this._HasFile;
			}
			set
			{
				this._HasFile = value;
				base.OnPropertyChanged("HasFile");
			}
		}

		public ObservableCollection<FileInfoModel> Files
		{
			get
			{
				return this._Files;
			}
			set
			{
				this._Files = value;
				base.OnPropertyChanged("Files");
			}
		}

		public string QuoteName
		{
			get
			{
				return this.quoteName;
			}
			set
			{
				// Empty input is stored as null.
				this.quoteName = (string.IsNullOrEmpty(value) ? null : value);
				base.OnPropertyChanged("QuoteName");
			}
		}

		public bool HasDiagaramReference
		{
			get
			{
				return this._HasDiagaramReference;
			}
			set
			{
				this._HasDiagaramReference = value;
				base.OnPropertyChanged("HasDiagaramReference");
			}
		}

		public string ReferenceDiagramId
		{
			get
			{
				return this._ReferenceDiagramId;
			}
			set
			{
				this._ReferenceDiagramId = value;
				// Derived from the id: any non-empty id sets the flag, and null or empty clears
				// it.
				this.HasDiagaramReference = !string.IsNullOrEmpty(value);
				base.OnPropertyChanged("ReferenceDiagramId");
			}
		}

		/// <summary>
		/// Holds the third ';'-separated segment of the DTO's TargetQuote.
		/// </summary>
		public string ReferenceDiagranBindUser { get; set; }

		public string CreatorId
		{
			get
			{
				return this._CreatorId;
			}
			set
			{
				this._CreatorId = value;
				base.OnPropertyChanged("CreatorId");
			}
		}

		public DateTime CreateTime
		{
			get
			{
				return this._CreateTime;
			}
			set
			{
				this._CreateTime = value;
				base.OnPropertyChanged("CreateTime");
			}
		}

		public string ModifierId
		{
			get
			{
				return this._ModifierId;
			}
			set
			{
				this._ModifierId = value;
				base.OnPropertyChanged("ModifierId");
			}
		}

		public DateTime? ModifyTime
		{
			get
			{
				return this._ModifyTime;
			}
			set
			{
				this._ModifyTime = value;
				base.OnPropertyChanged("ModifyTime");
			}
		}

		public DateTime LocalModifyTime
		{
			get
			{
				return this._LocalModifyTime;
			}
			set
			{
				this._LocalModifyTime = value;
				base.OnPropertyChanged("LocalModifyTime");
			}
		}

		public DateTime StateChangeTime { get; set; }

		public bool HasPicture
		{
			get
			{
				return this._HasPicture;
			}
			set
			{
				this._HasPicture = value;
				base.OnPropertyChanged("HasPicture");
			}
		}

		public FileInfoModel Picture
		{
			get
			{
				return this._Picture;
			}
			set
			{
				this._Picture = value;
				base.OnPropertyChanged("Picture");
			}
		}

		public ObservableCollection<IconModel> Icons
		{
			get
			{
				return this._Icons;
			}
			set
			{
				this._Icons = value;
				base.OnPropertyChanged("Icons");
			}
		}

		private ObservableCollection<IconModel> _ScheduleIcons = new ObservableCollection<IconModel>();
		private ObservableCollection<IconModel> _InteractionIcons = new ObservableCollection<IconModel>();
		private ObservableCollection<IconModel> _EntityIcons = new ObservableCollection<IconModel>();
		private ObservableCollection<IconModel> _WeatherIcons = new ObservableCollection<IconModel>();
		private int _ParticipaintState;

		/// <summary>
		/// 事项图标
		/// </summary>
		public ObservableCollection<IconModel> ScheduleIcons
		{
			get { return this._ScheduleIcons; }
			set { this._ScheduleIcons = value; base.OnPropertyChanged("ScheduleIcons"); }
		}

		/// <summary>
		/// 互动图标
		/// </summary>
		public ObservableCollection<IconModel> InteractionIcons
		{
			get { return this._InteractionIcons; }
			set { this._InteractionIcons = value; base.OnPropertyChanged("InteractionIcons"); }
		}

		/// <summary>
		/// 实体图标
		/// </summary>
		public ObservableCollection<IconModel> EntityIcons
		{
			get { return this._EntityIcons; }
			set { this._EntityIcons = value; base.OnPropertyChanged("EntityIcons"); }
		}

		/// <summary>
		/// 情绪图标
		/// </summary>
		public ObservableCollection<IconModel> WeatherIcons
		{
			get { return this._WeatherIcons; }
			set { this._WeatherIcons = value; base.OnPropertyChanged("WeatherIcons"); }
		}

		/// <summary>
		/// 参与人状态 (an ItemShape.ParticipantState value)
		/// </summary>
		public int ParticipaintState
		{
			get { return this._ParticipaintState; }
			set { this._ParticipaintState = value; base.OnPropertyChanged("ParticipaintState"); }
		}

		public bool HasDescription
		{
			get
			{
				return this._HasDescription;
			}
			set
			{
				this._HasDescription = value;
				base.OnPropertyChanged("HasDescription");
			}
		}

		public bool IsDescriptionChecked
		{
			get
			{
				return this._IsDescriptionChecked;
			}
			set
			{
				this._IsDescriptionChecked = value;
				base.OnPropertyChanged("IsDescriptionChecked");
			}
		}

		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				this._Description = value;
				base.OnPropertyChanged("Description");
			}
		}

		public string Position { get; set; }

		/// <summary>
		/// SyncId starts equal to the new Id.
		/// </summary>
		public TextInfoModel()
		{
			this.Id = Guid.NewGuid().ToString();
			this.SyncId = this.Id;
		}

		/// <summary>
		/// Returns the live instance itself, whatever ignoreOperationType is.
		/// </summary>
		public object GetData(bool ignoreOperationType = false)
		{
			return this;
		}

		/// <summary>
		/// Returns a fresh node with its own new Id.
		/// </summary>
		public ISysBaseModelSerialize CreateModel()
		{
			return new TextInfoModel();
		}

		/// <summary>
		/// MemberwiseClone is a shallow copy, so the clone shares the same collection and
		/// FileInfoModel instances and reuses the same Id.
		/// </summary>
		public ICopyModel GetDeepCopyData()
		{
			return this.MemberwiseClone() as TextInfoModel;
		}

		/// <summary>
		/// Replaces Id only when the dictionary has an "Id" key. SyncId is not updated.
		/// </summary>
		public void ChangeImportanceValue(Dictionary<string, object> dic)
		{
			if (dic.ContainsKey("Id"))
			{
				this.Id = dic["Id"].ToString();
			}
		}

		public string SyncId { get; set; }

		/// <summary>
		/// OneDate, when present, wins over the range fields. The hour is written unpadded and the
		/// minutes as two digits. If no date is set at all, the result is an empty string.
		/// </summary>
		private void SetTimeTips()
		{
			string timeTips = "";
			// Only the month and day are shown. The year is never included.
			if (this.OneDate != null)
			{
				timeTips += string.Format("{0}月{1}日", this.OneDate.Value.Month, this.OneDate.Value.Day);
				// With no times, the all-day marker is appended and none of the time branches
				// below match.
				if (this.BeginTimes == null && this.EndTimes == null)
				{
					timeTips += " 全天";
				}
				// Example: OneDate March 5, BeginTimes 9:05, EndTimes 10:30 gives "3月5日 9:05 ~
				// 10:30". With only one time, that time is followed by the start or deadline
				// marker.
				if (this.BeginTimes != null && this.EndTimes != null)
				{
					timeTips += string.Format(" {0}:{1:00} ~ {2}:{3:00}", new object[]
					{
						this.BeginTimes.Value.Hours,
						this.BeginTimes.Value.Minutes,
						this.EndTimes.Value.Hours,
						this.EndTimes.Value.Minutes
					});
				}
				else if (this.BeginTimes != null)
				{
					timeTips += string.Format(" {0}:{1:00} 开始", this.BeginTimes.Value.Hours, this.BeginTimes.Value.Minutes);
				}
				else if (this.EndTimes != null)
				{
					timeTips += string.Format(" {0}:{1:00} 截止", this.EndTimes.Value.Hours, this.EndTimes.Value.Minutes);
				}
				this.TimeTips = timeTips;
				return;
			}
			// Example: BeginDate March 5 with 9:00 and EndDate March 7 with no time gives "3月5日
			// 9:00 ~ 3月7日".
			if (this.BeginDate != null)
			{
				timeTips += string.Format("{0}月{1}日", this.BeginDate.Value.Month, this.BeginDate.Value.Day);
				if (this.BeginTimes != null)
				{
					timeTips += string.Format(" {0}:{1:00}", this.BeginTimes.Value.Hours, this.BeginTimes.Value.Minutes);
				}
				if (this.EndDate == null)
				{
					timeTips += " 开始";
				}
				else
				{
					timeTips += " ~ ";
				}
			}
			// When BeginDate is null, the end date is marked as a deadline, e.g. "3月7日 18:00 截止".
			if (this.EndDate != null)
			{
				timeTips += string.Format("{0}月{1}日", this.EndDate.Value.Month, this.EndDate.Value.Day);
				if (this.EndTimes != null)
				{
					timeTips += string.Format(" {0}:{1:00}", this.EndTimes.Value.Hours, this.EndTimes.Value.Minutes);
				}
				if (this.BeginDate == null)
				{
					timeTips += " 截止";
				}
			}
			// An empty string here turns HasTime off through the TimeTips setter.
			this.TimeTips = timeTips;
		}

		/// <summary>
		/// Copies the node's schedule, time, audit and reference fields into a new DTO. It has a
		/// side effect: when HasSchedule is false, it clears this node's RemindTimeModels.
		/// </summary>
		public ScheduleDto GetScheduleDto()
		{
			ScheduleDto scheduleDto = new ScheduleDto();
			scheduleDto.MasterDiagramId = this.MasterDiagramId;
			scheduleDto.CloudScheduleId = this.CloudScheduleId;
			scheduleDto.DiagramId = this.DiagramId;
			scheduleDto.Id = this.ScheduleId;
			scheduleDto.Name = this.SubjectText;
			scheduleDto.State = (int)this.ScheduleState;
			scheduleDto.LastState = (int)this.LastScheduleState;
			scheduleDto.OneDate = this.OneDate;
			scheduleDto.StartDate = this.BeginDate;
			scheduleDto.StartTime = this.BeginTimes;
			scheduleDto.EndDate = this.EndDate;
			scheduleDto.EndTime = this.EndTimes;
			scheduleDto.NodeId = this.Id;
			scheduleDto.Percentage = this.ScheduleProgress;
			// Participants sharing a UserId are exported once, and the first one in collection
			// order is kept.
			if (this.Participants != null)
			{
				List<ScheduleParticipantDto> list = new List<ScheduleParticipantDto>();
				using (IEnumerator<SyncScheduleParticipant> enumerator = this.Participants.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SyncScheduleParticipant user = enumerator.Current;
						if (!list.Any((ScheduleParticipantDto p) => p.UserId == user.UserId))
						{
							list.Add(user.GetDto());
						}
					}
				}
				scheduleDto.Participants = list;
			}
			// Only files that have a non-empty CloudFileId are exported.
			if (this.Files != null)
			{
				scheduleDto.ScheduleFiles = (from a in this.Files
				where !string.IsNullOrEmpty(a.CloudFileId)
				select a).Select((FileInfoModel a) => a.GetDto()).ToList<FileInfoDTO>();
			}
			else
			{
				scheduleDto.ScheduleFiles = new List<FileInfoDTO>();
			}
			scheduleDto.ModifyTime = this.ModifyTime;
			scheduleDto.Modifier = this.ModifierId;
			scheduleDto.CreateTime = this.CreateTime;
			scheduleDto.Creator = this.CreatorId;
			// IconsData is written only when there is at least one icon. Otherwise it keeps the
			// DTO's default.
			if (this.Icons != null && this.Icons.Count<IconModel>() > 0)
			{
				scheduleDto.IconsData = JsonConvert.SerializeObject(this.Icons.ToList<IconModel>());
			}
			// Always joins three parts with ';'. Null parts become empty, e.g. id "D1", no quote
			// name and user "U" give "D1;;U". UpdateSchedule splits this format back apart.
			scheduleDto.TargetQuote = this.ReferenceDiagramId + ";" + this.QuoteName + ";" + this.ReferenceDiagranBindUser;
			scheduleDto.IsOfflineOperation = this.IsOfflineOperation;
			scheduleDto.LocalModifyTime = this.LocalModifyTime;
			scheduleDto.CloudScheduleId = this.CloudScheduleId;
			scheduleDto.IsRevertFromDeleted = this.IsRevertFromDeleted;
			// Reminders are exported only for a node with a schedule. Otherwise both the node's
			// list and the DTO's list are reset to empty.
			if (this.HasSchedule)
			{
				if (this.RemindTimeModels != null && this.RemindTimeModels.Count > 0)
				{
					using (List<RemindTimeModel>.Enumerator enumerator = this.RemindTimeModels.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							RemindTimeModel t = enumerator.Current;
							scheduleDto.RemindTimeDtos.Add(t.MapTo<RemindTimeDto>());
						}
					}
				}
			}
			else
			{
				this.RemindTimeModels = new List<RemindTimeModel>();
				scheduleDto.RemindTimeDtos = new List<RemindTimeDto>();
			}
			scheduleDto.Description = this.Description;
			scheduleDto.Position = this.Position;
			scheduleDto.StateChangeTime = this.StateChangeTime;
			return scheduleDto;
		}

		/// <summary>
		/// Overwrites the node from a received DTO. Unlike the DTO export, HasSchedule is derived
		/// from IsDeleted, and icons and reference fields are replaced only under the conditions
		/// below.
		/// </summary>
		public void UpdateSchedule(ScheduleDto schedule)
		{
			this.IsSendByMe = true;
			// The operator is looked up from the schedule's creator id, not its modifier id.
			this.Operator = (SyncUserModel)SynchManage.Instance.FindBySyncId(schedule.Creator);
			this.Description = schedule.Description;
			// Only ever turns HasDescription on. An empty description leaves the flag as it was.
			if (!this.HasDescription && !string.IsNullOrEmpty(this.Description))
			{
				this.HasDescription = true;
			}
			this.Position = schedule.Position;
			this.MasterDiagramId = schedule.MasterDiagramId;
			this.DiagramId = schedule.DiagramId;
			this.ScheduleId = schedule.Id;
			this.CloudScheduleId = schedule.CloudScheduleId;
			this.CreateTime = schedule.CreateTime;
			this.CreatorId = schedule.Creator;
			this.ModifyTime = schedule.ModifyTime;
			this.ModifierId = schedule.Modifier;
			// Writes the backing field and raises the notification by hand, so applying a received
			// schedule does not publish LocalScheduleChanged.
			this._SubjectText = schedule.Name;
			this.IsDelay = schedule.IsDelay;
			base.OnPropertyChanged("SubjectText");
			// Parses the state's string form. A numeric string yields the enum value with that
			// number.
			this.ScheduleState = (ScheduleStates)Enum.Parse(typeof(ScheduleStates), schedule.State.ToString() ?? "");
			// Must follow the ScheduleState assignment, because moving to Complete overwrites
			// LastScheduleState. This line makes the DTO's value win.
			this.LastScheduleState = (ScheduleStates)schedule.LastState;
			// Each of these five setters reruns SetTimeTips, so TimeTips reflects the DTO only
			// after the last one.
			this.OneDate = schedule.OneDate;
			this.BeginDate = schedule.StartDate;
			this.BeginTimes = schedule.StartTime;
			this.EndDate = schedule.EndDate;
			this.EndTimes = schedule.EndTime;
			// A deleted schedule leaves the node without one, but its other fields are still
			// applied.
			this.HasSchedule = !schedule.IsDeleted;
			this.IsOfflineOperation = schedule.IsOfflineOperation;
			this.LocalModifyTime = schedule.LocalModifyTime;
			this.IsRevertFromDeleted = schedule.IsRevertFromDeleted;
			this.ScheduleProgress = schedule.Percentage;
			this.StateChangeTime = schedule.StateChangeTime;
			// Participants are rebuilt from scratch, keeping only the first entry for each UserId.
			ObservableCollection<SyncScheduleParticipant> participants = new ObservableCollection<SyncScheduleParticipant>();
			if (schedule.Participants != null)
			{
				using (List<ScheduleParticipantDto>.Enumerator enumerator = schedule.Participants.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ScheduleParticipantDto user = enumerator.Current;
						if (!participants.Any((SyncScheduleParticipant a) => a.UserId == user.UserId))
						{
							participants.Add(new SyncScheduleParticipant(user));
						}
					}
				}
			}
			this.Participants = participants;
			ObservableCollection<FileInfoModel> _Files = new ObservableCollection<FileInfoModel>();
			if (schedule.ScheduleFiles != null)
			{
				foreach (FileInfoDTO dt in schedule.ScheduleFiles)
				{
					_Files.Add(new FileInfoModel(dt));
				}
			}
			this.Files = _Files;
			// HasFile tracks whether the rebuilt collection is empty.
			if (this.Files.Count > 0)
			{
				this.HasFile = true;
			}
			else
			{
				this.HasFile = false;
			}
			// Results by segment count: 1 sets only the id, 2 adds the quote name, 3 adds the bind
			// user. Any other count is ignored. In the 2- and 3-segment cases, nothing changes
			// when the id equals the current one.
			if (!string.IsNullOrEmpty(schedule.TargetQuote))
			{
				string[] quoteAry = schedule.TargetQuote.Split(new char[]
				{
					';'
				});
				// Only the id is updated. QuoteName and the bind user are left as they were.
				if (quoteAry.Count<string>() == 1)
				{
					this.ReferenceDiagramId = quoteAry[0];
				}
				else if (quoteAry.Count<string>() == 2)
				{
					if (this.ReferenceDiagramId != quoteAry[0])
					{
						this.ReferenceDiagramId = quoteAry[0];
						if (!string.IsNullOrEmpty(this.ReferenceDiagramId))
						{
							this.QuoteName = quoteAry[1];
						}
						else
						{
							// Assigns the field directly, so no QuoteName notification is raised
							// for the clear.
							this.quoteName = string.Empty;
						}
					}
				}
				else if (quoteAry.Count<string>() == 3 && this.ReferenceDiagramId != quoteAry[0])
				{
					// Example: "D2;Plan;U7" with a current id of "D1" sets the id to D2, QuoteName
					// to "Plan" and the bind user to "U7".
					this.ReferenceDiagramId = quoteAry[0];
					if (!string.IsNullOrEmpty(this.ReferenceDiagramId))
					{
						this.QuoteName = quoteAry[1];
						this.ReferenceDiagranBindUser = quoteAry[2];
					}
					else
					{
						this.quoteName = string.Empty;
						this.ReferenceDiagranBindUser = string.Empty;
					}
				}
			}
			// When IconsData is empty, the existing icons are kept.
			if (!string.IsNullOrEmpty(schedule.IconsData))
			{
				this.Icons = new ObservableCollection<IconModel>(JsonConvert.DeserializeObject<List<IconModel>>(schedule.IconsData));
			}
			// Any non-null list, even an empty one, replaces the current reminders.
			if (schedule.RemindTimeDtos != null && schedule.RemindTimeDtos.Count >= 0)
			{
				List<RemindTimeModel> remindTimeModels = new List<RemindTimeModel>();
				schedule.RemindTimeDtos.ForEach(delegate(RemindTimeDto t)
				{
					remindTimeModels.Add(t.MapTo<RemindTimeModel>());
				});
				this.RemindTimeModels = remindTimeModels;
			}
		}

		/// <summary>
		/// Only ScheduleDto instances are applied. Any other DTO type is ignored.
		/// </summary>
		public void SyncData(ISyncDtoBase dtoBase)
		{
			ScheduleDto dto = dtoBase as ScheduleDto;
			if (dto != null)
			{
				this.UpdateSchedule(dto);
			}
		}

		/// <summary>
		/// Clears the schedule's identity, state, participants, reminders and progress. The text,
		/// dates, TimeTips, icons, description and files stay. HasSchedule is cleared first, so
		/// later text edits do not publish schedule changes.
		/// </summary>
		public void RemoveSchedule()
		{
			this.HasSchedule = false;
			this.ScheduleId = string.Empty;
			this.CloudScheduleId = string.Empty;
			this.ModifierId = null;
			this.ModifyTime = null;
			
			this.Participants = new ObservableCollection<SyncScheduleParticipant>();
			this.CreatorId = null;
			// None is not Complete, so LastScheduleState keeps its previous value.
			this.ScheduleState = ScheduleStates.None;
			this.DiagramId = null;
			this.MasterDiagramId = null;
			this.IsOfflineOperation = false;
			this.IsRevertFromDeleted = false;
			this.RemindTimeModels = new List<RemindTimeModel>();
			this.ScheduleProgress = 0;
			// Files stay attached to the node, but each one loses its ScheduleId.
			ObservableCollection<FileInfoModel> _Files = this.Files;
			if (_Files != null)
			{
				_Files.ToList<FileInfoModel>().ForEach(delegate(FileInfoModel a)
				{
					a.ScheduleId = null;
				});
			}
		}

		/// <summary>
		/// HasRemindTime mirrors HasSchedule. Each reminder goes through MapTo into the result's
		/// RemindTimeModels.
		/// </summary>
		public ScheduleTimeModel GetScheduleTimeModel()
		{
			ScheduleTimeModel tm = new ScheduleTimeModel
			{
				BeginDate = this.BeginDate,
				BeginTimes = this.BeginTimes,
				EndDate = this.EndDate,
				EndTimes = this.EndTimes,
				HasRemindTime = this.HasSchedule,
				OneDate = this.OneDate
			};
			if (this.RemindTimeModels != null && this.RemindTimeModels.Count != 0)
			{
				using (List<RemindTimeModel>.Enumerator enumerator = this.RemindTimeModels.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						RemindTimeModel r = enumerator.Current;
						tm.RemindTimeModels.Add(r.MapTo<RemindTimeModel>());
					}
				}
			}
			return tm;
		}
	}
}
