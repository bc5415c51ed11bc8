/*
 * Stores and synchronizes reminders in the t_rs_remindtime table through an injected IMysqlDb.
 * Owner-filtered queries build their owner list with GetUserIds, so a reminder stored under the
 * user id or under the machine code is found by the same call. SynchRemindTimes is the main path.
 * Under a process-wide lock it loads the stored reminders for the given schedules and compares
 * them with the client's list by LocalRemindId. It then deletes and bulk-inserts rows in batches
 * of 900 and returns each reminder tagged with the operation the client should apply.
 */
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business.RemindTime
{
    [IocRegister(typeof(IRemindTimeManager))]
    public class RemindTimeManager : IRemindTimeManager
    {
        /// <summary>
        /// Injected database context: SqlDapper runs the raw SQL, while Add, FindByID and Update
        /// handle single entities.
        /// </summary>
        private IMysqlDb DBContext;
        public RemindTimeManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        /// <summary>
        /// 同步提醒
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="machineCode"></param>
        /// <param name="scheduleIds"></param>
        /// <param name="remindTimeDtos"></param>
        /// <returns></returns>
        public List<RemindTimeDto> SynchRemindTimes(string userId, string machineCode, List<string> scheduleIds, List<RemindTimeDto> remindTimeDtos)
        {
            // Owner list built from userId and machineCode; rows stored under either are
            // synchronized together.
            List<string> userIds = GetUserIds(userId, machineCode);
            List<RemindTimeDto> result = new List<RemindTimeDto>();
            List<t_rs_remindtime> remindTimeInfos = new List<t_rs_remindtime>();
            // When no reminders list or no schedule ids are given, nothing is read or written and
            // an empty list comes back. A non-null but empty remindTimeDtos with schedule ids is
            // different: it deletes every stored reminder of those schedules.
            if (remindTimeDtos != null && scheduleIds != null && scheduleIds.Count > 0)
            {
                List<string> ids = scheduleIds.Distinct().ToList();
                // The lock is static, so within the process only one sync runs at a time. This
                // keeps the read, delete and insert of one call from interleaving with another's.
                lock (lockSynch)
                {
                    int chunkSize = 900;
                    // The batch count is Count/900+1, so 1850 ids give 3 batches of 900, 900 and
                    // 50. Each IN list holds at most 900 ids.
                    int fullChunks = ids.Count / chunkSize + 1;
                    for (int i = 0; i < fullChunks; i++)
                    {
                        // Batches are taken from the deduplicated ids, so each schedule id is
                        // queried once.
                        List<string> partUserIds = ids.Skip(i * chunkSize).Take(chunkSize).ToList();
                        remindTimeInfos.AddRange(GetResultPart(partUserIds));
                    }
                    List<t_rs_remindtime> newRemindTimeInfos = new List<t_rs_remindtime>();
                    List<t_rs_remindtime> removeRemindTimeInfos = new List<t_rs_remindtime>();
                    // Each stored row ends in one of three cases. It is rewritten from the client
                    // (ChangeModel), kept as is (ChangeLocal), or removed because the client no
                    // longer has it (DeleteModel).
                    foreach (t_rs_remindtime remindTimeInfo in remindTimeInfos)
                    {
                        // Matched by LocalRemindId; if the client sends duplicates, the first one
                        // wins.
                        RemindTimeDto remindTimeDto = remindTimeDtos.FirstOrDefault(t => t.LocalRemindId == remindTimeInfo.LocalRemindId);
                        if (remindTimeDto != null)
                        {
                            // The row is rewritten when status, delay or remind time differ, when
                            // it has no cloud modify time yet, or when the client's cloud time is
                            // more than one second newer. For example, a stored 10:00:00 against a
                            // client 10:00:01 is not newer, but 10:00:02 is. Times up to one
                            // second apart therefore count as equal.
                            if (remindTimeInfo.ActionStatus != remindTimeDto.ActionStatus || remindTimeInfo.DelayTime != remindTimeDto.DelayTime || remindTimeInfo.RemindTime != remindTimeDto.RemindTime
                                || remindTimeInfo.CloudModifyTime == null || (remindTimeDto.CloudModifyTime != null && remindTimeInfo.CloudModifyTime.Value.AddSeconds(1) < remindTimeDto.CloudModifyTime.Value))
                            {
                                // AlreadyReminded is reset only when the reminder itself changed.
                                // A change of cloud time alone does not make an already fired
                                // reminder fire again.
                                bool remindChanged = remindTimeInfo.ActionStatus != remindTimeDto.ActionStatus || remindTimeInfo.DelayTime != remindTimeDto.DelayTime || remindTimeInfo.RemindTime != remindTimeDto.RemindTime;
                                remindTimeInfo.ActionStatus = remindTimeDto.ActionStatus;
                                remindTimeInfo.CloudModifyTime = remindTimeDto.CloudModifyTime;
                                remindTimeInfo.ObjectId = remindTimeDto.ObjectId;
                                remindTimeInfo.CloudRemindId = remindTimeDto.CloudRemindId;
                                remindTimeInfo.DelayTime = remindTimeDto.DelayTime;
                                remindTimeInfo.DiagramId = remindTimeDto.DiagramId;
                                remindTimeInfo.IsSynced = true;
                                remindTimeInfo.MasterDiagramId = remindTimeDto.MasterDiagramId;
                                remindTimeInfo.ObjectType = remindTimeDto.ObjectType;
                                remindTimeInfo.RemindTime = remindTimeDto.RemindTime;
                                if (remindChanged)
                                {
                                    remindTimeInfo.AlreadyReminded = false;
                                }
                                // Creation fields are reset to now and the syncing user, because
                                // the row is written back as a fresh insert.
                                remindTimeInfo.CreateTime = DateTime.Now;
                                remindTimeInfo.Creator = userId;
                                remindTimeInfo.Modifier = userId;
                                remindTimeInfo.ModifyTime = DateTime.Now;
                                // An empty userId leaves the stored owner unchanged, which may be
                                // the machine code.
                                if (!string.IsNullOrEmpty(userId))
                                {
                                    remindTimeInfo.UserId = userId;
                                }
                                remindTimeInfo.IsDeleted = false;
                                RemindTimeDto resultRemindTimeDto = remindTimeInfo.MapTo<RemindTimeDto>();
                                resultRemindTimeDto.RemindTimeOperationEnum = (sbyte)RemindTimeOperationEnum.ChangeModel;
                                // Added to both lists: the old row is deleted by Id and the
                                // updated copy is reinserted under the same Id.
                                newRemindTimeInfos.Add(remindTimeInfo);
                                removeRemindTimeInfos.Add(remindTimeInfo);
                                result.Add(resultRemindTimeDto);
                            }
                            else
                            {
                                RemindTimeDto resultRemindTimeDto = remindTimeInfo.MapTo<RemindTimeDto>();
                                resultRemindTimeDto.RemindTimeOperationEnum = (sbyte)RemindTimeOperationEnum.ChangeLocal;
                                result.Add(resultRemindTimeDto);
                            }
                        }
                        else
                        {
                            // The client no longer has this reminder. The row is physically
                            // deleted below, so setting IsDeleted only affects the returned dto.
                            remindTimeInfo.Modifier = userId;
                            remindTimeInfo.ModifyTime = DateTime.Now;
                            remindTimeInfo.IsDeleted = true;
                            RemindTimeDto resultRemindTimeDto = remindTimeInfo.MapTo<RemindTimeDto>();
                            resultRemindTimeDto.RemindTimeOperationEnum = (sbyte)RemindTimeOperationEnum.DeleteModel;
                            result.Add(resultRemindTimeDto);
                            removeRemindTimeInfos.Add(remindTimeInfo);
                        }

                    }
                    // LocalRemindIds the client sent that match no loaded row become new rows.
                    // This includes ids whose only stored row is soft-deleted, since such rows
                    // were never loaded.
                    var newRemindTimeDtos = remindTimeDtos.Select(t => t.LocalRemindId).Distinct().Except(remindTimeInfos.Select(t => t.LocalRemindId).Distinct()).ToList();
                    newRemindTimeDtos.ForEach((t) =>
                    {
                        RemindTimeDto remindTimeDto = remindTimeDtos.FirstOrDefault(p => p.LocalRemindId == t);
                        if (remindTimeDto != null)
                        {
                            // A client-supplied Id is kept; otherwise a new GUID is assigned.
                            if (string.IsNullOrEmpty(remindTimeDto.Id))
                            {
                                remindTimeDto.Id = Guid.NewGuid().ToString();
                            }
                            remindTimeDto.CreateTime = DateTime.Now;
                            remindTimeDto.Creator = userId;
                            remindTimeDto.Modifier = userId;
                            remindTimeDto.ModifyTime = DateTime.Now;
                            // The owner falls back to the machine code when userId is empty, which
                            // GetUserIds includes in later searches.
                            remindTimeDto.UserId = string.IsNullOrEmpty(userId) ? machineCode : userId;
                            remindTimeDto.RemindTimeOperationEnum = (sbyte)RemindTimeOperationEnum.NewByCloud;
                            t_rs_remindtime remindInfo = remindTimeDto.MapTo<t_rs_remindtime>();
                            newRemindTimeInfos.Add(remindInfo);
                            // The incoming dto itself is returned, now carrying its Id, stamps and
                            // NewByCloud.
                            result.Add(remindTimeDto);
                        }
                    });
                    // Deletion must run before insertion, because rewritten rows come back under
                    // their existing Ids.
                    if (removeRemindTimeInfos.Count > 0)
                    {
                        List<string> removeRTs = removeRemindTimeInfos.Select(t => t.Id).Distinct().ToList();
                        fullChunks = removeRTs.Count / chunkSize + 1;
                        for (int i = 0; i < fullChunks; i++)
                        {
                            List<string> rts = removeRTs.Skip(i * chunkSize).Take(chunkSize).ToList();
                            Remove(rts);
                        }

                    }
                    // Each batch of up to 900 rows is inserted with one generated SQL statement.
                    if (newRemindTimeInfos.Count > 0)
                    {
                        fullChunks = newRemindTimeInfos.Count / chunkSize + 1;
                        for (int i = 0; i < fullChunks; i++)
                        {
                            List<t_rs_remindtime> rrts = newRemindTimeInfos.Skip(i * chunkSize).Take(chunkSize).ToList();
                            BulkInsert(rrts);
                        }
                    }
                }
            }
            return result;

            // Local function that captures userIds and returns only non-deleted rows whose
            // ObjectId is in the given batch.
            List<t_rs_remindtime> GetResultPart(List<string> objectIdParts)
            {
                string sql = @"SELECT * FROM t_rs_remindtime t WHERE t.UserId in @userIds and t.ObjectId in @objectIds and t.IsDeleted=0;";
                return DBContext.SqlDapper.GetModelList<t_rs_remindtime>(sql, new { userIds, objectIds = objectIdParts });
            }
        }

        /// <summary>
        /// 根据日程Id批量获取提醒
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="scheduleIds"></param>
        /// <returns></returns>
        public List<RemindTimeDto> GetRemindTimeDataBySchedule(string userId, string machineCode, List<string> scheduleIds)
        {
            // scheduleIds must not be null. Ids are queried in batches of 900 as in
            // SynchRemindTimes, but without the lock, and rows are mapped straight to dtos.
            List<string> userIds = GetUserIds(userId, machineCode);
            List<RemindTimeDto> result = new List<RemindTimeDto>();
            int chunkSize = 900;
            int fullChunks = scheduleIds.Count / chunkSize + 1;
            for (int i = 0; i < fullChunks; i++)
            {
                List<string> partUserIds = scheduleIds.Skip(i * chunkSize).Take(chunkSize).ToList();
                result.AddRange(GetResultPart(partUserIds));
            }
            return result;

            List<RemindTimeDto> GetResultPart(List<string> scheduleIdParts)
            {
                string sql = @"SELECT * FROM t_rs_remindtime t WHERE t.UserId in @userIds and t.ObjectId in @scheduleIds and t.IsDeleted=0;";
                return DBContext.SqlDapper.GetModelList<RemindTimeDto>(sql, new { userIds, scheduleIds = scheduleIdParts });
            }
        }
        /// <summary>
        /// 根据节点Id获取提醒
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="masterDiagramId"></param>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        public List<RemindTimeDto> GetRemindTimeDataByNode(string userId, string machineCode, string masterDiagramId, string diagramId)
        {
            List<string> userIds = GetUserIds(userId, machineCode);
            // A node's reminders are those of its schedule, the one object type reminders have.
            string sql = @"SELECT * FROM t_rs_remindtime t WHERE t.UserId in @userIds and t.MasterDiagramId=@masterDiagramId and t.DiagramId=@diagramId and t.ObjectType=@objectType and t.IsDeleted=0;";
            return DBContext.SqlDapper.GetModelList<RemindTimeDto>(sql, new { userIds, masterDiagramId, diagramId, objectType = (sbyte)EvroNix.Schedules.Model.RemindObjectType.Schedule });
        }


        /// <summary>
        /// 根据用户获取今天以后的提醒
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public List<RemindTimeDto> GetRemindTimeDataByUserId(string userId, string machineCode, DateTime dateTime)
        {
            List<string> userIds = GetUserIds(userId, machineCode);
            // dateTime is passed as text truncated to whole seconds, and only reminders strictly
            // later than it are returned. For example, a reminder at exactly 08:00:00 is excluded
            // for 08:00:00.700.
            string sql = @"SELECT * FROM t_rs_remindtime t WHERE t.UserId in @userIds and t.RemindTime > @NowTime  and t.IsDeleted=0;";
            return DBContext.SqlDapper.GetModelList<RemindTimeDto>(sql, new { userIds, NowTime = dateTime.ToString("yyyy-MM-dd HH:mm:ss") });
        }
        /// <summary>
        /// 根据本地RemindId获取CloudRemindId
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="localRemindId"></param>
        /// <returns></returns>
        public RemindTimeDto GetRemindTimeDataByLocalRId(string userId, string machineCode, string localRemindId)
        {
            List<string> userIds = GetUserIds(userId, machineCode);
            // Only non-deleted rows are searched, under either the user id or the machine code.
            string sql = @"SELECT * FROM t_rs_remindtime t WHERE t.UserId in @userIds and t.LocalRemindId=@rId and t.IsDeleted=0;";
            return DBContext.SqlDapper.GetModel<RemindTimeDto>(sql, new { userIds, rId = localRemindId });
        }



        #region 增、删、改、差
        public RemindTimeDto AddRemindTime(RemindTimeDto remindDto, string operatorId, DateTime operationTime)
        {
            // The caller's Id is kept when given, otherwise a GUID is assigned. The same dto is
            // mutated and returned, so the caller sees the new Id and stamps.
            if (string.IsNullOrEmpty(remindDto.Id))
            {
                remindDto.Id = Guid.NewGuid().ToString();
            }
            remindDto.CreateTime = operationTime;
            remindDto.Creator = operatorId;
            remindDto.Modifier = operatorId;
            remindDto.ModifyTime = operationTime;
            remindDto.IsDeleted = false;

            var insertData = remindDto.MapTo<t_rs_remindtime>();
            DBContext.Add(insertData);
            return remindDto;
        }
        /// <summary>
        /// Soft delete: the row stays with IsDeleted set. Every query here that filters on
        /// IsDeleted=0 stops seeing it, unlike the physical delete that SynchRemindTimes performs.
        /// </summary>
        public void DeleteRemindTime(string Id, string operatorId, DateTime operationTime)
        {
            t_rs_remindtime schedulegroup = DBContext.FindByID<t_rs_remindtime>(Id);
            schedulegroup.IsDeleted = true;
            schedulegroup.Modifier = operatorId;
            schedulegroup.ModifyTime = operationTime;
            DBContext.Update(schedulegroup);
        }
        /// <summary>
        /// Marks the reminder as fired; SynchRemindTimes clears this flag again when the client
        /// changes the status, delay or remind time.
        /// </summary>
        public void AlreadyReminded(string Id, string operatorId, DateTime operationTime)
        {
            t_rs_remindtime schedulegroup = DBContext.FindByID<t_rs_remindtime>(Id);
            schedulegroup.AlreadyReminded = true;
            schedulegroup.Modifier = operatorId;
            schedulegroup.ModifyTime = operationTime;
            DBContext.Update(schedulegroup);
        }
        /// <summary>
        /// Copies identifiers, object type, master and diagram ids and the sync flag from the dto,
        /// but leaves RemindTime, DelayTime, ActionStatus and AlreadyReminded as stored. The owner
        /// becomes operatorId and the creation fields are reset to the operation. Returns null when
        /// no row has timeDto.Id.
        /// </summary>
        public RemindTimeDto ModifyRemindTime(RemindTimeDto timeDto, string operatorId, DateTime operationTime)
        {
            var schedule = DBContext.FindByID<t_rs_remindtime>(timeDto.Id);
            if (schedule != null)
            {
                schedule.CloudRemindId = timeDto.CloudRemindId;
                schedule.ObjectId = timeDto.ObjectId;
                schedule.DiagramId = timeDto.DiagramId;
                schedule.IsSynced = timeDto.IsSynced;
                schedule.MasterDiagramId = timeDto.MasterDiagramId;
                schedule.ObjectType = timeDto.ObjectType;
                schedule.UserId = operatorId;
                schedule.CreateTime = operationTime;
                schedule.Creator = operatorId;
                schedule.Modifier = operatorId;
                schedule.ModifyTime = operationTime;

                DBContext.Update(schedule);
                return schedule.MapTo<RemindTimeDto>();
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Builds the owner filter from the non-empty values of userId and machineCode,
        /// deduplicated. ("u1", "m1") gives both, (null, "m1") gives ["m1"], equal values give one
        /// entry, and both empty give an empty list.
        /// </summary>
        private List<string> GetUserIds(string userId, string machineCode)
        {
            List<string> userIds = new List<string>();
            if (!string.IsNullOrEmpty(userId))
            {
                userIds.Add(userId);
            }
            if (!string.IsNullOrEmpty(machineCode))
            {
                userIds.Add(machineCode);
            }
            userIds = userIds.Distinct().ToList();
            return userIds;
        }
        /// <summary>
        /// Guards only SynchRemindTimes; UpdateRemindTimeCloudTime and the single-record methods do
        /// not take it.
        /// </summary>
        private static object lockSynch = new object();
        /// <summary>
        /// 更新提醒CloudTime
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="objectIds"></param>
        /// <param name="cloudTime"></param>
        public void UpdateRemindTimeCloudTime(string userId, string machineCode, List<string> objectIds, DateTime cloudTime)
        {
            List<string> userIds = GetUserIds(userId, machineCode);

            int chunkSize = 900;
            // objectIds must not be null. Each matching row is saved one by one, and when userId is
            // given its owner becomes userId, moving rows found under the machine code to the account.
            int fullChunks = objectIds.Count / chunkSize + 1;
            for (int i = 0; i < fullChunks; i++)
            {
                var objectIdsPart = objectIds.Skip(i * chunkSize).Take(chunkSize).ToList();
                string sql = @"SELECT * FROM t_rs_remindtime t WHERE t.UserId in @userIds and t.ObjectId in @objectIds  and t.IsDeleted=0;";
                var reminds = DBContext.SqlDapper.GetModelList<t_rs_remindtime>(sql, new { userIds, objectIds = objectIdsPart });
                if (reminds.Count > 0)
                {
                    reminds.ForEach((t) =>
                    {
                        // CloudModifyTime is set to cloudTime exactly, so a later sync whose
                        // client cloud time is within one second of it leaves the row unchanged.
                        t.CloudModifyTime = cloudTime;
                        if (!string.IsNullOrEmpty(userId))
                        {
                            t.UserId = userId;
                        }
                        t.ModifyTime = DateTime.Now;
                        // Modifier becomes userId even when it is empty, while ModifyTime uses the
                        // server clock rather than cloudTime.
                        t.Modifier = userId;
                        DBContext.Update(t);
                    });
                }
            }
        }

        #region 私有方法
        /// <summary>
        /// Physical delete by row Id; SynchRemindTimes passes at most 900 ids per call.
        /// </summary>
        private void Remove(List<string> ids)
        {
            string deleteSql = @"DELETE from t_rs_remindtime WHERE id in @Ids";
            DBContext.SqlDapper.ExecuteCommand(deleteSql, new { Ids = ids });
        }
        /// <summary>
        /// DBContext.BulkInsertSql turns the whole list into one statement for t_rs_remindtime,
        /// which is executed without a parameter object.
        /// </summary>
        private void BulkInsert(List<t_rs_remindtime> remindTimeInfos)
        {
            string sql = DBContext.BulkInsertSql(remindTimeInfos, "t_rs_remindtime");
            DBContext.SqlDapper.ExecuteCommand(sql);
        }
        #endregion
    }
}
