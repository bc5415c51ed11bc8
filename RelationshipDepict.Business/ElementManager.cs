/*
 * Reads the person elements of a task and turns each row into a DTO carrying its type's display
 * name and a follow count. The follow count comes from the bank card or phone the element points
 * to. Element type names come from a lookup table read in full.
 */
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 要素业务信息
    /// </summary>
    [IocRegister(typeof(IElementManager))]
    public class ElementManager : IElementManager
    {
        IMysqlDb DBContext;
        public ElementManager(IMysqlDb dbContext)
        {
            this.DBContext = dbContext;
        }
        /// <summary>
        /// 获取要素元素类型
        /// </summary>
        public List<PersonElementTypeDto> GetPersonElementTypeList()
        {
            return DBContext.FindAll<t_rs_person_elementtype>().MapToList<PersonElementTypeDto>();
        }

        public List<ElementDto> GetTaskAllElements(string taskId) {
            IEnumerable<t_rs_person_element> query = DBContext.FindAll<t_rs_person_element>().Where(T => { return T.Taskid == taskId; });

            // Adds the follow flags of the bank card and the phone whose ID equals ELEMENTID, with
            // IFNULL turning a missing match into 0; an element linked to a followed card and no
            // phone gets 1.
            string isfollowSql = @"SELECT a.id ,IFNULL(b.ISFOLLOW,0)+ IFNULL(c.ISFOLLOW,0) as ISFOLLOW FROM t_rs_person_element a
                        LEFT JOIN t_rs_bankcard b on a.ELEMENTID = b.ID
                        left join t_rs_phone c  on a.ELEMENTID = c.ID
                        where a.TASKID = @TaskId";
            Dictionary<string, int> isfollows = DBContext.SqlDapper.GetModelList<ElementDto>(isfollowSql, new { TaskId = taskId }).ToDictionary(t => t.Id, v => v.Isfollow);
            List<ElementDto> model = new List<ElementDto>();
            foreach (var item in query)
            {
                ElementDto dto = new ElementDto()
                {
                    Id = item.Id,
                    PersonID = item.Personid,
                    EId = item.Elementid,
                    EType = item.Elementtype,
                    EName = GetPersonElementTypeList().Where(t => t.Meaning == item.Elementtype).FirstOrDefault().Name,
                    ETypeID = item.Elementtypeid,
                    IsArchives = item.Isarchives,
                    EValue = item.Elementvalue
                };
                // Elements absent from the follow query keep the DTO's default Isfollow.
                if (isfollows != null && isfollows.ContainsKey(dto.Id))
                {
                    dto.Isfollow = isfollows[dto.Id];
                }
                model.Add(dto);
            }

            return model;
        }
    }
}
