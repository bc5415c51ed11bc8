/*
 * Stores relationship charts and organization charts in MySQL through IMysqlDb, using typed
 * Add/Update/Delete/FindByID calls and raw SQL through its SqlDapper helper. A relationship chart
 * keeps its diagram as JSON in Diagramdata. GetRSChart drops nodes that are not linked to the
 * chart in t_rs_object_relation and swaps in stored node JSON from t_rs_object_xml.
 * UpdateRSChartDiagram does all its work in one transaction, in this order: thumbnail, diagram
 * JSON, manual relations, chart-to-object links, companies, then persons. GetDeleteObjectIds
 * limits deletion to objects that no other chart links to.
 */
using Dapper;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Registered with the IoC container as the implementation of IChartManager.
    /// </summary>
    [IocRegister(typeof(IChartManager))]
    public class ChartManager : IChartManager
    {
        /// <summary>
        /// All three dependencies are set once by the constructor and shared by every method.
        /// </summary>
        private IMysqlDb DBContext;
        private ISurveyArchiveManager archiveManager;
        private IFileManager fileManager;
        public ChartManager(IMysqlDb dbContext, ISurveyArchiveManager archiveManager, IFileManager fileManager)
        {
            this.DBContext = dbContext;
            this.archiveManager = archiveManager;
            this.fileManager = fileManager;
        }
        /// <summary>
        /// The Id that comes with the DTO is overwritten by a fresh GUID, and that GUID is returned
        /// so the caller can refer to the new row.
        /// </summary>
        public string AddRelationshipChart(RelationshipChartDto info)
        {
            var model = info.MapTo<t_rs_relationshipchart>();
            model.Createtime = DateTime.Now;
            model.Modifytime = DateTime.Now;
            model.Id = Guid.NewGuid().ToString();
            DBContext.Add(model);
            return model.Id;
        }

        /// <summary>
        /// Deletes by primary key.
        /// </summary>
        public void DeleteOrgChartDiagram(string id)
        {
            DBContext.Delete<t_rs_organizationchart>(id);
        }

        /// <summary>
        /// Returns true whether or not a row with that id existed.
        /// </summary>
        public bool DeleteRSChart(string chartId)
        {
            DBContext.Delete<t_rs_relationshipchart>(chartId);
            return true;
        }


        /// <summary>
        /// Checks whether any other chart in the same task (currentchartId is excluded) has a node
        /// whose Id equals archiveId. JSON_SEARCH gives a path on a match and NULL otherwise.
        /// Because JSON_SEARCH uses LIKE-style matching, a % or _ in the id acts as a wildcard.
        /// </summary>
        public bool ExistArchive(string taskId, string currentchartId, string archiveId)
        {
            var strSql = @"select 1 from t_rs_relationshipchart
                        WHERE Id!=@Id and TASKID = @TaskId  and JSON_SEARCH(DIAGRAMDATA, 'one', @SearchId,null,'$.Nodes[*].Id') is not null";
            return DBContext.SqlDapper.GetValue<int>(strSql, new { Id = currentchartId, TaskId = taskId, SearchId = archiveId }) > 0;
        }

        /// <summary>
        /// Works like ExistArchive, but searches every string value anywhere under $.Links, not
        /// only node ids.
        /// </summary>
        public bool ExistRelation(string taskId, string currentchartId, string id)
        {
            var strSql = @"select 1 from t_rs_relationshipchart
                        WHERE Id!=@Id and TASKID =@TaskId  and JSON_SEARCH(DIAGRAMDATA, 'one', @SearchId,null,'$.Links') is not null";
            return DBContext.SqlDapper.GetValue<int>(strSql, new { Id = currentchartId, TaskId = taskId, SearchId = id }) > 0;
        }

        public OrganizationChartDto GetOrgChartDiagram(string id)
        {
            return DBContext.FindByID<t_rs_organizationchart>(id).MapTo<OrganizationChartDto>();
        }

        /// <summary>
        /// Builds the chart for display from its JSON. Example: nodes [A,B,C] with relation rows
        /// for A and C from this chart gives B removed, and A and C replaced by their stored JSON
        /// when t_rs_object_xml has an entry for them.
        /// </summary>
        public RelationshipChartDto GetRSChart(string id)
        {
            var chart = DBContext.FindByID<t_rs_relationshipchart>(id);
            if (!string.IsNullOrEmpty(chart.Diagramdata))
            {
                // Ids of objects linked to this chart, where OBJECTONE holds the chart id.
                var objectRelationShipinfo = DBContext.SqlDapper.GetModelList<t_rs_object_relation>(@"select * from t_rs_object_relation t where t.OBJECTONE=@OBJECTONE", new { OBJECTONE = id }).Select(T => T.Objecttwo).ToList();
                // Stored node JSON for the whole task, keyed by object id; when an id has several
                // rows, the first one returned wins.
                var xmlDict = DBContext.SqlDapper.GetModelList<t_rs_object_xml>(@"select * from t_rs_object_xml t where t.TASKID =@TASKID", new { TASKID = chart.Taskid }).GroupBy(T => T.Objectid).ToDictionary(K => K.Key, V => V.FirstOrDefault());
                var diagramData = JObject.Parse(chart.Diagramdata);
                var nodes = diagramData.Property("Nodes").Value as JArray;
                // After a removal the index is stepped back, because the later nodes shift down
                // one place. Without this, the node after a removed one would be skipped.
                for (int i = 0; i < nodes.Count; i++)
                {
                    string id_string = nodes[i]["Id"].ToString();
                    if (!objectRelationShipinfo.Contains(id_string))
                    {
                        nodes.Remove(nodes[i]);
                        i--;
                        continue;
                    }
                    if (xmlDict.ContainsKey(id_string))
                    {
                        // The Xml column holds the JSON text of one node, which is parsed here and
                        // put in place of the whole node.
                        var item = JToken.Parse(xmlDict[id_string].Xml);
                        nodes[i].Replace(item);
                    }
                }
                // The filtered JSON goes only into the returned DTO; nothing is written back to
                // the database.
                chart.Diagramdata = diagramData.ToString();
            }
            return chart.MapTo<RelationshipChartDto>();
        }

        public List<RelationshipChartDto> GetRSChartList(string taskId)
        {
            // Leaves out diagramdata to keep the list light. Rows are ordered by Sort, with
            // CreateTime breaking ties.
            var strSql = @" select id,Sort,taskid,name from t_rs_relationshipchart where taskid=@TaskId order by Sort,CreateTime ";
            return DBContext.SqlDapper.GetModelList<RelationshipChartDto>(strSql, new { TaskId = taskId });
        }

        /// <summary>
        /// 获取任务下的关系图列表，withDiagramData 为真时带图数据
        /// </summary>
        public List<RelationshipChartDto> GetRSChartList(string taskId, bool withDiagramData)
        {
            // Both queries use the same filter and order, so the list order is the same with or
            // without diagram data.
            if (!withDiagramData)
            {
                return GetRSChartList(taskId);
            }
            var strSql = @" select id,Sort,taskid,name,diagramdata from t_rs_relationshipchart where taskid=@TaskId order by Sort,CreateTime ";
            return DBContext.SqlDapper.GetModelList<RelationshipChartDto>(strSql, new { TaskId = taskId });
        }

        /// <summary>
        /// Only the Sort value of each DTO is used. DTOs whose Id matches no stored chart are
        /// ignored, and null or empty input does nothing.
        /// </summary>
        public void SortChart(List<RelationshipChartDto> dtos)
        {
            if (dtos == null) { return; }
            if (dtos.Count == 0) { return; }
            // Dapper expands the sequence bound to @Ids into the IN list.
            var ids = dtos.Select(t => t.Id);
            var strSql = @"SELECT 
                            t.*
                        FROM 
                            t_rs_relationshipchart t
                        WHERE t.Id in @Ids";
            var oldDatas = DBContext.SqlDapper.GetModelList<t_rs_relationshipchart>(strSql, new { Ids = ids });
            this.DBContext.SqlDapper.BeginTransaction((cnt) =>
            {
                dtos.ForEach(t =>
                {
                    var chart = oldDatas.FirstOrDefault(p => p.Id == t.Id);
                    if (chart != null)
                    {
                        chart.Sort = t.Sort;
                        // A full-row update: every column except Sort is written back with the
                        // values read above.
                        this.DBContext.Update<t_rs_relationshipchart>(chart);
                    }

                });
                return true;
            });
        }

        public void RSChartRemane(string chartId, string name)
        {
            // Changes only Name; Modifytime stays as it was.
            var strsql = @"update t_rs_relationshipchart set Name=@Name where Id=@Id";
            this.DBContext.SqlDapper.ExecuteCommand(strsql, new { Name = name, Id = chartId });
        }




        /// <summary>
        /// Upserts by Id. A new row takes every mapped field from the DTO. An existing row changes
        /// only Diagramdata, so any other field sent in the DTO is dropped.
        /// </summary>
        public void SaveOrgChartDiagram(OrganizationChartDto info)
        {
            var model = this.DBContext.FindByID<t_rs_organizationchart>(info.Id);
            if (model == null)
            {
                model = info.MapTo<t_rs_organizationchart>();
                this.DBContext.Add(model);
            }
            else
            {
                model.Diagramdata = info.DiagramData;
                this.DBContext.Update(model);
            }
        }

        public void UpdateRSChartDiagram(UpdateDiagramDto diagramDto)
        {
            this.DBContext.SqlDapper.BeginTransaction((cnt) =>
            {
                // The archive thumbnail is keyed by task, not by chart.
                archiveManager.UpdateThumbnail(diagramDto.TaskId, diagramDto.Thumbnail);
                var model = this.DBContext.FindByID<t_rs_relationshipchart>(diagramDto.DiagramId);
                model.Diagramdata = diagramDto.DiagramData;
                this.DBContext.Update(model);
                #region 手动建立的关系处理
                // Manual relations are handled first, using DeleteObjectIds, before the chart's
                // own relation rows are rewritten.
                UpdateManualRelation(diagramDto);
                #endregion

                #region 对象关系处理
                // The later company and person steps do not depend on this one, because
                // GetDeleteObjectIds leaves out rows where this chart is OBJECTONE.
                UpdateObjectRelation(diagramDto);
                #endregion

                #region  Update Company 
                UpdateCompany(diagramDto);
                #endregion

                #region  Update Person 
                UpdatePerson(diagramDto);
                #endregion
                return true;
            });

        }

        /// <summary>
        /// 更新人物
        /// </summary>
        /// <param name="diagramDto"></param>
        private void UpdatePerson(UpdateDiagramDto diagramDto)
        {
            // Removed objects that no other chart links to lose their stored node JSON.
            var deleteObjectIds = GetDeleteObjectIds(diagramDto);
            DeleteObjectXML(deleteObjectIds);
            // Of those removed objects, only persons with ISFOLLOW=0 are picked to be deleted;
            // followed persons stay.
            var objectIds = this.DBContext.SqlDapper.GetModelList<t_rs_person>("SELECT id from t_rs_person t where t.ISFOLLOW=0 and t.ID in @Id", new { Id = deleteObjectIds });  //关注的对象 不需要删除
            var personList = diagramDto.UpdateObject.Where(T => T is PersonDto).Cast<PersonDto>();
            // The delete set is every updated person plus the unfollowed removed ones. Example:
            // updated [P1], removed-and-unfollowed [P2] gives P1 and P2 deleted with their
            // elements, then only P1 inserted again.
            deleteObjectIds = personList.Select(T => T.Id).Concat(objectIds.Select(T => T.Id)).ToList();
            this.DBContext.SqlDapper.ExecuteCommand(@"
                    DELETE p,e from t_rs_person p 
                    left JOIN  t_rs_person_element e on p.ID=e.PERSONID
                    where  p.ID in  @Id", new { Id = deleteObjectIds });
            t_rs_person_element element = null;
            var persons = new List<t_rs_person>();
            var pelementlist = new List<t_rs_person_element>();
            foreach (var item in personList)
            {
                // Pkey falls back to Nickname when Name is null or empty.
                item.Pkey = item.Name.IsNullOrEmpty() ? item.Nickname : item.Name;
                var person = item.MapTo<t_rs_person>();
                persons.Add(person);

                if (item.ElementList != null)
                {
                    item.ElementList.ForEach(p =>
                    {
                        element = new t_rs_person_element()
                        {
                            Taskid = person.Taskid,
                            Elementid = p.EId,
                            Personid = item.Id,
                            Isarchives = p.IsArchives,
                            Elementtype = p.EType,
                            Elementtypeid = p.ETypeID,
                            Elementvalue = p.EValue,
                            Createtime = DateTime.Now
                        };
                        pelementlist.Add(element);

                    });
                }
                
                // Attachments are linked to the person id with type "1".
                fileManager.UpdateAttachs(item.Id, 1.ToString(), item.DisplayIconList);
            }
            // The bulk inserts run once, after the loop, so an update with no persons inserts
            // empty lists.
            this.DBContext.BulkInsert<t_rs_person>(persons, "t_rs_person");
            this.DBContext.BulkInsert<t_rs_person_element>(pelementlist, "t_rs_person_element");
        }

        /// <summary>
        /// 更新单位
        /// </summary>
        /// <param name="diagramDto"></param>
        private void UpdateCompany(UpdateDiagramDto diagramDto)
        {
            // Repeats the deletion choice made in UpdatePerson. Deleting the node JSON a second
            // time finds nothing left to remove.
            var deleteObjectIds = GetDeleteObjectIds(diagramDto);
            DeleteObjectXML(deleteObjectIds);
            // Followed companies (ISFOLLOW other than 0) are kept, like followed persons.
            var objectIds = this.DBContext.SqlDapper.GetModelList<t_rs_company>("SELECT id from t_rs_company t where t.ISFOLLOW=0 and t.ID in @Id", new { Id = deleteObjectIds });
            var companyList = diagramDto.UpdateObject.Where(T => T is CompanyDto).Cast<CompanyDto>();
            // Updated companies are deleted and re-added under their own id, and their organise
            // rows are rebuilt.
            deleteObjectIds = companyList.Select(T => T.Id).Concat(objectIds.Select(T => T.Id)).ToList();
            this.DBContext.SqlDapper.ExecuteCommand(@" DELETE c,o from t_rs_company c 
                                                        left JOIN  t_rs_company_organize o on c.ID=o.COMPANYID
                                                        where  c.ID in  @Id", new { Id = deleteObjectIds });
            t_rs_company_organize company_Organize = null;
            foreach (var item in companyList)
            {
                var  data = item.MapTo<t_rs_company>();
                // Companies are added one row at a time. Each PersonList entry becomes a new
                // organise row with its own GUID, linking the company id to a person id with its
                // Duty and Sort.
                this.DBContext.Add(data);
                if (item.PersonList != null)
                {
                    item.PersonList.ForEach(p =>
                    {
                        company_Organize = new t_rs_company_organize()
                        {
                            Id = Guid.NewGuid().ToString(),
                            Taskid = item.TaskId,
                            Companyid = data.Id,
                            Personid = p.Id,
                            Duty = p.Duty,
                            Sort = p.Sort
                        };
                        this.DBContext.Add(company_Organize);
                    });
                }
                if (item.OrganizationChart != null)
                {
                    // The organization chart is upserted through SaveOrgChartDiagram, so an
                    // existing one changes only its diagram data.
                    SaveOrgChartDiagram(item.OrganizationChart);
                }
            }
        }

        /// <summary>
        /// 更新变化的手动关系对象
        /// </summary>
        /// <param name="diagramDto"></param>
        private void UpdateManualRelation(UpdateDiagramDto diagramDto)
        {
            //删除连线为图表关系的
            this.DBContext.SqlDapper.ExecuteCommand(@" DELETE t from t_rs_manualrelationship t
                            left JOIN t_rs_object_relation r
                            on t.Id = r.Objecttwo and r.Objectone<>@DiagramId
                           where r.id is NULL  and t.Id in @Id", new { DiagramId = diagramDto.DiagramId, Id = diagramDto.DeleteObjectIds });
            //强制删除连线为当前图表关系
            this.DBContext.SqlDapper.ExecuteCommand(@" DELETE t from t_rs_manualrelationship t
                            left JOIN t_rs_object_relation r
                            on t.Id = r.Objecttwo
                           where r.Objectone = @DiagramId  and t.Id in @Id", new { DiagramId = diagramDto.DiagramId, Id = diagramDto.DeleteObjectIds });

            //保存
            var manualrelationship = diagramDto.UpdateObject.Where(T => T is ManualRelationshipDto).Cast<ManualRelationshipDto>();

            // Updated manual relationships are deleted by id and then added again, so an update is
            // a full replace. With no updates, Dapper turns the empty array into a condition that
            // matches no rows.
            this.DBContext.SqlDapper.ExecuteCommand(@" DELETE t from t_rs_manualrelationship t where  t.Id in @Id", new { Id = manualrelationship.Select(T => T.Id).ToArray() });
            foreach (var item in manualrelationship)
            {
                var model = item.MapTo<t_rs_manualrelationship>();
                this.DBContext.Add(model);
            }
        }

        /// <summary>
        /// Keeps the removed ids that no other chart links to. Example: DeleteObjectIds [A,B,C]
        /// with another chart linking to B gives [A,C]. Except also drops duplicate ids.
        /// </summary>
        private List<string> GetDeleteObjectIds(UpdateDiagramDto diagramDto)
        {
            var reshares = this.DBContext.SqlDapper.GetModelList<t_rs_object_relation>(@" select * from t_rs_object_relation r 
                            where r.Objectone<>@Objectone and r.OBJECTTWO in @OBJECTTWO", new { OBJECTTWO = diagramDto.DeleteObjectIds, Objectone = diagramDto.DiagramId });
            return diagramDto.DeleteObjectIds.Except(diagramDto.DeleteObjectIds.Intersect(reshares.Select(T => T.Objecttwo))).ToList();
        }

        /// <summary>
        /// Rewrites this chart's link rows: rows for removed ids and for every current ObjectIds
        /// entry are deleted, then one row is added per ObjectIds entry with the RelationTypes
        /// value shown. A repeated id in ObjectIds gives repeated rows.
        /// </summary>
        private void UpdateObjectRelation(UpdateDiagramDto diagramDto)
        {
            var deletObjectReharetoTwoId = diagramDto.DeleteObjectIds.Concat(diagramDto.ObjectIds).ToArray();
            this.DBContext.SqlDapper.ExecuteCommand(@" DELETE t from t_rs_object_relation t  where t.OBJECTONE=@OBJECTONE and t.OBJECTTWO in @OBJECTTWO", new { OBJECTONE = diagramDto.DiagramId, OBJECTTWO = deletObjectReharetoTwoId });
            foreach (var item in diagramDto.ObjectIds)
            {
                var model = new t_rs_object_relation()
                {
                    Objectone = diagramDto.DiagramId,
                    Objecttwo = item,
                    Taskid = diagramDto.TaskId,
                    Relationtype = (int)RelationTypes.画布与对象
                };
                this.DBContext.Add(model);
            }
        }

        /// <summary>
        /// Not filtered by task, so rows for these object ids are deleted in every task.
        /// </summary>
        private void DeleteObjectXML(List<string> objectIds)
        {
            this.DBContext.SqlDapper.ExecuteCommand(@" DELETE t from t_rs_object_xml t
                            where  t.Objectid in @Id", new { Id = objectIds });
        }
        /// <summary>
        /// Stores, for each updated object of type Tdto, the JSON of the node in DiagramData whose
        /// Id matches. Old rows for those ids are deleted first. GetRSChart reads these rows back
        /// and swaps them in for the matching nodes.
        /// </summary>
        private void UpdateObjectXML<Tdto>(UpdateDiagramDto diagramDto) where Tdto : RelationshipDtoBase
        {
            var personList = diagramDto.UpdateObject.Where(T => T is Tdto).Cast<Tdto>();
            DeleteObjectXML(personList.Select(T => T.Id).ToList());
            var diagramData = JObject.Parse(diagramDto.DiagramData);
            foreach (var item in personList)
            {
                var model = new t_rs_object_xml();
                model.Xml = diagramData.SelectToken("$.Nodes[?(@.Id=='" + item.Id + "')]").ToString();
                model.Taskid = diagramDto.TaskId;
                model.Objectid = item.Id;
                this.DBContext.Add(model);
            }
        }
    }
}
