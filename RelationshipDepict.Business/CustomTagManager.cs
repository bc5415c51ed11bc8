using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.Infrastructure.Core.Ioc;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(ICustomTagManager), LifeStyle.InstancePerCallContext)]
    public class CustomTagManager : ICustomTagManager
    {
        IMysqlDb DBContext;
        public CustomTagManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;

        }

        #region 标签管理

        /// <summary>添加或更新标签信息</summary>
        /// <param name="model">标签信息</param>
        /// <returns>标签信息编号，失败为空</returns>
        public string AddOrUpdateTagTitle(TagTitleDto model)
        {
            var entity = AutoMapperHelper.MapTo<t_rs_tag_tile>(model);
            entity.Updatetime = DateTime.Now;
            if (StringHelper.IsNullOrEmptyOrWhiteSpace(model.Id))
                return AddTagTitle(entity);
            else
            {
                DBContext.Update(entity);
                return entity.Id;
            }
        }

        /// <summary>添加标签信息</summary>
        /// <param name="tagtitle">标签信息</param>
        /// <returns>返回标签编号</returns>
        private string AddTagTitle(t_rs_tag_tile tagtitle)
        {
            // Throws DataAlreadyExistException when a tag with the same Title, TitleType and
            // BusType already exists.
            if (DBContext.SqlDapper.GetValue<int>("select 1 from t_rs_tag_tile WHERE title = @Title and titleType=@TitleType and busType =@BusType", new { Title = tagtitle.Title, TitleType = tagtitle.Titletype, BusType = tagtitle.Bustype }) != 0)
            {
                throw new DataAlreadyExistException($"[{tagtitle.Title}]名称已存在", null);
            }
            // The Id is always replaced by a fresh Guid, so any Id the caller set beforehand is
            // discarded.
            tagtitle.Id = Guid.NewGuid().ToString();
            // New tags go to the end of the order: for example, a current maximum sequence of 7
            // gives the new tag 8.
            int sequence = DBContext.SqlDapper.GetValue<int>("select max(sequence) from t_rs_tag_tile ");
            tagtitle.Sequence = sequence + 1;
            DBContext.Add(tagtitle);
            return tagtitle.Id;
        }

        /// <summary>添加标签应用</summary>
        /// <param name="model">操作模型</param>
        public void AddTitleAply(TagTitleAplyDto model)
        {
            // With a blank model.Id, the tag is looked up by Title, TitleType and BusType and
            // created if missing. Otherwise model.Id is used as the tag id as-is. The lookup, the
            // create and the apply insert share one transaction.
            DBContext.SqlDapper.BeginTransaction<bool>((conn) =>
            {
                string titleId = "";
                if (StringHelper.IsNullOrEmptyOrWhiteSpace(model.Id))
                {
                    titleId = DBContext.SqlDapper.GetValue<string>("select Id from t_rs_tag_tile WHERE title = @Title and titleType=@TitleType and busType =@BusType", new { Title = model.Title, TitleType = model.TitleType, BusType = model.BusType });
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(titleId))
                    {
                        var entity = AutoMapperHelper.MapTo<t_rs_tag_tile>(model);
                        entity.Id = Guid.NewGuid().ToString();
                        titleId = AddTagTitle(entity);
                    }
                }
                else
                {
                    titleId = model.Id;
                }
                var entitys = AutoMapperHelper.MapTo<t_rs_tag_aply>(model);
                // Each apply row gets its own Guid, and Titleid links it to the tag.
                entitys.Id = Guid.NewGuid().ToString();
                entitys.Titleid = titleId;
                DBContext.Add(entitys);
                return true;
            });
        }

        /// <summary>添加标签应用</summary>
        /// <param name="models">操作模型列表</param>
        public void AddTitleAplyList(List<TagTitleAplyDto> models)
        {
            DBContext.SqlDapper.BeginTransaction<bool>((conn) =>
            {
                string titleId = "";
                if (StringHelper.IsNullOrEmptyOrWhiteSpace(models.First().Id))
                {
                    titleId = DBContext.SqlDapper.GetValue<string>("select Id from t_rs_tag_tile WHERE title = @Title and titleType=@TitleType and busType =@BusType", new { Title = models.First().Title, TitleType = models.First().TitleType, BusType = models.First().BusType });
                    if (StringHelper.IsNullOrEmptyOrWhiteSpace(titleId))
                    {
                        var entity = AutoMapperHelper.MapTo<t_rs_tag_tile>(models.First());
                        entity.Id = Guid.NewGuid().ToString();
                        titleId = AddTagTitle(entity);
                    }
                }
                else
                {
                    titleId = models.First().Id;
                }
                // This overwrites each caller's DTO Id with the tag id, so the passed-in models
                // are changed after the call.
                models.ForEach(m => m.Id = titleId);
                List<t_rs_tag_aply> entitys = AutoMapperHelper.MapToList<t_rs_tag_aply>(models);
                entitys.ForEach(p => { p.Id = Guid.NewGuid().ToString(); p.Titleid = titleId; });
                DBContext.BulkInsert(entitys, "t_rs_tag_aply");
                return true;
            });
        }

        /// <summary>删除标签</summary>
        /// <param name="id">标签编号</param>
        public void DelTagTitle(string id)
        {
            // Deletes the tag row and every apply row that points to it.
            var sqlStr = "delete from t_rs_tag_tile where id=@Id;delete from t_rs_tag_aply where titleid=@Id";
            DBContext.SqlDapper.ExecuteCommand(sqlStr, new { Id = id });
        }

        /// <summary>移动标签</summary>
        /// <param name="id">要移动的标签编号</param>
        /// <param name="nextid">下一个标签编号</param>
        public void MoveTitle(string id, string nextid)
        {
            t_rs_tag_tile model = DBContext.FindByID<t_rs_tag_tile>(id);
            t_rs_tag_tile nextmodel = DBContext.FindByID<t_rs_tag_tile>(nextid);
            if (nextmodel != null)
            {
                DBContext.SqlDapper.BeginTransaction<bool>((conn) =>
                {
                    DBContext.SqlDapper.ExecuteCommand("update t_rs_tag_tile set sequence = @Sequence  where id=@Id", new { Sequence = model.Sequence, Id = nextmodel?.Id });
                    DBContext.SqlDapper.ExecuteCommand(" update t_rs_tag_tile set sequence = @Sequence  where id=@Id ", new { Sequence = nextmodel?.Sequence, Id = model.Id });
                    DBContext.SqlDapper.Commit();
                    return true;
                });
            }
        }

        /// <summary>根据标签类型取该类型下的所有标签列表</summary>
        /// <param name="titleType">标签类型</param>
        /// <returns>标签列表</returns>
        public List<TagTitleDto> GetTagTitleList(int titleType)
        {
            // The integer is formatted into the SQL text and filters on BUSTYPE.
            string sqlStr = string.Format(@"select * from t_rs_tag_tile where BUSTYPE={0}", titleType);
            return AutoMapperHelper.MapToList<TagTitleDto>(DBContext.SqlDapper.GetModelList<t_rs_tag_tile>(sqlStr));
        }

        /// <summary>取标签列表</summary>
        /// <param name="pageType">页面类型，0(All)为全部标签</param>
        /// <param name="tagIds">标签编号列表，为空时取全部</param>
        /// <returns>标签列表</returns>
        public List<TagTitleDto> GetTagTitleList(int pageType, List<string> tagIds)
        {
            // Only a null tagIds returns every tag. An empty list still goes through the IN filter
            // and does not mean all.
            var list = tagIds == null
                ? DBContext.SqlDapper.GetModelList<t_rs_tag_tile>("select * from t_rs_tag_tile")
                : DBContext.SqlDapper.GetModelList<t_rs_tag_tile>("select * from t_rs_tag_tile where id in @Ids", new { Ids = tagIds });
            return AutoMapperHelper.MapToList<TagTitleDto>(list);
        }

        /// <summary>删除标签，返回删除前这些标签的应用</summary>
        /// <param name="tagIds">标签编号列表</param>
        /// <returns>被删除标签的应用(标签、任务、标签值)</returns>
        public List<DeleteTagAndApplyDto> DelTagAndGetApply(List<string> tagIds)
        {
            // The applies are read before the delete so they can be returned. The read and both
            // deletes run in one transaction.
            return DBContext.SqlDapper.BeginTransaction<List<DeleteTagAndApplyDto>>((conn) =>
            {
                var applies = DBContext.SqlDapper.GetModelList<DeleteTagAndApplyDto>("select TITLEID as TagId, TASKID as TaskId, TAGVALUE as TagValue from t_rs_tag_aply where TITLEID in @Ids", new { Ids = tagIds });
                DBContext.SqlDapper.ExecuteCommand("delete from t_rs_tag_aply where TITLEID in @Ids;delete from t_rs_tag_tile where id in @Ids", new { Ids = tagIds });
                return applies;
            });
        }

        #endregion

        #region 标签应用

        /// <summary>获得指定对象类型下与编号匹配的标签应用</summary>
        /// <param name="taskid">任务编号</param>
        /// <param name="objectType">对象类型</param>
        /// <param name="tagvalue">标签值</param>
        /// <returns>标签应用列表</returns>
        public List<TagTitleAplyDto> GetTitleAplies(string taskid, int objectType, string tagvalue)
        {
            string sqlStr = @"select b.*
                                 ,a.TASKID
                                 ,a.OBJECTTYPE
                                 ,a.TAGVALUE 
                           from t_rs_tag_aply a
                                left join t_rs_tag_tile b on a.TITLEID=b.id
                                        where TASKID=@TaskId
                                          and OBJECTTYPE=@ObjectType
                                          and TAGVALUE=@TagValue";
            // Rows are read as tag entities carrying the apply columns from the join. ObjectType
            // is bound as a string.
            return AutoMapperHelper.MapToList<TagTitleAplyDto>(DBContext.SqlDapper.GetModelList<t_rs_tag_tile>(sqlStr, new { TaskId = taskid, ObjectType = objectType.ToString(), TagValue = tagvalue }));
        }

        /// <summary>删除标签应用</summary>
        /// <param name="taskId">任务编号</param>
        /// <param name="tagAplyIds">标签应用编号列表</param>
        public void DeleteTagAply(string taskId, List<string> tagAplyIds)
        {

            // taskId is not part of the filter. Only the apply ids decide which rows are deleted.
            string sqlStr = @"delete  from t_rs_tag_aply                            
                            where id in @Ids";
            DBContext.SqlDapper.ExecuteCommand(sqlStr, new { Ids = tagAplyIds });
        }

        /// <summary>清空标签应用</summary>
        /// <param name="taskid">任务编号</param>
        /// <param name="objectType">对象类型</param>
        /// <param name="tagvalue">标签值</param>
        public void ClearTagAply(string taskid, int objectType, string tagvalue)
        {
            string sqlStr = "delete from t_rs_tag_aply where TaskId = @TaskId  and ObjectType = @ObjectType and TagValue =@TagValue ";
            DBContext.SqlDapper.ExecuteCommand(sqlStr, new { TaskId = taskid, ObjectType = objectType, TagValue = tagvalue });
        }

        /// <summary>清空任务下的所有标签应用</summary>
        /// <param name="taskId">任务编号</param>
        /// <returns>成功返回真，失败返回假</returns>
        public bool DeleteTaskTagAply(string taskId)
        {
            string sqlStr = "delete from t_rs_tag_aply where taskId=@TaskId";
            DBContext.SqlDapper.ExecuteCommand(sqlStr, new { TaskId = taskId });
            // Always returns true.
            return true;
        }

        /// <summary>清除任务下标签已不存在的标签应用</summary>
        /// <param name="taskId">任务编号</param>
        public void ClearUselessRelation(string taskId)
        {
            // The left join with b.id is null keeps only applies whose tag row no longer exists,
            // limited to the given task.
            string sqlStr = "delete a from t_rs_tag_aply a left join t_rs_tag_tile b on a.TITLEID=b.id where a.TASKID=@TaskId and b.id is null";
            DBContext.SqlDapper.ExecuteCommand(sqlStr, new { TaskId = taskId });
        }

        /// <summary>取所有档案的标签应用</summary>
        /// <returns>标签应用列表</returns>
        public List<TagApplyDto> GetArchiveTagApply()
        {
            return AutoMapperHelper.MapToList<TagApplyDto>(DBContext.SqlDapper.GetModelList<t_rs_tag_aply>("select * from t_rs_tag_aply"));
        }

        /// <summary>取任务下指定业务类型标签的应用</summary>
        /// <param name="taskId">任务编号</param>
        /// <param name="busType">标签业务类型</param>
        /// <returns>标签应用列表</returns>
        public List<TagApplyDto> GetAllApplyDtosByTaskId(string taskId, string busType)
        {
            // The inner join drops applies whose tag has been deleted.
            string sqlStr = "select a.* from t_rs_tag_aply a inner join t_rs_tag_tile b on a.TITLEID=b.id where a.TASKID=@TaskId and b.BUSTYPE=@BusType";
            return AutoMapperHelper.MapToList<TagApplyDto>(DBContext.SqlDapper.GetModelList<t_rs_tag_aply>(sqlStr, new { TaskId = taskId, BusType = busType }));
        }

        /// <summary>取任务下指定标签值的标签应用</summary>
        /// <param name="taskId">任务编号</param>
        /// <param name="tagValues">标签值列表</param>
        /// <returns>标签应用列表</returns>
        public List<TagApplyDto> GetTitleApliesByTagValue(string taskId, List<string> tagValues)
        {
            string sqlStr = "select * from t_rs_tag_aply where TASKID=@TaskId and TAGVALUE in @TagValues";
            return AutoMapperHelper.MapToList<TagApplyDto>(DBContext.SqlDapper.GetModelList<t_rs_tag_aply>(sqlStr, new { TaskId = taskId, TagValues = tagValues }));
        }
        #endregion
    }
}
