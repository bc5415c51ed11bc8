using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IBusinessTagManager), Miverio.IA.Infrastructure.Core.Ioc.LifeStyle.InstancePerCallContext)]
    public class BusinessTagManager : IBusinessTagManager
    {

        IMysqlDb DBContext;
        public BusinessTagManager(IMysqlDb DBContext)
        {
            this.DBContext = DBContext;

        }
        /// <summary>导入标签应用表</summary>
        /// <param name="models">操作模型</param>
        public void ImportTitleAplyList(List<Dto.TagTitleAplyDto> models)
        {
            List<t_rs_tag_aply> entitys = new List<t_rs_tag_aply>();
            // Each row gets a fresh Guid id, so importing the same DTO twice stores two rows. A
            // null list throws here before anything is inserted.
            models.ForEach(p => entitys.Add(new t_rs_tag_aply()
            {
                Id = Guid.NewGuid().ToString(),
                Titleid = p.Id,
                Objecttype = p.ObjectType,
                Taskid = p.TaskId,
                Tagvalue = p.TagValue,
            }));
            DBContext.BulkInsert(entitys, "t_rs_tag_aply");
        }

        /// <summary>根据标签名获得对应的标签值</summary>
        /// <param name="taskId">任务Id</param>
        /// <param name="titleId">标签编号</param>
        /// <returns>标签值列表</returns>
        public List<string> GetBusTagValueByTitle(string taskId, string titleId)
        {
            // One value per matching row, so repeated tag values come back repeated.
            string sqlStr = @"select TAGVALUE from t_rs_tag_aply 
                                where taskId=@TaskId 
                                    and TITLEID=@TitleId";
            return DBContext.SqlDapper.GetModelList<string>(sqlStr, new { TaskId = taskId, TitleId = titleId });
        }
        /// <summary>
        /// 根据业务类型获对象取所有标签值
        /// </summary>
        /// <param name="taskId">任务Id</param>
        /// <param name="titleType">标签类型</param>
        /// <param name="objectType">对象类型</param>
        /// <returns></returns>
        public List<string> GetBusTagValues(string taskId, int titleType, int objectType)
        {
            // Rows whose TITLEID has no match in t_rs_tag_tile are dropped, because the
            // b.titleType filter cannot hold for them.
            string sqlStr = @"select TAGVALUE from t_rs_tag_aply a
                                left join t_rs_tag_tile b on a.TITLEID=b.id
                                    where a.taskId=@TaskId 
                                          and a.OBJECTTYPE=@ObjectType
                                          and b.titleType=@TitleType";
            // objectType is bound as its decimal text (3 becomes "3"), while titleType stays an
            // int.
            return DBContext.SqlDapper.GetModelList<string>(sqlStr, new { TaskId = taskId, ObjectType = objectType.ToString(), TitleType = titleType });
        }
    }
}
