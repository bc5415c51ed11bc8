/*
 * Reads and writes mind-map chart rows in t_rs_thinkingchart, keeping them in line with the
 * release table (t_rs_thinkingmaprelease), the collaboration role table (t_rs_synergy_role) and
 * the draft table (t_rs_thinking_draft). Many edits follow one pattern: a collaborative chart is
 * first mapped to its MasterDiagramId through the release table, and the change is then applied to
 * every DiagramId released under that master; a plain chart is changed by row id alone. The
 * current user comes from LoginUserInfo.GetUserId on each call, not from stored state. Release
 * lookups and inserts go through the injected release manager, and role lists come from the
 * synergy manager. Export writes the chart row and two related tables to CSV files in a folder,
 * and import reads the same files back under a new chart id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Security;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered as a singleton, so one instance and its three collaborators serve every caller;
    /// the class keeps no per-user fields and reads the login user on each call.
    /// </summary>
    [IocRegister(typeof(IThinkingChartManager), IocComponentType.Singleton)]
    public class ThinkingChartManager : IThinkingChartManager
    {
        /// <summary>
        /// Used both for entity calls (FindByID, Add, Update, BulkInsertSql) and for raw
        /// parameterised SQL through its SqlDapper member.
        /// </summary>
        private IMysqlDb DBContext;
        /// <summary>
        /// Looks up and adds release records that tie a chart to its master diagram and version.
        /// </summary>
        private IReleaseManager releaseManager;
        /// <summary>
        /// Only used to attach the master's role list when a chart is opened.
        /// </summary>
        private ISynergyManager synergyManager;
        public ThinkingChartManager(IMysqlDb dbContext,
                                   IReleaseManager releaseManager,
                                ISynergyManager synergyManager
                                   )
        {
            this.DBContext = dbContext;
            this.releaseManager = releaseManager;
            this.synergyManager = synergyManager;
        }

        #region IThinkingChart接口

        /// <summary>
        /// For a collaborative chart with a bound user, sets the pin flag on this owner's rows for
        /// every DiagramId released under the same master, so all versions of one master stay
        /// pinned together; otherwise only the row with this id changes. Returns the ExecuteCommand
        /// result.
        /// </summary>
        public bool UpdateIsTopState(string chartId, bool isTop)
        {
            // The result is used without a null check, so chartId must name an existing row.
            var chart = DBContext.FindByID<t_rs_thinkingchart>(chartId);
            string sql;
            if (chart.HasSynergy && !string.IsNullOrEmpty(chart.BindUser) )
            {
                // The inner select finds the master of this chart's DiagramId; the outer select
                // lists every DiagramId released under that master, this chart's own included.
                sql = @"SELECT r.DiagramId from t_rs_thinkingmaprelease r where r.MasterDiagramId=
                                (SELECT t.MasterDiagramId from t_rs_thinkingmaprelease t where t.DiagramId = @DiagramId)";
                var diagramIds = DBContext.SqlDapper.GetModelList<string>(sql, new { chart.DiagramId });
                // The UserId filter leaves other collaborators' copies of the same versions
                // unchanged.
                sql = "update t_rs_thinkingchart set IsTop=@IsTop where DiagramId in @DiagramIds and userid=@UserId";
                return DBContext.SqlDapper.ExecuteCommand(sql, new { IsTop = isTop, DiagramIds = diagramIds , chart.UserId});
            }
            sql = "update t_rs_thinkingchart set IsTop=@IsTop where id=@Id";
            return DBContext.SqlDapper.ExecuteCommand(sql, new { Id = chartId, IsTop = isTop });
        }

        /// <summary>
        /// ids are DiagramIds, not row ids, and the State value is written on matching rows of
        /// every user.
        /// </summary>
        public bool UpdateFileState(List<string> ids, int state)
        {
            string sql = "update t_rs_thinkingchart set State=@State where DiagramId in @Id";
            return DBContext.SqlDapper.ExecuteCommand(sql, new { Id = ids, State = state });
        }
        /// <summary>
        /// Builds the list in two passes: every plain chart, then one entry per collaborative
        /// master the user holds a role in, picking the most recently changed version.
        /// Collaborative entries get Createtime from the master's earliest set release time,
        /// IsNewRelease when none of the user's versions has been opened, and HasUpdate when the
        /// chosen row has never been opened.
        /// </summary>
        public List<ThinkingChartDto> GetAllChartByUserId(string userId)
        {

            var data = new List<ThinkingChartDto>();
            #region 未协同的图表：DiagramId无关系图记录 或者关系图记录的userid=当前用户

            // HasSynergy=0 with a non-null Creatorid selects every plain chart regardless of
            // userId; rows without a Creatorid are drafts (see GetChart) and are left out.
            string sql = @"SELECT  ID, NAME,  SORT, CREATORID, MODIFYERID, ISTOP, STATE, HasSynergy,  PASSWORD, CREATETIME, MODIFYTIME, OPENTIME, Subject, IsRename, MD5, BindUser, UserId, DiagramId 
                        from t_rs_thinkingchart t where t.HasSynergy=0 and t.Creatorid  is not null  ";

            var unCoopList = DBContext.SqlDapper.GetModelList<ThinkingChartDto>(sql, null);
            data.AddRange(unCoopList);
            #endregion 

            #region 协同图表
            #region 协同图表
            //协同库里找到所有的masterdiagramid所有的master图表
            // 先找到角色表中requsetid等于当前id的协同图表（可能有两个版本）
            sql = "SELECT t.MasterDiagramId from t_rs_synergy_role t where t.SynergyUserId=@Userid";
            var synergyMasterIds = DBContext.SqlDapper.GetModelList<string>(sql, new { Userid = userId });

            //协同图表可能有来不同的人的 且masterid与diagramid都不一样  根据masterid 过滤版本关系表里 所有的图表
            //得到release版本关系表里所有的相关版本
            //过滤 得到个人库里存在的图表   筛选出最新版本图表 openTime为mindatetime是新建 更新数据
            //过滤个人库里的图表 得到masterID 该userid的图表 openTime不为0更新 为0是新建的
        
          sql = @"select t.MasterDiagramId, t.DiagramId,c.MODIFYTIME as CREATETIME from  t_rs_thinkingmaprelease t
                                 INNER JOIN t_rs_thinkingchart c on t.DiagramId = c.DiagramId and c.userid=t.userid
                                 INNER join t_rs_synergy_role r on  t.masterdiagramid = r.MasterDiagramId and r.SynergyUserId=@Userid
                                   where t.ReleaseUserId is null  and c.userid=@Userid
                                            ORDER BY c.MODIFYTIME";
            // The three queries share one join: the user's own chart rows for releases of masters
            // where the user holds a role. They differ only in the time aliased as CREATETIME: the
            // chart's MODIFYTIME for releases with no ReleaseUserId (sql), the release's own
            // CREATETIME (sql1) and the chart's OpenTime (sql2). All land in the CreateTime
            // property.
            string sql1 = @"select t.MasterDiagramId, t.DiagramId,t.CREATETIME from  t_rs_thinkingmaprelease t
                                  INNER JOIN t_rs_thinkingchart c on t.DiagramId = c.DiagramId  and c.userid=t.userid
                                  INNER join t_rs_synergy_role r on  t.masterdiagramid = r.MasterDiagramId and r.SynergyUserId=@Userid
                                       where  c.userid=@Userid
                                        ORDER BY t.CREATETIME";
            // OpenTime holds DateTime.MinValue for a version that was never opened, the same
            // convention HasUpdate uses below, so this list shows which versions are still
            // unopened.
            string sql2 = @"select t.MasterDiagramId, t.DiagramId,c.OpenTime as CREATETIME from  t_rs_thinkingmaprelease t
                                        INNER JOIN t_rs_thinkingchart c on t.DiagramId = c.DiagramId   and c.userid=t.userid
                                        INNER join t_rs_synergy_role r on  t.masterdiagramid = r.MasterDiagramId and r.SynergyUserId=@Userid
                                         where c.userid=@Userid
                                        ORDER BY t.CREATETIME";
            var synergyList = DBContext.SqlDapper.GetModelList<t_rs_thinkingmaprelease>(sql, new { Userid = userId });
            var localList = DBContext.SqlDapper.GetModelList<t_rs_thinkingmaprelease>(sql1, new { Userid = userId });
            var unUpdateList = DBContext.SqlDapper.GetModelList<t_rs_thinkingmaprelease>(sql2, new { Userid = userId });
            // Merges modify times and release times, sorts newest first and keeps the first
            // DiagramId per master. Example: master M with D1 released at 10:00 and D2 whose row
            // was modified at 11:00 yields D2.
            var localdiagramIds = synergyList.Concat(localList)
               .OrderByDescending(d => d.CreateTime).GroupBy(d => d.MasterDiagramId).Select(dr => dr.FirstOrDefault().DiagramId).ToList();

            // Per master, takes the earliest entry whose release time is set; a master whose times
            // are all MinValue gives a null element.
            var diagram3 = localList.OrderBy(r => r.CreateTime).GroupBy(r => r.MasterDiagramId)
                .Select(rs => rs.FirstOrDefault(T => T.CreateTime != DateTime.MinValue)).ToList();
            Dictionary<string, DateTime> relationDic = new Dictionary<string, DateTime>();
            if (diagram3 != null)
            {
                // Null elements are dropped first. Each group gives at most one element, so the
                // MasterDiagramId keys are distinct for ToDictionary.
                relationDic=diagram3.Where(t=>t!=null).ToDictionary(K=>K.MasterDiagramId,V=>V.CreateTime);
            }
    


            // Pairs each non-empty master id with the DiagramIds of its versions for this user, so
            // a chart can be traced back to its master by DiagramId.
            List<Tuple<List<string>, string>> diagramstuple = new List<Tuple<List<string>, string>>();
            foreach (var itm in localList.GroupBy(t => t.MasterDiagramId))
            {
                if(!string.IsNullOrEmpty(itm.Key))
                {
                    diagramstuple.Add(new Tuple<List<string>, string>(itm.Select(t => t.DiagramId).ToList(), itm.Key));
                }
            
            }


            #endregion
            // Loads the chosen latest version of each master, limited to rows owned by this user.
            sql = @"SELECT ID, NAME,  SORT, CREATORID, MODIFYERID, ISTOP, STATE, HasSynergy,  PASSWORD, CREATETIME, MODIFYTIME, OPENTIME, Subject, IsRename, MD5, BindUser, UserId, DiagramId 
                from t_rs_thinkingchart t where  t.DiagramId in @Ids and t.userid=@Userid";
            var chartList = DBContext.SqlDapper.GetModelList<ThinkingChartDto>(sql,new { Ids = localdiagramIds, Userid = userId });
            foreach (var item in chartList)
            {
                // Linear search over all masters for each chart; the first master whose version
                // list holds this DiagramId wins.
                var diagramTux= diagramstuple.FirstOrDefault(t => t.Item1.Contains(item.DiagramId));

                if(diagramTux!=null && relationDic.ContainsKey(diagramTux.Item2))
                {
                    // Createtime shown for the entry is when the master was first released to this
                    // user, not when the row was inserted.
                    item.Createtime =relationDic[diagramTux.Item2];
                    var diagram = unUpdateList.Where(t => t.MasterDiagramId == diagramTux.Item2).ToList();
                    if (diagram != null && diagram.Count!=0)
                    {
                        // IsNewRelease is set only when every one of this user's versions of the
                        // master has a MinValue OpenTime. Example: D1 and D2 both unopened gives
                        // true; if D1 was opened once, the flag keeps its default.
                        if(diagram.Where(t=>t.CreateTime==DateTime.MinValue).Count()== diagram.Count())
                        {
                            item.IsNewRelease = true;
                        }
                    }
                }
                //是新的 是未创建过的版本
                item.HasUpdate =item.OpenTime== DateTime.MinValue;
                data.Add(item);
            }
            #endregion
            return data;

        }



        /// <summary>
        /// Picks the version of the master that the current user should open, then loads it the
        /// same way GetOpenChartDto does.
        /// </summary>
        public OpenChartDto GetLatelyOpenChartDto(string masterId)
        {
            var id = GetLatelyUpdateTimeChartId(masterId);
            return GetOpenChartDto(id);

        }
        /// <summary>
        /// Returns the row id to open for a master. With no releases for this user, the master is
        /// treated as a plain chart found by DiagramId. Otherwise the newest release time is
        /// compared with the latest Modifytime among the user's version rows. Example: newest
        /// release at 12:00 and a version modified at 13:00 opens that version; if it was modified
        /// at 11:00, the newest released chart opens instead.
        /// </summary>
        private string GetLatelyUpdateTimeChartId(string masterCharId)
        {
            var sql = @"SELECT * FROM  t_rs_thinkingmaprelease r    where r.MasterDiagramId=@MasterId and r.userId=@UserId";
            var relaeases = DBContext.SqlDapper.GetModelList<t_rs_thinkingmaprelease>(sql, new { MasterId = masterCharId, UserId = LoginUserInfo.GetUserId });
            if (relaeases.Count == 0)
            {
                sql = " SELECT id from t_rs_thinkingchart where DiagramId = @DiagramId";
                // This lookup matches on DiagramId alone, so the first row with that DiagramId is
                // returned for any user.
                return DBContext.SqlDapper.GetValue<string>(sql, new { DiagramId = masterCharId, UserId = LoginUserInfo.GetUserId });
            }
            var diagram = relaeases.OrderByDescending(t => t.CreateTime).FirstOrDefault();
            sql = " SELECT * from t_rs_thinkingchart where DiagramId in @DiagramIds and userid=@UserId ORDER BY Modifytime DESC LIMIT 1";
            // ORDER BY Modifytime DESC LIMIT 1 returns the single most recently edited version row
            // of this user.
            var releasrChart = DBContext.SqlDapper.GetModel<t_rs_thinkingchart>(sql, new { DiagramIds = relaeases.Select(T => T.DiagramId), UserId = LoginUserInfo.GetUserId });
            if (releasrChart.Modifytime >= diagram.CreateTime)
            {
                return releasrChart.Id;
            }
            else
            {
                sql = " SELECT id from t_rs_thinkingchart where DiagramId = @DiagramId and userid=@UserId";
                return DBContext.SqlDapper.GetValue<string>(sql, new { DiagramId = diagram.DiagramId, UserId = LoginUserInfo.GetUserId });
            }

        }


        /// <summary>
        /// Loads only the fields needed to open a chart, and returns null when no row has this id.
        /// MasterId defaults to the chart's own DiagramId; when a release exists, it becomes the
        /// release's master and that master's roles are attached.
        /// </summary>
        public OpenChartDto GetOpenChartDto(string chartId)
        {
            OpenChartDto chart = null;
            var sql = @" SELECT id,DiagramId,Name,HasSynergy,BindUser,Password
                           from t_rs_thinkingchart where id = @Id";
            chart = DBContext.SqlDapper.GetModel<OpenChartDto>(sql, new { Id = chartId });
            if (chart == null)
            {
                return chart;
            }
            chart.MasterId = chart.DiagramId;
            // The release is looked up by row id here, as in UpdateChart and GetChartTabName.
            chart.MapRelease = releaseManager.GetMapRelease(chartId);
            if (chart.MapRelease != null)
            {
                chart.MasterId = chart.MapRelease.MasterDiagramId;
                chart.Roles = synergyManager.GetSynergyRole(chart.MapRelease.MasterDiagramId);
            }

            return chart;

        }
        /// <summary>
        /// Returns name, thumbnail and modify time for the given row ids. A null or empty list
        /// gives null, not an empty list, so callers must test for null.
        /// </summary>
        public List<ThinkingChartDto> GetThinkingChartImages(List<string> chartIds)
        {
            if (chartIds == null || chartIds.Count == 0)
            {
                return null;
            }
            var images = new List<ThinkingChartDto>();
            var sql = @"SELECT ID, NAME, Thumbnail ,Modifytime
                from t_rs_thinkingchart t where t.ID in @Ids ";
            return DBContext.SqlDapper.GetModelList<ThinkingChartDto>(sql, new { Ids = chartIds });

        }
        /// <summary>
        /// Builds one schedule entry per master id. Plain charts match by DiagramId, and
        /// collaborative versions match through the current user's release rows. Per master, the
        /// most recently modified row is kept, and pinned entries are sorted first.
        /// </summary>
        public List<ScheduleTargetDto> GetScheduleTargets(List<string> masterIds)
        {
            // Runs both queries for one page of ids and concatenates the rows; a master can appear
            // in both results and is merged later by the GroupBy.
            List<ScheduleTargetDto> GetData(List<string> ids)
            {
                List<ScheduleTargetDto> retData = new List<ScheduleTargetDto>();

                // Plain charts count when they have no bound user or are bound to the current
                // user.
                var sql = @"SELECT t.DiagramId as masterid,
                                t.NAME,
                                t.ISTOP,
                                t.STATE as isEnd,
                                t.HasSynergy as issync,
                                t.ModifyTime
                                from t_rs_thinkingchart t 
                                where t.HasSynergy=0 and t.CreatorId is not null and (t.BindUser is null OR BindUser = @UserId) and DiagramId in @DiagramIds";
                var list = DBContext.SqlDapper.GetModelList<ScheduleTargetDto>(sql, new { DiagramIds = ids, UserId = LoginUserInfo.GetUserId });
                retData.AddRange(list);

                // The WHERE clause tests columns of r, so only charts that have a release row for
                // the current user come back, as with an inner join.
                sql = @"SELECT  r.MasterDiagramId as masterid,
                                t.NAME,
                                t.ISTOP,
                                t.STATE as isEnd,
                                t.HasSynergy as issync,
                                t.ModifyTime
                                 FROM t_rs_thinkingchart t
                                left join t_rs_thinkingmaprelease r
                                on t.DiagramId=r.DiagramId  
                                where r.MasterDiagramId in @MasterDiagramIds and r.UserId = @UserId";

                var list1 = DBContext.SqlDapper.GetModelList<ScheduleTargetDto>(sql, new { MasterDiagramIds = ids, UserId = LoginUserInfo.GetUserId });
                retData.AddRange(list1);
                return retData;
            }

            List<ScheduleTargetDto> data = new List<ScheduleTargetDto>();
            // Ids are sent in pages of at most 900, so no single IN list is longer than that.
            int pageSize = 900;
            // Example: 1,950 ids give total 3, with pages of 900, 900 and 150. masterIds must not
            // be null.
            int total = masterIds.Count / pageSize + 1;
            for (int i = 0; i < total; i++)
            {
                List<string> ids = masterIds.Skip(i * pageSize).Take(pageSize).ToList();
                data.AddRange(GetData(ids));
            }
            // Within each MasterId, the newest ModifyTime wins; OrderByDescending is stable, so
            // entries with equal IsTop keep their group order.
            return data.GroupBy(T => T.MasterId).Select(t => t.OrderByDescending(T => T.ModifyTime).FirstOrDefault()).OrderByDescending(T => T.IsTop).ToList();
        }

        /// <summary>
        /// Mirrors UpdateIsTopState: a bound collaborative chart renames every version under its
        /// master, for all users since no userid filter is applied; otherwise only this row.
        /// IsRename=1 stops UpdateChart from later replacing the name with the subject.
        /// </summary>
        public void RemaneChart(string chartId, string name)
        {
            var chart = DBContext.FindByID<t_rs_thinkingchart>(chartId);
            string sql;
            if (chart.HasSynergy && !string.IsNullOrEmpty(chart.BindUser))
            {
                sql = @"SELECT r.DiagramId from t_rs_thinkingmaprelease r where r.MasterDiagramId=
                                (SELECT t.MasterDiagramId from t_rs_thinkingmaprelease t where t.DiagramId = @DiagramId)";
                var diagramIds = DBContext.SqlDapper.GetModelList<string>(sql, new { chart.DiagramId });
                sql = "update t_rs_thinkingchart set Name=@Name ,IsRename=1 where DiagramId in @Ids";
                DBContext.SqlDapper.ExecuteCommand(sql, new { Name = name, Ids = diagramIds });
                return;

            }
            sql = "update t_rs_thinkingchart set Name=@Name ,IsRename=1 where Id = @Id";
            DBContext.SqlDapper.ExecuteCommand(sql, new { Name = name, Id = chartId });
        }
        /// <summary>
        /// Renames every chart whose DiagramId has a release row under the master, for all users;
        /// the master's own row changes only if its DiagramId also appears in a release row.
        /// Returns the ExecuteCommand result.
        /// </summary>
        public bool ReNameChartByMasterDiagramId(string masterdiagramId, string name)
        {
            string sql;
            sql = @"SELECT DiagramId from t_rs_thinkingmaprelease t where t.MasterDiagramId = @MasterDiagramId";
            List<string> ids = DBContext.SqlDapper.GetModelList<string>(sql, new { MasterDiagramId = masterdiagramId });
            sql = "update t_rs_thinkingchart set Name=@Name ,IsRename=1 where DiagramId in @Ids";
            return DBContext.SqlDapper.ExecuteCommand(sql, new { Name = name, Ids = ids });

        }
        /// <summary>
        /// Runs four deletes in one batch: the master row when it is not collaborative, the current
        /// user's rows for every version, the user's release rows for the master, and the user's
        /// drafts keyed by those version ids. The version ids are read first because the third
        /// statement removes the release rows they come from.
        /// </summary>
        public void DeleteMasterChart(string masterId)
        {
            string sql;
            sql = @"SELECT DiagramId FROM t_rs_thinkingmaprelease where MasterDiagramId=@MasterDiagramId";
            List<string> ids = DBContext.SqlDapper.GetModelList<string>(sql, new { MasterDiagramId = masterId });
            sql = @" 
            delete from t_rs_thinkingchart where DiagramId= @Id and HasSynergy =0;
            delete from t_rs_thinkingchart where DiagramId in @charts and userid=@UserID;
            delete from t_rs_thinkingmaprelease where MasterDiagramId=@DiagramId and userid=@UserID;
            delete from t_rs_thinking_draft where DraftDiagramId in @charts and userid=@UserID";
            DBContext.SqlDapper.ExecuteCommand(sql, new { Id = masterId, charts = ids, DiagramId = masterId, UserID = LoginUserInfo.GetUserId });
        }

        /// <summary>
        /// 新建不保存 创建一个图表工程（主图、式样图、键图）
        /// </summary>
        /// <param name="info"></param>
        public void AddChart(ThinkingChartDto info)
        {
            // AutoMapper copies matching properties first; the assignments below then set creator
            // and modifier (both from Creatorid), times and DiagramId, and force Sort to 0.
            var chart = AutoMapperHelper.MapTo<t_rs_thinkingchart>(info);
            chart.Creatorid = info.Creatorid;
            chart.Modifyerid = info.Creatorid;
            chart.OpenTime = info.OpenTime;
            chart.Sort = 0;
            chart.Createtime = info.Createtime;
            chart.Modifytime = info.Modifytime;
            chart.DiagramId = info.DiagramId;
            // A default DateTime means no time was supplied, so the current local time is used.
            if (chart.Createtime == DateTime.MinValue)
            {
                chart.Createtime = DateTime.Now;
            }
            if (chart.Modifytime == DateTime.MinValue)
            {
                chart.Modifytime = DateTime.Now;
            }

            DBContext.Add(chart);
        }

        /// <summary>
        /// 修改思维导图保存功能
        /// 1当图表从未保存过 转化到已保存的过程
        /// 2自动生成 缩略图
        /// </summary>
        /// <param name="info"></param>
        public void UpdateChart(ThinkingChartDto info)
        {
            // An unknown row id returns without any change.
            var chart = DBContext.FindByID<t_rs_thinkingchart>(info.Id);
            if (chart == null)
            {
                return;
            }
            // Yields the SynergyUserId holding role 10 on this chart as master, but only when at
            // least one role above 10 also exists on it; otherwise the value is null. It fills
            // BindUser and UserId below only when both the stored row and info leave them empty.
            string sql = @"select r.SynergyUserId from t_rs_thinkingchart t 
                                     INNER JOIN t_rs_synergy_role r
                                    on t.DiagramId = r.MasterDiagramId 
                        WHERE r.Role = 10  and t.id = @Id and (
	                    SELECT COUNT(*) from t_rs_thinkingchart t
	                    inner join t_rs_synergy_role r on t.DiagramId = r.MasterDiagramId
	                    where  t.id=@Id and r.Role>10
	                    ) >=1";
            var masterUserId = DBContext.SqlDapper.GetValue<string>(sql, new { Id = info.Id });

            chart.Diagramdata = info.DiagramData;
            chart.Thumbnail = info.Thumbnail;
            // A name the user set explicitly (IsRename) is kept; otherwise the name follows a
            // non-empty subject, and the caller's IsRename is copied.
            if (!chart.IsRename && !string.IsNullOrEmpty(info.Subject))
            {
                chart.Name = info.Subject;
                chart.IsRename = info.IsRename;
            }
            chart.Subject = info.Subject;
            chart.Modifytime = info.Modifytime;
            chart.Modifyerid = info.Modifyerid;
            chart.Createtime = info.Createtime;
            chart.Creatorid = info.Creatorid;
            // MD5 is cleared on every save; ExportChart and ImportChart set it to the hash of the
            // CSV file they handle.
            chart.MD5 = string.Empty;
            chart.OpenTime = info.OpenTime;
            // A save can switch HasSynergy on but never off. BindUser and UserId are likewise
            // filled only while they are empty.
            if (!chart.HasSynergy)
            {
                chart.HasSynergy = info.HasSynergy;
            }
            if (string.IsNullOrEmpty(chart.BindUser))
            {
                chart.BindUser = string.IsNullOrEmpty(info.BindUser) ? masterUserId : info.BindUser;
            }
            if (string.IsNullOrEmpty(chart.UserId))
            {
                chart.UserId = string.IsNullOrEmpty(info.UserId) ? masterUserId : info.UserId;
            }
            DBContext.Update(chart);
            // For a collaborative chart saved from a draft, a release is created if this chart has
            // none yet, copying master, versions and master name from the source chart's release
            // and recording the source as parent. The draft link is then deleted, so later saves
            // skip this block.
            if (chart.HasSynergy)
            {
                sql = @"SELECT SourceDiagramId from t_rs_thinking_draft d where d.DraftDiagramId=@DraftDiagramId";
                var sourceDiagramId = DBContext.SqlDapper.GetValue<string>(sql, new { DraftDiagramId = chart.Id });
                if (!string.IsNullOrEmpty(sourceDiagramId))
                {
                    if (releaseManager.GetMapRelease(chart.Id) == null)
                    {
                        //生成对应 版本清单  
                        var releaseSource = releaseManager.GetMapRelease(sourceDiagramId);
                        if (releaseSource != null)
                        {
                            var release = new ThinkingMapRelease();
                            // The new release gets a fresh GUID, and its CreateTime is the modify
                            // time of this save.
                            release.Id = Guid.NewGuid().ToString();
                            release.CreateTime = info.Modifytime;
                            release.DiagramId = chart.DiagramId;
                            release.MasterDiagramId = releaseSource.MasterDiagramId;
                            release.Versions = releaseSource.Versions;
                            release.MasterName = releaseSource.MasterName;
                            release.ParentDiagramId = releaseSource.DiagramId;
                            release.ParentReleaseId = releaseSource.ParentReleaseId;
                            release.UserId = info.UserId;
                            releaseManager.AddRelease(release);
                        }
                    }

                    sql = @"delete from t_rs_thinking_draft where DraftDiagramId=@DraftDiagramId";
                    DBContext.SqlDapper.ExecuteCommand(sql, new { DraftDiagramId = chart.Id });
                }

            }
        }
        /// <summary>
        /// 首次使用不做处理 更新修改打开时间
        /// </summary>
        /// <param name="chartId"></param>
        public bool UpdateOpenTime(string chartId)
        {
            // Stamps the current time as Opentime on this row. When the chart has a master, the
            // DiagramId of that master's newest IsMaster release is also stamped on the current
            // user's row. The returned flag comes from the last update that ran.
            string masterChartId = releaseManager.GetMasterChartId(chartId);
            var sql = "update t_rs_thinkingchart set Opentime=@Opentime where  Id=@Id";
            var flag = DBContext.SqlDapper.ExecuteCommand(sql, new { Opentime = DateTime.Now, Id = chartId });
            if (masterChartId != null)
            {
                sql = @"update t_rs_thinkingchart set Opentime = @Opentime where DiagramId in
                (select DiagramId from t_rs_thinkingmaprelease
                    where MasterDiagramId = @MasterId and IsMaster = 1 ORDER by CreateTime desc  LIMIT 1)
                and userid = @UserId";
                flag = DBContext.SqlDapper.ExecuteCommand(sql, new { Opentime = DateTime.Now, MasterId = masterChartId, UserId = LoginUserInfo.GetUserId });
            }
            return flag;
        }
        /// <summary>
        /// Replaces the stored thumbnail bytes of the row with this id.
        /// </summary>
        public void UpdateThumbnail(string chartId, Byte[] imgByte)
        {
            var sql = "update t_rs_thinkingchart set THUMBNAIL=@imgByte where Id=@Id";
            DBContext.SqlDapper.ExecuteCommand(sql, new { imgByte = imgByte, Id = chartId });

        }

        /// <summary>
        /// Deleting first keeps at most one draft record per DraftDiagramId.
        /// </summary>
        public void AddDraftChart(ThinkingDraft draft)
        {
            var sql = @"delete from t_rs_thinking_draft where DraftDiagramId=@DraftDiagramId";
            DBContext.SqlDapper.ExecuteCommand(sql, new { DraftDiagramId = draft.DraftDiagramId });
            DBContext.Add(AutoMapperHelper.MapTo<t_rs_thinking_draft>(draft));
        }
        /// <summary>
        /// Looks up by the source chart id, unlike AddDraftChart and UpdateChart, which key drafts
        /// by DraftDiagramId.
        /// </summary>
        public ThinkingDraft GetThinkingDraft(string chartId)
        {
            var sql = "select * from t_rs_thinking_draft where SourceDiagramId=@SourceDiagramId";
            return DBContext.SqlDapper.GetModel<ThinkingDraft>(sql, new { SourceDiagramId = chartId });
        }
        /// <summary>
        /// Tab names are tried in order: the chart's own release VersionName, then the VersionName
        /// of the release of the chart a draft was taken from, then the row's Name. The result is
        /// null when the row does not exist.
        /// </summary>
        public string GetChartTabName(string chartId)
        {
            //优先显示MapRelease中的名称
            var release = releaseManager.GetMapRelease(chartId);
            if (release != null)
            {
                return release.VersionName;
            }
            //草稿箱中的
            var sql = "SELECT SourceDiagramId from t_rs_thinking_draft d where d.DraftDiagramId=@DraftDiagramId";
            var sourceDiagramId = DBContext.SqlDapper.GetValue<string>(sql, new { DraftDiagramId = chartId });
            if (!string.IsNullOrEmpty(sourceDiagramId))
            {
                release = releaseManager.GetMapRelease(sourceDiagramId);
                if (release != null)
                {
                    return release.VersionName;
                }
            }
            return DBContext.FindByID<t_rs_thinkingchart>(chartId)?.Name;
        }

        /// <summary>
        /// Matches charts released under the master or whose DiagramId is the master itself; LIMIT
        /// 1 has no ORDER BY, so the database decides which name is returned when several match.
        /// </summary>
        public string GetMasterName(string masterId)
        {

            string sql1 = @"select a.NAME from t_rs_thinkingchart a
                    left JOIN t_rs_thinkingmaprelease b on a.DiagramId= b.DiagramId
                    where  b.MasterDiagramId=@ID or a.DiagramId=@ID LIMIT 1";
            return DBContext.SqlDapper.GetValue<string>(sql1, new { ID = masterId });


        }
        /// <summary>
        /// Maps the row to a dto, adds the tab name, and sets DiagramType. A row with no Creatorid
        /// is a draft, marked HasChangedToRelease unless its source release is a non-master with a
        /// non-empty ReleaseUserId. A collaborative row is a draft when it has no draft link, 协作版本
        /// when its source release is not a master, and otherwise 最新主版本 or 更新主版本. Plain rows keep
        /// the mapped DiagramType.
        /// </summary>
        public ThinkingChartDto GetChart(string chartId)
        {
            var chart = DBContext.FindByID<t_rs_thinkingchart>(chartId);
            var data = AutoMapperHelper.MapTo<ThinkingChartDto>(chart);
            if (data != null)
            {
                data.DisplayTabName = GetChartTabName(chartId);
            }

            if (chart != null && string.IsNullOrEmpty(chart.Creatorid))
            {
                data.HasChangedToRelease = true;
                data.DiagramType = DiagramTypes.草稿;
                if (data.HasSynergy)
                {
                    string sql = @"SELECT SourceDiagramId from t_rs_thinking_draft d where d.DraftDiagramId=@DraftDiagramId";
                    var sourceDiagramId = DBContext.SqlDapper.GetValue<string>(sql, new { DraftDiagramId = data.Id });
                    if (sourceDiagramId != "")
                    {
                        var mp= releaseManager.GetMapRelease(sourceDiagramId);
                        // A draft taken from a collaborator's non-master version that has a
                        // release user is not counted as changed to a release.
                        if (mp!=null&&  !mp.IsMaster && mp.ReleaseUserId!="")
                        {
                            data.HasChangedToRelease = false;
                        }
                    }
                }
                return data;

            }

            //判断是否是当前计算机人员创建自己的图表，还是新生成的草稿，还是已发行的图表，还是下级图表不用校验
            if (data != null && data.HasSynergy)
            {
                string sql = @"SELECT SourceDiagramId from t_rs_thinking_draft d where d.DraftDiagramId=@DraftDiagramId";
                var sourceDiagramId = DBContext.SqlDapper.GetValue<string>(sql, new { DraftDiagramId = data.Id });
                // A collaborative chart with no draft record is reported as 草稿.
                if (sourceDiagramId == null)
                {
                    //草稿图 协同中 为空
                    data.DiagramType = DiagramTypes.草稿;
                    return data;
                }
                var release = releaseManager.GetMapRelease(sourceDiagramId);
                if (release != null)
                {
                    if (!release.IsMaster)
                    {
                        //正常图
                        data.DiagramType = DiagramTypes.协作版本;
                    }
                    else
                    {
                        // The query reads one value, the DiagramId of the newest master release,
                        // and compares it with this row's Id; a match marks the latest master
                        // version, anything else an updated one.
                        sql = @" SELECT DiagramId from t_rs_thinkingmaprelease t where t.IsMaster = 1 and MasterDiagramId=@MasterDiagramId order by t.CreateTime desc";//“主”中最大createtime的id
                        var MaxDiagramid = DBContext.SqlDapper.GetValue<string>(sql, new { MasterDiagramId = release.MasterDiagramId });
                        data.DiagramType = MaxDiagramid == data.Id ? DiagramTypes.最新主版本 : DiagramTypes.更新主版本;
                    }
                }
            }
            return data;
        }
        /// <summary>
        /// Maps a DiagramId to a row id: collaborative rows must belong to the current user, while
        /// plain rows match for any user.
        /// </summary>
        public string GetChartId(string diagramId)
        {

            var sql1 = @" SELECT id from t_rs_thinkingchart t where t.DiagramId=@DiagramId and( (t.HasSynergy=1 and t.userid=@UserId) or t.HasSynergy=0)";
            return DBContext.SqlDapper.GetValue<string>(sql1, new { DiagramId = diagramId, UserId = LoginUserInfo.GetUserId });

        }
        /// <summary>
        /// Gives every plain chart without a creator the supplied machine code; afterwards GetChart
        /// no longer treats those rows as drafts.
        /// </summary>
        public void UpdateThinkingChartCreatorid(string machineCode)
        {
            string sql = @"update t_rs_thinkingchart set CREATORID=@CREATORID where HasSynergy=0 and CREATORID is null ";
            DBContext.SqlDapper.ExecuteCommand(sql, new { CREATORID = machineCode });
        }


        /// <summary>
        /// 检查图表表的某个字段是否存在
        /// </summary>
        /// <param name="columnName">字段名</param>
        public bool CheckColumnExists(string tableName, string columnName)
        {
            // sqlite_master holds each table's CREATE statement in its sql column. The column test
            // is a substring LIKE on that text, so any occurrence of the name in the statement
            // counts. It returns true when a table name comes back.
            string sql = "select name from sqlite_master where name = @TableName and sql like @ColumnName";
            if (!string.IsNullOrWhiteSpace(DBContext.SqlDapper.GetValue<string>(sql, new { TableName = tableName, ColumnName = "%" + columnName + "%" })))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 比较图表的密码
        /// </summary>
        /// <returns>true=密码正确,false=密码不正确</returns>
        public bool CheckPassword(string chartId, string password)
        {
            // The stored value is the uppercase MD5 of row id followed by password, in the form
            // UpdatePassword writes. Example: id "a1" with password "x" is compared against
            // Md5("a1x").ToUpper(). Empty input or an unknown id gives false.
            bool flag = false;
            if (string.IsNullOrEmpty(chartId) || string.IsNullOrEmpty(password))
            {
                return flag;
            }
            var info = DBContext.FindByID<t_rs_thinkingchart>(chartId);
            if (info != null)
            {
                // string.Equals is ordinal and case-sensitive, which is why both writer and reader
                // upper-case the hash.
                flag = info.Password.Equals(Md5Helper.Md5(chartId + password).ToUpper());
            }
            return flag;
        }

        /// <summary>
        /// Writes the hash that CheckPassword compares against, sets Modifytime to now and clears
        /// Modifyerid. Returns false only when the row does not exist.
        /// </summary>
        public bool UpdatePassword(string chartId, string password)
        {
            bool flag = false;
            var info = DBContext.FindByID<t_rs_thinkingchart>(chartId);
            if (info != null)
            {
                info.Password = Md5Helper.Md5(info.Id + password).ToUpper();
                info.Modifytime = DateTime.Now;
                info.Modifyerid = "";
                DBContext.Update(info);
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// Fills an export folder with the chart row as CSV, then stores that file's MD5 on the
        /// row. It adds the thumbnail as an image when the bytes decode, and dumps all of t_rs_file
        /// and t_rs_system_attach. It returns true whenever it finishes; exceptions propagate.
        /// </summary>
        public bool ExportChart(string chartId, string path)
        {
            path = path.Replace("\\", "/");
            string systemPath = string.Empty;
            string systemSql = string.Empty;
            systemPath = path + @"\t_rs_thinkingchart.csv";

            systemSql = "SELECT * FROM t_rs_thinkingchart WHERE id==@Id";
            var chartlist = DBContext.SqlDapper.GetModelList<t_rs_thinkingchart>(systemSql, new { Id = chartId });
            FileHelper.EntitySaveToCsv(chartlist, systemPath);
            string fmd5 = FileHelper.GetFileMd5(systemPath);
            // The hash is taken after the CSV is written, so the stored value matches the exported
            // file.
            DBContext.SqlDapper.ExecuteCommand("update t_rs_thinkingchart set md5=@md5 where id=@ID", new { ID = chartId, md5 = fmd5 });

            systemPath = path + @"\thumbnail.jpg";
            // FirstOrDefault is dereferenced directly, so chartId must exist.
            var image = Miverio.IA.Client.Windows.BitmapImageHelper.Byte2BitmapImage(chartlist.FirstOrDefault().Thumbnail);
            if (image != null)
            {
                Miverio.IA.Client.Windows.BitmapImageHelper.BitmapSourceToImageFile(image, systemPath);
            }

            systemPath = path + @"\t_rs_file.csv";
            systemSql = "SELECT a.* from t_rs_file a";
            FileHelper.EntitySaveToCsv(DBContext.SqlDapper.GetModelList<t_rs_file>(systemSql), systemPath);

            systemPath = path + @"\t_rs_system_attach.csv";
            systemSql = "SELECT b.* from t_rs_system_attach b   ";
            FileHelper.EntitySaveToCsv(DBContext.SqlDapper.GetModelList<t_rs_system_attach>(systemSql), systemPath);
            return true;
        }


        /// <summary>
        /// 图表表的导入,图表表的数据
        /// </summary>
        /// <param name="chartId">新图表的ID</param>
        /// <param name="path">数据文件路径(不包含文件名)</param>
        public bool ImportChart(string chartId, string path,string userId)
        {
            // Reads back the three CSVs ExportChart writes. Each chart row takes chartId as both
            // Id and DiagramId, the importing user, an unpinned state, fresh timestamps and the
            // file's MD5. File and attachment rows whose ids already exist are dropped, so
            // existing rows stay unchanged. Returns true whenever it finishes.
            string sql = string.Empty;
            path = path.Replace("\\", "/");
            string pathName = path + @"\t_rs_thinkingchart.csv";
            string fmd5 = FileHelper.GetFileMd5(pathName);
            var chartlist = FileHelper.CsvToEntity<t_rs_thinkingchart>(pathName);
            chartlist.ForEach(p =>
            {
                p.Id = chartId;
                p.DiagramId = chartId;
                p.UserId = userId;
                p.IsTop = false;
                p.MD5 = fmd5;
                p.Createtime = DateTime.Now;
                p.Modifytime = DateTime.Now;
            });

            // The generated insert is run once with the entity list as its parameter object.
            sql = DBContext.BulkInsertSql<t_rs_thinkingchart>(chartlist, "t_rs_thinkingchart");
            //添加表数据
            DBContext.SqlDapper.ExecuteCommand(sql, chartlist);

            pathName = path + @"\t_rs_file.csv";
            var systemList = FileHelper.CsvToEntity<t_rs_file>(pathName);
            var fids = DBContext.SqlDapper.GetModelList<string>("SELECT id from t_rs_file");
            // Drops rows whose id is already stored; List.Contains makes this a linear scan per
            // row.
            systemList.RemoveAll(T => fids.Contains(T.Id));
            sql = DBContext.BulkInsertSql<t_rs_file>(systemList, "t_rs_file");
            DBContext.SqlDapper.ExecuteCommand(sql);

            pathName = path + @"\t_rs_system_attach.csv";
            var attachList = FileHelper.CsvToEntity<t_rs_system_attach>(pathName);
            fids = DBContext.SqlDapper.GetModelList<string>("SELECT id from t_rs_system_attach");
            attachList.RemoveAll(T => fids.Contains(T.Id));
            sql = DBContext.BulkInsertSql<t_rs_system_attach>(attachList, "t_rs_system_attach");
            DBContext.SqlDapper.ExecuteCommand(sql);

            return true;

        }
        /// <summary>
        /// Tries the user's version under the master first; if none exists, it falls back to the
        /// master row found by DiagramId alone, for any user.
        /// </summary>
        public ThinkingChartDto GetChartBaseInfoByMasterChartid(string masterCharId, string userId)
        {
            // The join has no ON clause, and its condition sits in WHERE instead, which selects
            // the same rows.
            string sql = @"SELECT a.Id, a.ISTOP ,a.Password,a.Name,a.BindUser,a.HasSynergy  from t_rs_thinkingchart a 
                inner join t_rs_thinkingmaprelease b
                where a.DiagramId = b.DiagramId and a.UserId = @UserId
                and b.MasterDiagramId = @MasterDiagramId
                LIMIT 1";
            var chart = DBContext.SqlDapper.GetModel<t_rs_thinkingchart>(sql, new { MasterDiagramId = masterCharId, UserId = userId });
            if (chart == null)
            {
                sql = @"SELECT  a.Id, a.ISTOP ,a.Password,a.Name,a.BindUser,a.HasSynergy  FROM  t_rs_thinkingchart a where a.DiagramId = @MasterDiagramId";

                chart = DBContext.SqlDapper.GetModel<t_rs_thinkingchart>(sql, new { MasterDiagramId = masterCharId, UserId = userId });
            }
            return AutoMapperHelper.MapTo<ThinkingChartDto>(chart);

        }

        /// <summary>
        /// The inner select returns masterCharId itself whenever any release exists under it, so
        /// the outer select lists every version of the master. The password value is stored as
        /// given on all of them, or on the master row alone when there are no releases. Setting
        /// IsRename=1 also stops UpdateChart from renaming these rows from their subject.
        /// </summary>
        public void UpdateChartEncryption(string masterCharId, string password)
        {
            string sql = @"SELECT r.DiagramId from t_rs_thinkingmaprelease r where r.MasterDiagramId=
                                (SELECT t.MasterDiagramId from t_rs_thinkingmaprelease t where t.MasterDiagramId = @DiagramId)";
            var diagramIds = DBContext.SqlDapper.GetModelList<string>(sql, new { DiagramId = masterCharId });
            if (diagramIds != null && diagramIds.Count > 0)
            {
                sql = "update t_rs_thinkingchart set Password=@Password ,IsRename=1 where DiagramId in @Ids";
                DBContext.SqlDapper.ExecuteCommand(sql, new { Password = password, Ids = diagramIds });
                return;

            }
            sql = "update t_rs_thinkingchart set Password=@Password ,IsRename=1 where DiagramId = @Id";
            DBContext.SqlDapper.ExecuteCommand(sql, new { Password = password, Id = masterCharId });
        }
        #endregion
    }


}
