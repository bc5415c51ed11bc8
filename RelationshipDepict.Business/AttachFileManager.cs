/*
 * Keeps file records and their attachment links in MySQL through one shared database context.
 * AddAttachFile writes a file row and a link row that names its owner, either a schedule or a node
 * of a diagram under a master diagram. The read, delete and sync methods find a master's files
 * through those links. Files count as the same when Md5, SHA1 and Name all match. Removal is
 * either a hard delete or an IsDeleted flag set on both tables, and GetAttachFilesByMasterId
 * decides which links count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Dto;
using System.Data;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered as a singleton, so one instance and its one database context serve every caller.
    /// </summary>
    [IocRegister(typeof(IAttachFileManager), LifeStyle.Singleton, ComponentType = Miverio.IA.Infrastructure.Core.IocComponentType.Component)]
    public class AttachFileManager : IAttachFileManager
    {
        IMysqlDb DBContext;
        public AttachFileManager(IMysqlDb dbContext)
        {
            this.DBContext = dbContext;
        }
        /// <summary>
        /// Upserts the file row keyed by dto.Id, then always inserts a fresh link row with a new
        /// GUID, so calling it twice for one file leaves two links. Returns the caller's id
        /// unchanged.
        /// </summary>
        public string AddAttachFile(FileInfoDTO dto)
        {
            var model = AutoMapperHelper.MapTo<t_rs_file>(dto);
            if (!DBContext.ExistByID<t_rs_file>(dto.Id))
                DBContext.Add(model);
            else
                DBContext.Update(model);
            var modelAttach = new t_rs_system_attach
            {
                Id = Guid.NewGuid().ToString(),
                Create_time = DateTime.Now,
                Creator_id = dto.CreateUserId,
                File_id = dto.Id,
                File_name = dto.Name,
                File_size = dto.Filesize,
                Extension = dto.Extension
            };
            // A non-empty ScheduleId makes the schedule the owner. Otherwise Owner, OWNER2 and
            // OWNER3 hold master, diagram and node, and the queries below filter on exactly these
            // columns.
            if (!string.IsNullOrEmpty(dto.ScheduleId))
            {
                modelAttach.Owner_type = "Schedule";
                modelAttach.Owner = dto.ScheduleId;
            }
            else
            {
                modelAttach.Owner_type = "DiagramNode";
                modelAttach.Owner = dto.MasterDiagramId;
                modelAttach.OWNER2 = dto.DiagramId;
                modelAttach.OWNER3 = dto.NodeId;
            }
            DBContext.Add(modelAttach);
            return dto.Id;
        }

        /// <summary>
        /// Hard-deletes every file linked to a node of the master. The link delete is keyed on
        /// File_Id, so it also removes other links of those files, such as schedule links. Returns
        /// true even when nothing matched.
        /// </summary>
        public bool DeleteAttachFilesByMasterId(string masterDiagramId)
        {
            var sql = "   SELECT a.File_Id from t_rs_system_attach a Where a.OWNER_TYPE ='DiagramNode' and a.OWNER = @MasterId ";
            var list = DBContext.SqlDapper.GetModelList<string>(sql, new { MasterId = masterDiagramId });
            // When no node links exist, both deletes are skipped.
            if (list?.Count > 0)
            {
                list = list.Distinct().ToList();
                sql = "delete from t_rs_system_attach where File_Id in @FileIds";
                DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = list });
                sql = "delete from t_rs_file where Id in @FileIds";
                DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = list });
            }
            return true;
        }

        /// <summary>
        /// Gathers the file ids of the master's node links and of the links owned by its schedules
        /// in t_rs_schedule_chart. It then loads those file rows and maps them to DTOs.
        /// </summary>
        public List<FileInfoDTO> GetAttachFilesByMasterId(string masterDiagramId, bool includeDeleted)
        {
            //根据masterId ，获取附件表和schedule 对应的附件表。
            var sql = string.Empty;
            // includeDeleted only drops the IsDeleted filter on link rows. The file query at 87
            // applies no IsDeleted filter either way.
            if (includeDeleted)
            {
                sql = @"   SELECT a.File_Id from t_rs_system_attach a Where  a.OWNER_TYPE ='DiagramNode' and a.OWNER = @MasterId  
                              Union All
                              SELECT a.File_Id from t_rs_system_attach a Where  a.OWNER_TYPE ='Schedule' and a.OWNER in (Select b.ScheduleId From t_rs_schedule_chart b Where b.MasterDiagramId = @MasterId) ";
            }
            else
            {
                sql = @"   SELECT a.File_Id from t_rs_system_attach a Where  a.OWNER_TYPE ='DiagramNode' and a.OWNER = @MasterId  and a.IsDeleted = 0
                              Union All
                              SELECT a.File_Id from t_rs_system_attach a Where  a.OWNER_TYPE ='Schedule' and a.IsDeleted = 0 and a.OWNER in (Select b.ScheduleId From t_rs_schedule_chart b Where b.MasterDiagramId = @MasterId) ";
            }

            var result = DBContext.SqlDapper.GetModelList<string>(sql, new { MasterId = masterDiagramId });
            sql = @"   SELECT a.* from t_rs_file a Where  a.Id in @Ids";
            // UNION ALL can return one file id twice, for example a file linked to a node and to a
            // schedule, so the ids are de-duplicated before the IN query.
            var list = AutoMapperHelper.MapToList<FileInfoDTO>(DBContext.SqlDapper.GetModelList<t_rs_file>(sql, new { Ids = result?.Distinct() }));
            // Every result is stamped with the requested master id, schedule-owned files included,
            // so callers such as GetFileCanDelete can pass a DTO back with it.
            list.ForEach(a => a.MasterDiagramId = masterDiagramId);
            return list;
        }
        /// <summary>
        /// Narrows the node links to one diagram through OWNER2, but still adds every schedule file
        /// of the whole master. Plain UNION removes duplicate ids in SQL, and Dapper maps rows
        /// straight to FileInfoDTO without AutoMapper.
        /// </summary>
        public List<FileInfoDTO> GetAttachFilesByDiagramId(string masterDiagramId, string diagramId)
        {
            var sql = @"   SELECT a.File_Id from t_rs_system_attach a Where a.IsDeleted = 0 and a.OWNER_TYPE ='DiagramNode' and a.OWNER = @MasterId  and a.OWNER2 = @DiagramId 
                              Union SELECT a.File_Id from t_rs_system_attach a Where a.IsDeleted = 0 and a.OWNER_TYPE ='Schedule' and a.OWNER in (Select b.ScheduleId From t_rs_schedule_chart b Where b.MasterDiagramId = @MasterId)   ";

            var result = DBContext.SqlDapper.GetModelList<string>(sql, new { MasterId = masterDiagramId, DiagramId = diagramId });
            sql = @"   SELECT a.* from t_rs_file a Where a.Id in @Ids ";
            var list = DBContext.SqlDapper.GetModelList<FileInfoDTO>(sql, new { Ids = result });
            return list;
        }

        /// <summary>
        /// Sets IsDeleted to 1 when removing and 0 when restoring, first on the file row and then
        /// on the single link that matches the DTO's owner. The link update's result is returned.
        /// </summary>
        public bool UpdateNodeAttachFileState(FileInfoDTO dto, bool isRemoved)
        {
            var val = 0;
            if (isRemoved)
                val = 1;
            var sql = @"   update t_rs_file set IsDeleted =  @State  Where Id = @FileId";
            DBContext.SqlDapper.ExecuteCommand(sql, new { FileId = dto.Id, State = val });
            if (!string.IsNullOrEmpty(dto.ScheduleId))
            {
                sql = @" update  t_rs_system_attach  set IsDeleted = @State  Where OWNER_TYPE = 'Schedule'  and OWNER = @ScheduleId and File_Id =@FileId";
                return DBContext.SqlDapper.ExecuteCommand(sql, new { FileId = dto.Id, ScheduleId = dto.ScheduleId, State = val });
            }
            else
            {
                // A node link is matched by master (OWNER) and node (OWNER3). The diagram column
                // OWNER2 plays no part in the match.
                sql = @"  update  t_rs_system_attach  set IsDeleted = @State Where OWNER_TYPE ='DiagramNode'
                                   and File_Id =@FileId and OWNER = @MasterId   and OWNER3 =@NodeId";
                return DBContext.SqlDapper.ExecuteCommand(sql, new { FileId = dto.Id, State = val, MasterId = dto.MasterDiagramId, DiagramId = dto.DiagramId, NodeId = dto.NodeId });
            }
        }

        /// <summary>
        /// Removes the links first, then the file row. The result of the file-row delete is
        /// returned.
        /// </summary>
        public bool DeleteAttachFile(string fileId)
        {
            var sql = @"   delete from t_rs_system_attach Where File_Id = @FileId ";
            DBContext.SqlDapper.ExecuteCommand(sql, new { FileId = fileId });
            sql = @"   delete from t_rs_file  Where Id = @FileId";
            return DBContext.SqlDapper.ExecuteCommand(sql, new { FileId = fileId });
        }

        /// <summary>
        /// Matches files by Md5, SHA1 and Name among the master's non-deleted links, so every
        /// duplicate copy is removed together, either physically or through the IsDeleted flag.
        /// Returns true when nothing matched.
        /// </summary>
        public bool DeleteFileFromFileListManage(string masterId, FileInfoDTO file, bool isLogicalDelete)
        {
            var list = GetAttachFilesByMasterId(masterId, false).Where(a => a.Md5 == file.Md5 && a.SHA1 == file.SHA1 && a.Name == file.Name);
            if (list != null && list.Count() > 0)
            {
                if (!isLogicalDelete)
                {
                    var sql = @"   delete from t_rs_system_attach Where File_Id in @FileIds ";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = list.Select(a => a.Id) });
                    sql = @"   delete from  t_rs_file Where Id in @FileIds";
                    return DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = list.Select(a => a.Id) });
                }
                else
                {
                    var sql = @"   update t_rs_system_attach set IsDeleted = 1 Where File_Id in @FileIds ";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = list.Select(a => a.Id) });
                    sql = @"   update t_rs_file set IsDeleted = 1 Where Id in @FileIds";
                    return DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = list.Select(a => a.Id) });
                }
            }
            return true;
        }

        public FileInfoDTO GetAttachFileByCloudIdAndName(string cloudFileId, string fileName)
        {
            var sql = @"   select * from t_rs_file Where CloudFileId = @CloudFileId And Name =@FileName";
            var model = DBContext.SqlDapper.GetModel<FileInfoDTO>(sql, new { CloudFileId = cloudFileId, FileName = fileName });
            return model;
        }
        /// <summary>
        /// True only when exactly one live attachment of the master has this content and name. For
        /// example, the same document on two nodes gives a count of 2 and so false.
        /// </summary>
        public bool GetFileCanDelete(FileInfoDTO file)
        {
            var lstFile = GetAttachFilesByMasterId(file.MasterDiagramId, false);
            var list = lstFile.Where(a => a.Md5 == file.Md5 && a.SHA1 == file.SHA1 && a.Name == file.Name);
            return list.Count() == 1;
        }

        /// <summary>
        /// Writes back only the cloud id, path and uploader fields. Other columns of the file row
        /// stay as they are.
        /// </summary>
        public bool UpdateAttachFile(FileInfoDTO dto)
        {
            var sql = @"   update t_rs_file set CloudFileId =@CloudFileId ,Filepath =@Filepath,UploadUserId =@UploadUserId,Uploadtime =@Uploadtime   Where Id = @FileId";
            var res = DBContext.SqlDapper.ExecuteCommand(sql, new { FileId = dto.Id, CloudFileId = dto.CloudFileId, Filepath = dto.Filepath, UploadUserId = dto.UploadUserId, Uploadtime = dto.Uploadtime });
            return res;
        }

        public List<FileInfoDTO> GetAttachFilesByIds(List<string> fileIds)
        {
            var sql = @"   select * from t_rs_file  Where Id in @FileIds";
            var list = DBContext.SqlDapper.GetModelList<t_rs_file>(sql, new { FileIds = fileIds });
            // A null list from the query is returned as null rather than as an empty list.
            if (list == null)
                return null;
            return AutoMapperHelper.MapToList<FileInfoDTO>(list);
        }

        /// <summary>
        /// Makes the master's live attachments match the chosen list. It compares the two by the
        /// key Md5+SHA1+Name, and returns true if any row changed.
        /// </summary>
        public bool UpdateTargetAttachFiles(string masterId, List<FileInfoDTO> fileDtos)
        {
            //根据用户选择文件清单是0，处理
            var result = false;
            // An empty selection flags every live file of the master deleted. It returns false
            // when the master had none.
            if (fileDtos?.Count == 0)
            {
                var allFileDtos = GetAttachFilesByMasterId(masterId, false);
                if (allFileDtos.Count == 0)
                    return result;
                else
                {
                    //全部删除
                    var sql = @"   update t_rs_system_attach set IsDeleted = 1 Where File_Id in @FileIds ";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = allFileDtos.Select(a => a.Id) });
                    sql = @"   update t_rs_file set IsDeleted = 1 Where Id in @FileIds";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = allFileDtos.Select(a => a.Id) });
                    result = true;
                    return result;
                }
            }
            // Both sides are grouped by the concatenated key. For example, stored {A, B} and
            // chosen {B, C} put A in delFiles and C in undoDelFiles, and B is left alone.
            var allFilesDic = GetAttachFilesByMasterId(masterId, false).GroupBy(a => a.Md5 + a.SHA1 + a.Name).ToDictionary(a => a.Key, a => a.ToList());
            var newFilesDic = fileDtos.GroupBy(a => a.Md5 + a.SHA1 + a.Name).ToDictionary(a => a.Key, a => a.ToList());
            //2，根据2组文件列表，找到再已添加列表里，的文件，但是不在新选择的清单里的，做关系删除。
            var delFiles = allFilesDic.Where(a => !newFilesDic.ContainsKey(a.Key))?.SelectMany(a => a.Value);
            if (delFiles?.Count() > 0)
            {
                //处理删除
                var sql = @"   update t_rs_system_attach set IsDeleted = 1 Where File_Id in @FileIds ";
                DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = delFiles.Select(a => a.Id) });
                sql = @"   update t_rs_file set IsDeleted = 1 Where Id in @FileIds";
                DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = delFiles.Select(a => a.Id) });
                result = true;
            }
            //3，根据2组文件列表，找到之前删除的列表中，但是不在已添加列表中，做关系删除还原。
            var undoDelFiles = newFilesDic.Where(a => !allFilesDic.ContainsKey(a.Key))?.SelectMany(a => a.Value);
            if (undoDelFiles?.Count() > 0)
            {
                // Searches the master's files including deleted ones, then keeps only the first
                // row of each matching key. As a result, one copy per key is restored.
                var delKeyFiles = GetAttachFilesByMasterId(masterId, true).Where(a => undoDelFiles.Any(b => b.Md5 == a.Md5 && b.SHA1 == a.SHA1 && b.Name == a.Name)).GroupBy(a => a.Md5 + a.SHA1 + a.Name)?.Select(a => a.FirstOrDefault());
                if (delKeyFiles != null && delKeyFiles.Count() > 0)
                {
                    var sql = @"   update t_rs_system_attach set IsDeleted = 0 Where File_Id in @FileIds ";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = delKeyFiles.Select(a => a.Id) });
                    sql = @"   update t_rs_file set IsDeleted = 0 Where Id in @FileIds";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { FileIds = delKeyFiles.Select(a => a.Id) });
                    result = true;
                }
            }

            return result;
        }
    }
}
