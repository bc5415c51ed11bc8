/*
 * Stores and reads published versions of diagrams in MySQL: release rows, the chart rows tied to
 * them, download records and node attachments. Each method runs its own SQL through the injected
 * IMysqlDb, and several scope rows to the logged-in user from LoginUserInfo.GetUserId. Releases
 * are linked to charts by DiagramId plus user id, and a release's master comes from
 * MasterDiagramId. The attachment sync soft-deletes everything it touches, then revives or inserts
 * what the payload names, so that order of steps must be kept.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered through IocRegister as the IReleaseManager implementation; all data access goes
    /// through the one IMysqlDb passed to the constructor.
    /// </summary>
    [IocRegister(typeof(IReleaseManager))]
    public class ReleaseManager : IReleaseManager
    {
        IMysqlDb DBContext;
        public ReleaseManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        /// <summary>
        /// Inserts the release as one row; only the version name may be changed before the insert.
        /// </summary>
        public void AddRelease(ThinkingMapRelease mapRelease)
        {
            var model = Miverio.IA.Infrastructure.Core.AutoMapperHelper.MapTo<t_rs_thinkingmaprelease>(mapRelease);
            // A release without a ReleaseUserId gets a generated copy name; otherwise the mapped
            // VersionName is kept.
            if (string.IsNullOrEmpty(model.ReleaseUserId))
            {
                var sql = "SELECT* from t_rs_thinkingmaprelease t where t.MasterDiagramId = @MasterDiagramId and t.ReleaseUserId is null and t.userid=@UserID";

                var list = DBContext.SqlDapper.GetModelList<t_rs_thinkingmaprelease>(sql, new
                {
                    mapRelease.MasterDiagramId,
                    UserID = LoginUserInfo.GetUserId
                });
                // index ends as the highest number found after 副本 among the current user's
                // unassigned releases of this master, or 0 when none has one.
                int index = 0;
                foreach (var item in list)
                {
                    if (Regex.IsMatch(item.VersionName, @".*副本\d*"))
                    {
                        // Groups[1] is the named index group; a bare 副本 yields an empty group,
                        // TryParse fails, and that name is skipped.
                        if (int.TryParse(Regex.Match(item.VersionName, ".*副本(?<index>\\d*)").Groups[1].Value, out var i) && i > index)
                        {
                            index = i;
                        }
                    }
                }
                // Names 副本, 副本2 and 副本5 give index 5 and the name 副本6; with no earlier copies the
                // name is 副本1.
                model.VersionName = $"副本{index + 1}";
            }
            DBContext.Add(model);

        }

        /// <summary>
        /// Returns the id of the chart row that shares the release's DiagramId and UserId, or the
        /// given id when the release or that chart is not found.
        /// </summary>
        public string DeleteRelease(string id)
        {
            var master = DBContext.FindByID<t_rs_thinkingmaprelease>(id);
            var masterId = id;
            if(master != null)
            {
                var sqlQueryMaster = " select *  from t_rs_thinkingchart where DiagramId = @DiagramId and userid =@UserId";
                var masterModle = DBContext.SqlDapper.GetModel<t_rs_thinkingchart>(sqlQueryMaster, new {master.DiagramId,master.UserId });
                if (masterModle != null)
                {
                    masterId = masterModle.Id;
                }
                // The chart rows go first and the release row last, both only when the release
                // exists.
                var sqlDeleteMaster = " DELETE from t_rs_thinkingchart where DiagramId = @DiagramId and userid =@UserId";
                DBContext.SqlDapper.ExecuteCommand(sqlDeleteMaster, new { master.DiagramId, master.UserId });
                DBContext.Delete<t_rs_thinkingmaprelease>(id);

            }
            return masterId;
        }

        /// <summary>
        /// IsOpened is true when the chart's OPENTIME is not an empty string; the filter on c.id
        /// keeps only releases that have a matching chart row.
        /// </summary>
        public ThinkingMapRelease GetMapRelease(string chartId)
        {
            var sql = @"SELECT t.*,  c.OPENTIME <>'' IsOpened  from t_rs_thinkingmaprelease t
                        left join t_rs_thinkingchart c on t.DiagramId=c.DiagramId and t.userid=c.UserId
                        where c.id =@ChartId limit 1";
            var dto = DBContext.SqlDapper.GetModel<ThinkingMapRelease>(sql, new { ChartId = chartId});
            return dto;
        }

        /// <summary>
        /// Lists the current user's releases of a master, newest first; IsOpened compares OPENTIME
        /// with the zero date and Modifytime comes from the chart.
        /// </summary>
        public List<ThinkingMapRelease> GetMapReleases(string masterId)
        {
            var sql = @"SELECT t.*,  c.OPENTIME <>'0001-01-01 00:00:00' IsOpened,c.Modifytime Modifytime  from t_rs_thinkingmaprelease t
                        left join t_rs_thinkingchart c on t.DiagramId=c.DiagramId and t.userid=c.UserId
                        where MasterDiagramId =@masterId and c.userid=@UserId ORDER BY CreateTime desc";
            var list = DBContext.SqlDapper.GetModelList<ThinkingMapRelease>(sql, new { masterId=masterId,UserId= LoginUserInfo.GetUserId});
            return list;
        }

        /// <summary>
        /// Does nothing when the current user has no release for this diagram.
        /// </summary>
        public void SetMapUnRead(string diagramId,int unReadCount)
        {
            var sql = @"SELECT t.*  from t_rs_thinkingmaprelease t
                        left join t_rs_thinkingchart c on t.DiagramId=c.DiagramId and t.userid=c.UserId
                        where c.DiagramId =@DiagramId and c.userid=@UserId  limit 1";
            var map = DBContext.SqlDapper.GetModel<t_rs_thinkingmaprelease>(sql, new { DiagramId = diagramId,UserId=LoginUserInfo.GetUserId});
            if (map != null)
            {
                map.Unread = unReadCount;
                DBContext.Update(map);
            }

        }

        /// <summary>
        /// A chart whose DiagramId has a release row returns that release's MasterDiagramId; a
        /// chart with no release row returns its own DiagramId. The join uses DiagramId only.
        /// </summary>
        public string GetMasterChartId(string chartId)
        {
            var sql = @"SELECT ifnull(r.MasterDiagramId, t.DiagramId) from t_rs_thinkingchart t
                             LEFT JOIN t_rs_thinkingmaprelease r
                             on t.DiagramId = r.DiagramId
                            where t.id =@Id";
            var diagramId = DBContext.SqlDapper.GetValue<string>(sql, new { Id = chartId });
            return diagramId;
        }
        /// <summary>
        /// Same rule as GetMasterChartId for a list of chart ids, returned as id and masterid
        /// pairs.
        /// </summary>
        public List<MapReleaseDic> GetMasterChartIds(List<string> charIds)
        {
            var sql = @"SELECT t.id, ifnull(r.MasterDiagramId, t.DiagramId) as masterid from t_rs_thinkingchart t
                             LEFT JOIN t_rs_thinkingmaprelease r
                             on t.DiagramId = r.DiagramId
                            where t.id in @Id";
            var diagramIds = DBContext.SqlDapper.GetModelList<MapReleaseDic>(sql, new { Id = charIds });
            return diagramIds;
        }
        #region 图下载数据持久化

        /// <summary>
        /// Matches incoming records to the current user's stored ones of this objectType by
        /// ObjectKey.
        /// </summary>
        public void AddOrUpdateDownloadPersistences(List<DownloadPersistenceDto> dtos, sbyte objectType)
        {
            var sql = @"SELECT * FROM  t_rs_downloadpersistence r    where r.UserId=@userId and r.ObjectType = @ObjectType";
            var list = DBContext.SqlDapper.GetModelList<t_rs_downloadpersistence>(sql, new
            {
                userId = LoginUserInfo.GetUserId,
                ObjectType = objectType
            });

            List<t_rs_downloadpersistence> ins = new List<t_rs_downloadpersistence>();
            foreach (var dto in dtos)
            {
                // A match gets CreateTime, Deadline and DownloadUrl overwritten and is saved row
                // by row.
                var model = list.FirstOrDefault(t => t.ObjectKey == dto.ObjectKey);
                if (model != null)
                {
                    model.CreateTime = dto.CreateTime;
                    model.Deadline = dto.Deadline;
                    model.DownloadUrl = dto.DownloadUrl;
                    DBContext.Update(model);
                }
                else
                {
                    // Unmatched records are collected and written in one bulk insert after the
                    // loop.
                    ins.Add(AutoMapperHelper.MapTo<t_rs_downloadpersistence>(dto));
                }
            }
            sql = DBContext.BulkInsertSql<t_rs_downloadpersistence>(ins, "t_rs_downloadpersistence");
            DBContext.SqlDapper.ExecuteCommand(sql);
            sql = @"SELECT * FROM  t_rs_downloadpersistence r ";
            var m = DBContext.SqlDapper.GetModelList<DownloadPersistenceDto>(sql);
        }

        /// <summary>
        /// Returns the current user's records of this type whose Deadline is at or before the given
        /// time.
        /// </summary>
        public List<DownloadPersistenceDto> GetDeadLineDownloadData(sbyte objectType,DateTime deadline)
        {
            List<DownloadPersistenceDto> result = new List<DownloadPersistenceDto>();
            // With no logged-in user nothing is queried and the list is empty.
            if (string.IsNullOrEmpty(LoginUserInfo.GetUserId))
            {
                return result;

            }
            var sql = @"SELECT * FROM  t_rs_downloadpersistence r  where r.UserId=@userId and r.ObjectType = @ObjectType";
            var list = DBContext.SqlDapper.GetModelList<DownloadPersistenceDto>(sql, new 
            {
                userId = LoginUserInfo.GetUserId,
                ObjectType = objectType
            });
            foreach (var item in list)
            {
                // With deadline 12:00, a record due at 12:00 is returned and one due at 12:01 is
                // not.
                if (item.Deadline <= deadline)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes only the current user's rows whose ObjectKey is in the list.
        /// </summary>
        public void DeleteDownloadPersistence(List<string> ObjectKeys)
        {
            var sql = @"delete from t_rs_downloadpersistence  where UserId=@userId and ObjectKey in @ObjectKeys";
            DBContext.SqlDapper.ExecuteCommand(sql, new
            {
                userId = LoginUserInfo.GetUserId,
                ObjectKeys,
            });
            sql = @"SELECT * FROM  t_rs_downloadpersistence r ";
            var m = DBContext.SqlDapper.GetModelList<DownloadPersistenceDto>(sql);
        }
        #endregion

        /// <summary>
        /// Finds the current user's release for a diagram and fills ParentReleaseId in memory; a
        /// draft chart is resolved through its source chart first.
        /// </summary>
        public ThinkingMapRelease GetChartReleaseByDiagramId(string diagramId)
        {
            t_rs_thinkingmaprelease GetRelease(string rdiagramId)
            {
                var srql = "SELECT * from t_rs_thinkingmaprelease t where t.DiagramId = @diagramId and userid=@UserId";
                var release = DBContext.SqlDapper.GetModel<t_rs_thinkingmaprelease>(srql, new { diagramId = rdiagramId, UserId = LoginUserInfo.GetUserId });
                return release;
            }
            var sql = $" SELECT id from t_rs_thinkingchart t where t.DiagramId=@DiagramId and t.userid=@UserId";
            var chartId = DBContext.SqlDapper.GetValue<string>(sql, new { DiagramId = diagramId, UserId = LoginUserInfo.GetUserId });
            // A row in t_rs_thinking_draft marks this chart as a draft and names its source chart.
            sql = "SELECT SourceDiagramId from t_rs_thinking_draft d where d.DraftDiagramId=@chartId";
            var sourceId = DBContext.SqlDapper.GetValue<string>(sql, new { chartId = chartId });
            t_rs_thinkingmaprelease Map;
            // For a draft, the release looked up is the source chart's, not the draft's own.
            if (!string.IsNullOrEmpty(sourceId))
            {
                var mdiagramId = DBContext.FindByID<t_rs_thinkingchart>(sourceId).DiagramId;
                Map = GetRelease(mdiagramId);
                if (Map != null && Map.IsMaster)
                {
                    // ParentReleaseId is set only on the returned object; nothing here writes it
                    // back.
                    Map.ParentReleaseId = Map.DiagramId;
                }
            }
            else
            {
                Map = GetRelease(diagramId);
                // A non-master release takes its parent id from the release of its
                // ParentDiagramId.
                if (Map != null && !Map.IsMaster)
                {
                  var pModel = GetRelease(Map.ParentDiagramId);
                    if (pModel != null)
                    {
                        if (pModel.IsMaster)
                        {
                            Map.ParentReleaseId = pModel.DiagramId;
                        }
                        else
                        {
                            // If the parent is not a master either, the value is the parent's
                            // MasterDiagramId when Map.ParentReleaseId is null and the parent
                            // hangs directly under its master, and the parent's ParentReleaseId
                            // otherwise.
                            Map.ParentReleaseId = (Map.ParentReleaseId == null && pModel.ParentDiagramId == pModel.MasterDiagramId) ? pModel.MasterDiagramId : pModel.ParentReleaseId;
                        }
                    }
                }
            }
            if (Map == null)
            {
                return null;
            }
            return AutoMapperHelper.MapTo<ThinkingMapRelease>(Map);
        }

        /// <summary>
        /// The first argument is matched against the release row's Id column.
        /// </summary>
        public void RemaneReleaseThinkingChart(string ids, string name)
        {
            var sql = "update t_rs_thinkingmaprelease set VersionName=@Name  where Id=@Id";
            DBContext.SqlDapper.ExecuteCommand(sql, new { Name = name, Id = ids });
        }

        /// <summary>
        /// Makes the node attachments of one diagram under a master match fileDtos: entries absent
        /// from the payload end soft-deleted, existing ones are revived and new ones inserted.
        /// </summary>
        public void UpdateReleaseAttachFiles(string masterId, string diagarmId, List<FileInfoDTO> fileDtos)
        {
            // No IsDeleted filter, so soft-deleted attachments are found and reused instead of
            // duplicated.
            var sql = " select * from t_rs_system_attach  Where OWNER_TYPE ='DiagramNode' and OWNER = @MasterId  and OWNER2 = @DiagramId ";
            var attaches = DBContext.SqlDapper.GetModelList<t_rs_system_attach>(sql, new { MasterId = masterId, DiagramId = diagarmId });
            var existFileIds = attaches?.Select(a => a.File_id).ToList();
            if (existFileIds == null)
                existFileIds = new List<string>();
            // Stored and payload file ids are merged so one query returns every file row that may
            // need a state change.
            existFileIds.AddRange(fileDtos.Select(a => a.Id));
            sql = "  select * from  t_rs_file  Where Id In @FileIds ";
            var files = DBContext.SqlDapper.GetModelList<t_rs_file>(sql, new
            { FileIds = existFileIds.Distinct() });
            // Everything touched is soft-deleted first; the revive steps below must run after
            // this, or kept files would stay deleted.
            if (attaches?.Count>0)
            {
                DBContext.SqlDapper.ExecuteCommand($"update t_rs_system_attach set IsDeleted = 1 Where Id in @Ids", new { Ids =attaches.Select(T=>T.Id)} ) ;
            }
            if (existFileIds?.Count > 0)
            {
                DBContext.SqlDapper.ExecuteCommand($"update t_rs_file set IsDeleted = 1 Where Id in @Ids", new { Ids = existFileIds.Distinct() });
            }
            List<t_rs_file> updateFiles = new List<t_rs_file>();           
            List<t_rs_file> insertFiles = new List<t_rs_file>();           
          
            List<t_rs_system_attach> updateAttaches = new List<t_rs_system_attach>();          
            List<t_rs_system_attach> insertAttaches = new List<t_rs_system_attach>();          
            
            foreach (var f in fileDtos)
            {
                var newFile = AutoMapperHelper.MapTo<t_rs_file>(f);
                var oldfile = files.FirstOrDefault(a => a.Id == newFile.Id);
                if (oldfile != null)
                {
                    // For a stored file, path, create time and creator come from the stored row,
                    // not the payload.
                    newFile.Filepath = oldfile.Filepath;
                    newFile.CreateTime = oldfile.CreateTime;
                    newFile.CreateUserId = oldfile.CreateUserId;
                    updateFiles.Add(newFile);
                }
                else
                {
                    insertFiles.Add(newFile);
                }
                // Attachments are matched on file id only, within this master and diagram.
                var oldAttach = attaches.FirstOrDefault(a=>a.File_id == newFile.Id);
                if (oldAttach == null)
                {
                    // A new attachment records the node id in OWNER3 and uses the local clock for
                    // its creation time.
                    t_rs_system_attach newAttach = new t_rs_system_attach
                    {
                        Id = Guid.NewGuid().ToString(),
                        Create_time = DateTime.Now,
                        Creator_id = f.CreateUserId,
                        Modifier_id =f.UploadUserId,
                        Modify_time = f.Uploadtime,
                        Owner_type = "DiagramNode",
                        Owner = masterId,
                        OWNER2 = diagarmId,
                        OWNER3 = f.NodeId,
                        File_id = f.Id,
                        File_name = f.Name,
                        File_size = f.Filesize,
                        Extension = f.Extension
                    };
                    insertAttaches.Add(newAttach);
                }
                else
                {
                    updateAttaches.Add(oldAttach);
                }
             
            }
            // New files and attachments are inserted, then existing ones are revived by setting
            // IsDeleted back to 0.
            sql = DBContext.BulkInsertSql<t_rs_file>(insertFiles, "t_rs_file");
            DBContext.SqlDapper.ExecuteCommand(sql);
            if (updateFiles.Count > 0)
            {
                DBContext.SqlDapper.ExecuteCommand($"update t_rs_file set IsDeleted = 0 Where Id in @Ids", new { Ids = updateFiles.Select(a => a.Id) });
            }
            sql = DBContext.BulkInsertSql<t_rs_system_attach>(insertAttaches, "t_rs_system_attach");
            DBContext.SqlDapper.ExecuteCommand(sql);
            if (updateAttaches.Count > 0)
            {
                DBContext.SqlDapper.ExecuteCommand($"update t_rs_system_attach set IsDeleted = 0 Where Id in @Ids", new { Ids = updateAttaches.Select(a => a.Id) });
            }
        }
    }

}
