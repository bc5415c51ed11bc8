/*
 * Keeps schedule records in the t_rs_schedules MySQL table, and their linked rows, in step with
 * incoming schedule DTOs. It also reads schedules back with their participants, diagram-node links
 * and attached files. SynchSchedule works in batches of 900 under a static lock: it replaces
 * schedule, participant and chart rows, and soft-deletes the batch's file and attachment rows
 * before reviving the ones still referenced. The read methods load schedule rows first, then fetch
 * participants, charts and sometimes files for those ids in one query each, and join them in
 * memory by ScheduleId. Separate methods manage a per-user operation queue table and list the
 * user's recent participants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using Miverio.IA.Infrastructure.Core.Ioc;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered as transient, so each resolve gets a new manager; cross-call coordination
    /// therefore relies on the static lock objects rather than instance state.
    /// </summary>
    [IocRegister(typeof(IScheduleManager), LifeStyle.Transient, ComponentType = default(IocComponentType))]
    public class ScheduleManager:IScheduleManager
    {
        /// <summary>
        /// Injected database access; every method runs its SQL through DBContext.SqlDapper, and
        /// AddScheduleQueue uses DBContext.Add.
        /// </summary>
        private IMysqlDb DBContext;
        public ScheduleManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }
        /// <summary>
        /// Static, so it is shared by all transient instances and serializes every SynchSchedule
        /// call within the process.
        /// </summary>
        static object lockSynch =new object();
        /// <summary>
        /// 同步日程数据
        /// </summary>
        /// <param name="scheduleDtos"></param>
        public void SynchSchedule(List<ScheduleDto> scheduleDtos)
        {
            // Only one sync runs at a time, so two overlapping syncs cannot delete and reinsert
            // the same schedule ids at once.
            lock (lockSynch)
            {
                // Batches of 900 keep each IN list bounded; e.g. 1900 DTOs give count 1900/900+1 =
                // 3, with batches of 900, 900 and 100; an exact multiple such as 1800 also gives
                // 3, the last batch being empty.
                int step = 900;
                var count = scheduleDtos.Count / step + 1;
                for (int i = 0; i < count; i++)
                {
                    var dtos = scheduleDtos.Skip(i * step).Take(step).ToList();
                    ExeSynch(dtos);
                }
            }
          
            // Does the whole replace for one batch; every later query in it is scoped to this
            // batch's schedule ids.
            void ExeSynch(List<ScheduleDto> dtos)
            {
                // Existing rows for these ids are removed first so the bulk insert below can
                // insert them again without key clashes.
                string delSql = "DELETE from t_rs_schedules WHERE id in @Ids";
                DBContext.SqlDapper.ExecuteCommand(delSql, new
                {
                    Ids = dtos.Select(T => T.Id).Distinct()
                });
                // Keeps one DTO per Id, the one with the latest ModifyTime; e.g. two DTOs for id X
                // modified at 10:00 and 10:05 leave only the 10:05 one for every later step.
                dtos = dtos.GroupBy(a => a.Id).Select(wv => wv.OrderByDescending(o => o.ModifyTime).FirstOrDefault()).ToList();
                // The variable is reused for the bulk INSERT text built from the mapped entities.
                delSql = DBContext.BulkInsertSql(AutoMapperHelper.MapToList<t_rs_schedules>(dtos), "t_rs_schedules");
                DBContext.SqlDapper.ExecuteCommand(delSql);

                // Participant links are dropped and rebuilt from the DTOs' Participants lists
                // further down.
                DBContext.SqlDapper.ExecuteCommand("delete from t_rs_schedule_synergy where ScheduleId in @Ids",
                    new
                    {
                        Ids = dtos.Select(T => T.Id)
                    });

                DBContext.SqlDapper.ExecuteCommand("delete from t_rs_schedule_chart where ScheduleId in @Ids",
                        new
                        {
                            Ids = dtos.Select(T => T.Id)
                        });

                // Files currently attached (not soft-deleted) to these schedules; the attach OWNER
                // is aliased as ScheduleId so each file knows its schedule.
                string getFileSql = @"   SELECT a.*,b.OWNER as ScheduleId from t_rs_file a Join t_rs_system_attach b On a.Id = b.File_Id Where b.IsDeleted =0 and b.OWNER_TYPE ='Schedule' and b.OWNER in @Ids ";
                var oldFileList = DBContext.SqlDapper.GetModelList<FileInfoDTO>(getFileSql,
                    new
                    {
                        Ids = dtos.Select(T => T.Id)
                    });

                // Ids of every file the incoming DTOs reference; DTOs with null ScheduleFiles are
                // skipped before flattening.
                var newFileIds = dtos.Where(a => a.ScheduleFiles != null).SelectMany(a => a.ScheduleFiles?.Select(ww => ww.Id));
                if (newFileIds != null && newFileIds.Count() > 0)
                {
                    // Also loads file rows that already exist for incoming ids even if they are
                    // not attached to these schedules, so the matching at the file loop treats
                    // them as existing and updates instead of reinserting them.
                    var oldAttachFiles = DBContext.SqlDapper.GetModelList<FileInfoDTO>("select * from t_rs_file where Id in @FileIds", new { FileIds = newFileIds });
                    if (oldAttachFiles != null)
                    {
                        foreach (var item in oldAttachFiles)
                        {
                            // Adds only files not already in the list, so each file id appears
                            // once.
                            if (!oldFileList.Any(a => a.Id == item.Id))
                            {
                                oldFileList.Add(item);
                            }
                        }
                    }
                }

                // Starting set of file ids to soft-delete: every existing file found above.
                List<string> oldFileIdList = oldFileList.Select(a => a.Id).Distinct()?.ToList() ?? new List<string>();

                string getFileAttachSql = @" select * from t_rs_system_attach Where OWNER_TYPE ='Schedule' and OWNER in @Ids";
                // No IsDeleted filter here, so soft-deleted links are found too and can be revived
                // at the per-link update instead of being inserted as duplicates.
                var oldAttachOldFiles = DBContext.SqlDapper.GetModelList<t_rs_system_attach>(getFileAttachSql, new { Ids = dtos.Select(T => T.Id) });

                foreach (var item in dtos)
                {
                    if (item.ScheduleFiles?.Count > 0)
                    {
                        // Incoming file ids are added as well, so every file the batch touches is
                        // marked deleted first; duplicates are removed by Distinct in the update.
                        oldFileIdList.AddRange(item.ScheduleFiles.Select(a => a.Id));
                    }
                }
                // Soft-deletes all attachment links of the batch's schedules and all collected
                // files; those still referenced by the DTOs are set back to IsDeleted = 0 later,
                // so anything no longer referenced stays deleted. This must run before those
                // restores.
                if (oldFileIdList?.Count > 0)
                {
                    DBContext.SqlDapper.ExecuteCommand("update t_rs_system_attach set IsDeleted = 1 Where OWNER_TYPE ='Schedule' and OWNER in @Ids", new
                    {
                        Ids = dtos.Select(T => T.Id)
                    });

                    DBContext.SqlDapper.ExecuteCommand("update t_rs_file set IsDeleted = 1 Where Id in @Ids", new
                    {
                        Ids = oldFileIdList.Distinct()
                    });
                }

                // Clears chart links for the batch ids right before the chart rows are rebuilt.
                DBContext.SqlDapper.ExecuteCommand("delete from t_rs_schedule_chart where ScheduleId in @Ids",
                   new
                   {
                       Ids = dtos.Select(T => T.Id)
                   });

                // Accumulators for this batch, filled in one pass over the DTOs and written
                // afterwards in bulk or per row.
                List<t_rs_schedule_synergy> pariticipaints = new List<t_rs_schedule_synergy>();
                List<t_rs_schedule_chart> scheduleCharts = new List<t_rs_schedule_chart>();
                List<t_rs_file> delfiles = new List<t_rs_file>();
                List<t_rs_file> newFiles = new List<t_rs_file>();
                List<t_rs_system_attach> newFileAttachs = new List<t_rs_system_attach>();
                List<t_rs_system_attach> delFileAttachs = new List<t_rs_system_attach>();
                foreach (var item in dtos)
                {
                    if (item.Participants != null)
                    {
                        foreach (var itemp in item.Participants)
                        {
                            // Each participant gets a fresh Guid row id; creator and creation time
                            // come from the DTO as sent.
                            pariticipaints.Add(new t_rs_schedule_synergy
                            {
                                Id = Guid.NewGuid().ToString(),
                                ScheduleId = item.Id,
                                UserId = itemp.UserId,
                                UserRoleType = itemp.UserRoleType,
                                Creator = itemp.Creator,
                                CreateTime = itemp.CreateTime
                            });
                        }
                    }
                    if (item.ScheduleFiles != null)
                    {
                        foreach (var itemFile in item.ScheduleFiles)
                        {
                            // Mapped from the incoming file DTO, then compared with stored files
                            // by Id.
                            var newFile = AutoMapperHelper.MapTo<t_rs_file>(itemFile);
                            var tempOldFile = oldFileList.FirstOrDefault(a => a.Id == newFile.Id);
                            if (tempOldFile != null)
                            {
                                // For a file already stored, the stored path, creation time and
                                // creator are kept over the incoming values.
                                newFile.Filepath = tempOldFile.Filepath;
                                newFile.CreateTime = tempOldFile.CreateTime;
                                newFile.CreateUserId = tempOldFile.CreateUserId;
                                //特殊处理，如果接受到是一个删除的日程，那么附件，不能再挂在原节点上
                                if (item.IsDeleted)
                                {
                                    newFile.Source = 0;
                                }
                                // Existing files are collected for the IsDeleted = 0 update, not
                                // inserted again.
                                delfiles.Add(newFile);
                            }
                            else
                            {
                                // Guards against inserting the same new file twice when several
                                // schedules in the batch attach it.
                                if (!newFiles.Any(a => a.Id == newFile.Id))
                                {
                                    newFiles.Add(newFile);
                                }
                            }
                            // Looks for an existing link between this file and this schedule,
                            // deleted or not.
                            var oldAttachFiles = oldAttachOldFiles.FirstOrDefault(a => a.File_id == newFile.Id && a.Owner == item.Id);
                            if (oldAttachFiles == null)
                            {
                                // No link yet: a new attachment row is built, with Create_time set
                                // to local now and modifier fields taken from the file's upload
                                // user and upload time.
                                var newAttach = new t_rs_system_attach
                                {
                                    Id = System.Guid.NewGuid().ToString(),
                                    Create_time = DateTime.Now,
                                    Creator_id = itemFile.CreateUserId,
                                    Modifier_id = itemFile.UploadUserId,
                                    Modify_time = itemFile.Uploadtime,
                                    Owner_type = "Schedule",
                                    Owner = item.Id,
                                    File_id = itemFile.Id,
                                    File_name = itemFile.Name,
                                    File_size = itemFile.Filesize,
                                    Extension = itemFile.Extension
                                };
                                newFileAttachs.Add(newAttach);

                            }
                            else
                            {
                                //特殊处理，如果接受到是一个删除的日程，那么附件，不能再挂在原节点上
                                if (item.IsDeleted)
                                {
                                    // For a deleted schedule, the existing link is re-pointed to
                                    // the file's diagram node using the file's MasterDiagramId,
                                    // DiagramId and NodeId.
                                    oldAttachFiles.Owner_type = "DiagramNode";
                                    oldAttachFiles.Owner = itemFile.MasterDiagramId;
                                    oldAttachFiles.OWNER2 = itemFile.DiagramId;
                                    oldAttachFiles.OWNER3 = itemFile.NodeId;
                                }
                                // Existing links are revived and possibly re-owned one by one
                                // after the bulk inserts.
                                delFileAttachs.Add(oldAttachFiles);
                            }

                        }
                    }
                    // One chart row per schedule is always added, even when its diagram ids are
                    // null.
                    scheduleCharts.Add(new t_rs_schedule_chart
                    {
                        Id = Guid.NewGuid().ToString(),
                        ScheduleId = item.Id,
                        MasterDiagramId = item.MasterDiagramId,
                        DiagramId = item.DiagramId,
                        NodeId = item.NodeId
                    });
                }

                //同步参与者
                delSql = DBContext.BulkInsertSql(pariticipaints, "t_rs_schedule_synergy");
                // Inserts run after all the deletes above, so the rebuilt rows are not removed
                // again within this batch.
                DBContext.SqlDapper.ExecuteCommand(delSql);

                //同步日程与节点
                delSql = DBContext.BulkInsertSql(scheduleCharts, "t_rs_schedule_chart");
                DBContext.SqlDapper.ExecuteCommand(delSql);


                //同步日程附件文件
                delSql = DBContext.BulkInsertSql(newFiles, "t_rs_file");
                DBContext.SqlDapper.ExecuteCommand(delSql);

                // Undoes the earlier soft-delete for files the DTOs still reference.
                if (delfiles.Count > 0)
                {
                    DBContext.SqlDapper.ExecuteCommand("update t_rs_file set IsDeleted = 0 Where Id in @Ids", new
                    {
                        Ids = delfiles.Select(a => a.Id)
                    });

                }

                //同步日程附件文件附件
                delSql = DBContext.BulkInsertSql(newFileAttachs, "t_rs_system_attach");
                DBContext.SqlDapper.ExecuteCommand(delSql);

                // Each link is updated separately because owner fields may differ per link.
                if (delFileAttachs.Count > 0)
                {
                    foreach (var item in delFileAttachs)
                    {
                        // Restores the link and writes its owner fields; null owner values are
                        // sent as empty strings.
                        DBContext.SqlDapper.ExecuteCommand("update t_rs_system_attach set IsDeleted = 0,OWNER_TYPE =@OwnerType,OWNER =@Owner,OWNER2 =@Owner2,OWNER3 =@Owner3 Where Id = @Id", new
                        {
                            OwnerType = item.Owner_type ?? "",
                            Owner = item.Owner ?? "",
                            Owner2 = item.OWNER2 ?? "",
                            Owner3 = item.OWNER3 ?? "",
                            Id = item.Id ?? ""
                        });
                    }
                }
            }
        }
        /// <summary>
        /// 根据日程ID,删除日程设置
        /// </summary>
        /// <param name="scheduleId"></param>
        public void DeleteSchedule(string scheduleId)
        {
            // Soft delete: only the flag changes, and participant, chart and attachment rows are
            // left as they are.
            string sql = @"update t_rs_schedules
                            SET IsDeleted =@IsDeleted
                            where Id=@Id ";
            DBContext.SqlDapper.ExecuteCommand(sql, new
            {
                Id = scheduleId,
                IsDeleted = true
            });
        }
        /// <summary>
        /// 根据云端日程ID获取日程
        /// </summary>
        /// <param name="cloudScheduleId"></param>
        /// <returns></returns>
        public ScheduleDto GetScheduleDtoByCloudScheduleId(string userId, string cloudScheduleId)
        {
            // Union of schedules the user created a participant link for and schedules where the
            // user is a participant; UNION removes rows found by both halves.
            string sql = @"select a.* from t_rs_schedules a Join  t_rs_schedule_synergy b on a.Id = b.ScheduleId Where a.IsDeleted = 0 And  b.Creator=@UserId And a.CloudScheduleId=@cloudScheduleId
                                                                             Union
                                                                             select a.* from t_rs_schedules a Join  t_rs_schedule_synergy b on a.Id = b.ScheduleId Where a.IsDeleted = 0 And  b.UserId =@UserId And a.CloudScheduleId=@cloudScheduleId";
            // Reads a single schedule row from the union result.
            var model = DBContext.SqlDapper.GetModel<t_rs_schedules>(sql, new { UserId = userId, CloudScheduleId = cloudScheduleId });
            var tempDto = AutoMapperHelper.MapTo<ScheduleDto>(model);
            // Related rows are loaded only when a schedule was found; otherwise the returned value
            // is whatever the mapper gives for the absent row.
            if (tempDto != null)
            {
                var paritcipaints = DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>("select a.* from t_rs_schedule_synergy a where ScheduleId = @ScheduleId", new { ScheduleId = tempDto.Id });
                var scheduleCharts = DBContext.SqlDapper.GetModelList<t_rs_schedule_chart>("select a.* from t_rs_schedule_chart a where ScheduleId = @ScheduleId", new { ScheduleId = tempDto.Id });
                // Participants come from all synergy rows of the schedule; files are not loaded by
                // this method.
                tempDto.Participants = paritcipaints.Where(a => a.ScheduleId == tempDto.Id)?.ToList()?.MapToList<ScheduleParticipantDto>();
                // Only the first chart row is used to fill the diagram ids.
                var nodeRelation = scheduleCharts.FirstOrDefault(a => a.ScheduleId == tempDto.Id);
                if (nodeRelation != null)
                {
                    tempDto.MasterDiagramId = nodeRelation.MasterDiagramId;
                    tempDto.DiagramId = nodeRelation.DiagramId;
                    tempDto.NodeId = nodeRelation.NodeId;
                }
            }
            return tempDto;
        }
        /// <summary>
        /// 根据日程ID获取日程
        /// </summary>
        /// <param name="scheduleId"></param>
        /// <returns></returns>
        public ScheduleDto GetScheduleDtoByScheduleId(string scheduleId)
        {
            // Looks up by local id, ignoring soft-deleted schedules, and fills the same related
            // data as the cloud-id lookup.
            string sql = @"select a.* from t_rs_schedules a where a.Id=@scheduleId and a.IsDeleted = 0";
            var model = DBContext.SqlDapper.GetModel<t_rs_schedules>(sql, new { scheduleId = scheduleId });
            var tempDto = AutoMapperHelper.MapTo<ScheduleDto>(model);
            if (tempDto != null)
            {
                var paritcipaints = DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>("select a.* from t_rs_schedule_synergy a where ScheduleId = @ScheduleId", new { ScheduleId = tempDto.Id });
                var scheduleCharts = DBContext.SqlDapper.GetModelList<t_rs_schedule_chart>("select a.* from t_rs_schedule_chart a where ScheduleId = @ScheduleId", new { ScheduleId = tempDto.Id });
                tempDto.Participants = paritcipaints.Where(a => a.ScheduleId == tempDto.Id)?.ToList()?.MapToList<ScheduleParticipantDto>();
                var nodeRelation = scheduleCharts.FirstOrDefault(a => a.ScheduleId == tempDto.Id);
                if (nodeRelation != null)
                {
                    tempDto.MasterDiagramId = nodeRelation.MasterDiagramId;
                    tempDto.DiagramId = nodeRelation.DiagramId;
                    tempDto.NodeId = nodeRelation.NodeId;
                }
            }
            return tempDto;
        }

        /// <summary>
        /// 根据日程ID集合获取日程
        /// </summary>
        /// <param name="scheduleIds"></param>
        /// <returns></returns>
        public List<ScheduleDto> GetScheduleDtoByScheduleIds(List<string> scheduleIds)
        {
            List<ScheduleDto> resultList = new List<ScheduleDto>();
            // Ids are queried in chunks of 900; e.g. 2000 ids run three queries of 900, 900 and
            // 200, and the results are concatenated in chunk order.
            int step = 900;
            var count = scheduleIds.Count / step + 1;
            for (int i = 0; i < count; i++)
            {
                var clonIds = scheduleIds.Skip(i * step).Take(step).ToList();
                resultList.AddRange(GetResultPart(clonIds));
            }

            // Ids that are missing or soft-deleted simply produce no DTO, so the result can be
            // shorter than the input.
            List<ScheduleDto> GetResultPart(List<string> o)
            {
                string sql = @"select a.* from t_rs_schedules a where a.Id in @scheduleIds and a.IsDeleted = 0";
                var models = DBContext.SqlDapper.GetModelList<t_rs_schedules>(sql, new { scheduleIds = o });
                var dtos = AutoMapperHelper.MapToList<ScheduleDto>(models);
                if (dtos != null)
                {
                    // Participants and charts for the whole chunk are fetched in one query each
                    // and matched per DTO in memory.
                    var paritcipaints = DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>("select a.* from t_rs_schedule_synergy a where ScheduleId in @ScheduleIds",
                         new
                         {
                             ScheduleIds = dtos.Select(t => t.Id),
                         });

                    var scheduleCharts = DBContext.SqlDapper.GetModelList<t_rs_schedule_chart>("select a.* from t_rs_schedule_chart a where ScheduleId in @ScheduleIds",
                      new
                      {
                          ScheduleIds = dtos.Select(t => t.Id),
                      });

                    foreach (var tempDto in dtos)
                    {
                        tempDto.Participants = paritcipaints.Where(a => a.ScheduleId == tempDto.Id)?.ToList()?.MapToList<ScheduleParticipantDto>();
                        var nodeRelation = scheduleCharts.FirstOrDefault(a => a.ScheduleId == tempDto.Id);
                        if (nodeRelation != null)
                        {
                            tempDto.MasterDiagramId = nodeRelation.MasterDiagramId;
                            tempDto.DiagramId = nodeRelation.DiagramId;
                            tempDto.NodeId = nodeRelation.NodeId;
                        }
                    }
                }
                return dtos;
            }
           

            return resultList;
        }

        /// <summary>
        /// 根据日程ID集合获取日程
        /// </summary>
        /// <param name="cloudScheduleIds"></param>
        /// <returns></returns>
        public List<ScheduleDto> GetScheduleDtoByCloudScheduleIds(List<string> cloudScheduleIds)
        {
            List<ScheduleDto> resultList = new List<ScheduleDto>();
            int step = 900;
            // Same chunking as the local-id variant, but the ids matched are CloudScheduleId
            // values.
            var count = cloudScheduleIds.Count / step + 1;
            for (int i = 0; i < count; i++)
            {
                var clonIds = cloudScheduleIds.Skip(i * step).Take(step).ToList();
                resultList.AddRange(GetResultPart(clonIds));
            }

            // The parameter holds cloud schedule ids despite its name; returned DTOs carry their
            // local Id, which is used to load related rows.
            List<ScheduleDto> GetResultPart(List<string> scheduleIds)
            {
                string sql = @"select a.* from t_rs_schedules a where  a.CloudScheduleId in @cloudScheduleIds and a.IsDeleted = 0";
                var models = DBContext.SqlDapper.GetModelList<t_rs_schedules>(sql, new { cloudScheduleIds = scheduleIds });
                var dtos = AutoMapperHelper.MapToList<ScheduleDto>(models);
                if (dtos != null)
                {
                    var paritcipaints = DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>("select a.* from t_rs_schedule_synergy a where ScheduleId in @ScheduleIds",
                         new
                         {
                             ScheduleIds = dtos.Select(t => t.Id),
                         });

                    var scheduleCharts = DBContext.SqlDapper.GetModelList<t_rs_schedule_chart>("select a.* from t_rs_schedule_chart a where ScheduleId in @ScheduleIds",
                      new
                      {
                          ScheduleIds = dtos.Select(t => t.Id),
                      });

                    foreach (var tempDto in dtos)
                    {
                        tempDto.Participants = paritcipaints.Where(a => a.ScheduleId == tempDto.Id)?.ToList()?.MapToList<ScheduleParticipantDto>();
                        var nodeRelation = scheduleCharts.FirstOrDefault(a => a.ScheduleId == tempDto.Id);
                        if (nodeRelation != null)
                        {
                            tempDto.MasterDiagramId = nodeRelation.MasterDiagramId;
                            tempDto.DiagramId = nodeRelation.DiagramId;
                            tempDto.NodeId = nodeRelation.NodeId;
                        }
                    }
                }
                return dtos;
            }

            return resultList;
        }

        /// <summary>
        /// 获取用户日程列表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<ScheduleDto> GetSchedulesByUserId(string userId)
        {
            List<ScheduleDto> resultList = new List<ScheduleDto>();
            // Same union as the cloud-id lookup but returning all the user's non-deleted
            // schedules.
            var models = DBContext.SqlDapper.GetModelList<t_rs_schedules>(@"select a.* from t_rs_schedules a Join  t_rs_schedule_synergy b on a.Id = b.ScheduleId Where a.IsDeleted = 0 And  b.Creator=@UserId 
                                                                             Union
                                                                             select a.* from t_rs_schedules a Join  t_rs_schedule_synergy b on a.Id = b.ScheduleId Where a.IsDeleted = 0 And  b.UserId =@UserId ", new { UserId = userId });
            // With no schedules, an empty list is returned and no related queries run.
            if (models?.Count > 0)
            {
                resultList.AddRange(AutoMapperHelper.MapToList<ScheduleDto>(models));
                var paritcipaints = DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>("select a.* from t_rs_schedule_synergy a where ScheduleId In @ScheduleIds",
                     new
                     {
                         ScheduleIds = models.Select(a => a.Id),
                     });

                var scheduleCharts = DBContext.SqlDapper.GetModelList<t_rs_schedule_chart>("select a.* from t_rs_schedule_chart a where ScheduleId In @ScheduleIds",
                  new
                  {
                      ScheduleIds = models.Select(a => a.Id),
                  });


                // Attached, non-deleted files keyed by owning schedule id for direct lookup per
                // DTO.
                string firSql = @"   SELECT a.*,b.OWNER as ScheduleId from t_rs_file a Join t_rs_system_attach b On a.Id = b.File_Id Where b.IsDeleted = 0 and  b.OWNER_TYPE ='Schedule' and b.OWNER in @Ids ";
                var scheduleFiles = DBContext.SqlDapper.GetModelList<FileInfoDTO>(firSql, new
                {
                    Ids = resultList.Select(T => T.Id)
                }).GroupBy(T => T.ScheduleId).ToDictionary(K => K.Key, V => V.ToList());

                // Participants grouped per schedule; schedules without any keep whatever
                // Participants the mapper gave them.
                var dic = AutoMapperHelper.MapToList<ScheduleParticipantDto>(paritcipaints).GroupBy(T => T.ScheduleId).ToDictionary(K => K.Key, V => V.ToList());
                foreach (var dto in resultList)
                {
                    if (dic.ContainsKey(dto.Id))
                    {
                        dto.Participants = dic[dto.Id];
                    }
                    var scheduleChart = scheduleCharts.FirstOrDefault(a => a.ScheduleId == dto.Id);
                    if (scheduleChart != null)
                    {
                        dto.MasterDiagramId = scheduleChart.MasterDiagramId;
                        dto.DiagramId = scheduleChart.DiagramId;
                        dto.NodeId = scheduleChart.NodeId;
                    }
                    if (scheduleFiles.ContainsKey(dto.Id))
                    {
                        dto.ScheduleFiles = scheduleFiles[dto.Id];
                        // Each file is stamped with the schedule's NodeId, taken from its chart
                        // link if one exists.
                        dto.ScheduleFiles.ForEach(a => a.NodeId = dto.NodeId);
                    }

                }
            }
            return resultList;
        }

        /// <summary>
        /// 获取需要同步的日程
        /// </summary>
        /// <param name="isSynced"></param>
        /// <param name="localMachineCode"></param>
        /// <returns></returns>
        public List<ScheduleDto> GetSchedules(int isSynced, int isDeleted, string modifier, string localMachineCode = "")
        {
            // The query starts with 1 = 1 so each filter can be appended with And; isSynced or
            // isDeleted values other than 0 and 1 add no filter.
            string sql = "select a.* from t_rs_schedules a Where 1 = 1  ";
            if (isSynced == 0)
            {
                sql += " And IsSynced = 0";
            }
            else if (isSynced == 1)
            {
                sql += " And IsSynced = 1";
            }
            if (isDeleted == 1)
            {
                sql += " And IsDeleted = 1";
            }
            else if (isDeleted == 0)
            {
                sql += " And IsDeleted = 0";
            }

            if (!string.IsNullOrEmpty(modifier))
            {
                // With both values given, either modifier matches, e.g. modifier "u1" and code
                // "m1" select rows modified by u1 or m1.
                sql += !string.IsNullOrEmpty(localMachineCode) ? " And (Modifier = @Modifer Or Modifier = @LocalMachineCode)" : " And Modifier = @Modifer";
            }

            // With only the machine code, rows modified by that machine are selected; with
            // neither, no modifier filter applies.
            if (string.IsNullOrEmpty(modifier) && !string.IsNullOrEmpty(localMachineCode))
            {
                sql += " And Modifier = @LocalMachineCode";
            }

            List<ScheduleDto> dtos = new List<ScheduleDto>();
            // Loads related rows for one chunk of schedule entities and appends the enriched DTOs
            // to dtos.
            void ExeSynch(List<t_rs_schedules> scheduleDtos)
            {
                List<ScheduleDto> otherDtos = new List<ScheduleDto>();
                otherDtos.AddRange(AutoMapperHelper.MapToList<ScheduleDto>(scheduleDtos));

                var paritcipaints = DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>("select a.* from t_rs_schedule_synergy a where ScheduleId In @ScheduleIds",
                     new
                     {
                         ScheduleIds = scheduleDtos.Select(o => o.Id),
                     });
                var scheduleCharts = DBContext.SqlDapper.GetModelList<t_rs_schedule_chart>("select a.* from t_rs_schedule_chart a where ScheduleId In @ScheduleIds",
                   new
                   {
                       ScheduleIds = scheduleDtos.Select(o => o.Id),
                   });

                string firSql = @"   SELECT a.*,b.OWNER as ScheduleId from t_rs_file a Join t_rs_system_attach b On a.Id = b.File_Id Where b.IsDeleted = 0 and b.OWNER_TYPE ='Schedule' and b.OWNER in @Ids ";
                var scheduleFiles = DBContext.SqlDapper.GetModelList<FileInfoDTO>(firSql, new
                {
                    Ids = otherDtos.Select(T => T.Id)
                }).GroupBy(T => T.ScheduleId).ToDictionary(K => K.Key, V => V.ToList());

                var dic = AutoMapperHelper.MapToList<ScheduleParticipantDto>(paritcipaints).GroupBy(T => T.ScheduleId).ToDictionary(K => K.Key, V => V.ToList());
                foreach (var dto in otherDtos)
                {
                    if (dic.ContainsKey(dto.Id))
                    {
                        dto.Participants = dic[dto.Id];
                    }

                    // Unlike GetSchedulesByUserId, Participants and ScheduleFiles are never left
                    // null here, so callers get empty lists instead.
                    if (dto.Participants == null)
                    {
                        dto.Participants = new List<ScheduleParticipantDto>();
                    }

                    var scheduleChart = scheduleCharts.FirstOrDefault(a => a.ScheduleId == dto.Id);
                    if (scheduleChart != null)
                    {
                        dto.MasterDiagramId = scheduleChart.MasterDiagramId;
                        dto.DiagramId = scheduleChart.DiagramId;
                        dto.NodeId = scheduleChart.NodeId;
                    }
                    if (scheduleFiles.ContainsKey(dto.Id))
                    {
                        dto.ScheduleFiles = scheduleFiles[dto.Id];
                        dto.ScheduleFiles.ForEach(a => a.NodeId = dto.NodeId);
                    }
                    if (dto.ScheduleFiles == null)
                    {
                        dto.ScheduleFiles = new List<FileInfoDTO>();
                    }
                }

                dtos.AddRange(otherDtos);
            }

            // The filtered schedules are read in one query; only the related lookups are chunked.
            var models = DBContext.SqlDapper.GetModelList<t_rs_schedules>(sql, new { Modifer = modifier, LocalMachineCode = localMachineCode });
            // Uses lockSchedules, a different lock from SynchSchedule's, so reading here does not
            // wait for a running sync.
            lock (lockSchedules)
            {
                int step = 900;
                // Chunk count follows the same arithmetic as the sync, e.g. 950 rows give 2 chunks
                // of 900 and 50.
                var count = models.Count / step + 1;
                for (int i = 0; i < count; i++)
                {
                    var scheduleDtos = models.Skip(i * step).Take(step).ToList();
                    ExeSynch(scheduleDtos);
                }
            }

            return dtos;
        }
        static object lockSchedules = new object();
        /// <summary>
        /// 根据术语图id删除其下的所有日程
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        public bool DeleteSchedulesByMasterId(string masterId)
        {
            // Soft-deletes every schedule linked through a chart row to the given master diagram;
            // chart and participant rows remain.
            string sql = @"update t_rs_schedules  Set IsDeleted = 1 
                   Where Id In (Select b.ScheduleId From t_rs_schedule_chart b Where b.MasterDiagramId = @MasterId) ";

            return DBContext.SqlDapper.ExecuteCommand(sql, new
            {
                MasterId = masterId
            });
        }
        /// <summary>
        /// 获取日程操作队列
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<ScheduleOperationQueueDto> GetScheduleQueues(string userId, string machineCode)
        {
            // Entries for the user id or the machine code, oldest first, so callers can replay
            // operations in order.
            string sql = "select * from t_rs_schedule_operationqueue  Where UserId =@UserId OR UserId= @MachineCode ORDER BY ModifyTime ASC  ";
            return DBContext.SqlDapper.GetModelList<t_rs_schedule_operationqueue>(sql,
                new
                {
                    UserId = userId,
                    MachineCode = machineCode
                }).MapToList<ScheduleOperationQueueDto>();
        }
        /// <summary>
        /// 插入队列
        /// </summary>
        /// <param name="dto"></param>
        public void AddScheduleQueue(ScheduleOperationQueueDto dto)
        {
            // The DTO is mapped to the table entity and added through the context as one new row.
            var queue = AutoMapperHelper.MapTo<t_rs_schedule_operationqueue>(dto);
            DBContext.Add(queue);
        }
        /// <summary>
        /// 移除队列
        /// </summary>
        /// <param name="id"></param>
        public void RemoveScheduleQueue(string id)
        {
            // A hard delete of one queue entry by its id.
            string sql = @"delete from t_rs_schedule_operationqueue
                            where Id=@Id ";
            DBContext.SqlDapper.ExecuteCommand(sql, new
            {
                Id = id
            });
        }
        /// <summary>
        /// 获取最近4个参与者
        /// </summary>
        /// <returns></returns>
        public List<ScheduleParticipantDto> GetRecentlyParticipants(string userId)
        {
            // Among participants added by this user, excluding the user themself, keeps each
            // UserId's latest CreateTime and returns the four most recent; only UserId is
            // selected, so other fields of the returned DTOs are not loaded.
            string sql = "select a.UserId from (select  UserId,Max(CreateTime) as CreateTime from t_rs_schedule_synergy where  Creator = @UserId And UserId <>@UserId Group By UserId) a Order By a.CreateTime Desc Limit 4 ";
            return DBContext.SqlDapper.GetModelList<t_rs_schedule_synergy>(sql,
                new
                {
                    UserId = userId,
                }).MapToList<ScheduleParticipantDto>();
        }
    }
}
