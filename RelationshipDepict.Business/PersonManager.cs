/*
 * Loads, checks and saves people in a task, assembling each person's elements from the element
 * manager and display icons from the file manager. Single-person reads load the whole task's
 * elements and keep only that person's, while the list read loads people, icons and elements once
 * each and matches them in memory. Saving replaces the person row and its element rows inside one
 * transaction callback. Related people are computed in SQL from trades, calls and manual links,
 * and pending merge candidates are handed out from a shared dictionary under the import lock.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Data;


namespace RelationshipDepict.Business
{
    /// <summary>
    /// 人员业务
    /// </summary>
    [IocRegister(typeof(IPersonManager))]
    public class PersonManager : IPersonManager
    {
        IMysqlDb DBContext;
        /// <summary>
        /// Supplies the task-wide element lists that each person read filters by PersonID.
        /// </summary>
        IElementManager elementManage;
        IFileManager fileManager;
        public PersonManager(IMysqlDb dbContext, IElementManager elementManage, IFileManager fileManager)
        {
            this.DBContext = dbContext;
            this.elementManage = elementManage;
            this.fileManager = fileManager;
        }
        /// <summary>
        /// 根据ID获取人员详细(ID不存在返回null)
        /// </summary>
        /// <param name="personId"></param>
        /// <returns></returns>
        public PersonDto GetPerson(string personId)
        {
            // A missing row is reported as null here, before any attachment or element lookup
            // runs.
            var model = DBContext.FindByID<t_rs_person>(personId);
            if (model == null)
            {
                return null;
            }
            PersonDto dto = model.MapTo<PersonDto>();
            // Attachments are fetched for a one-item owner list and then filtered by Owner again
            // below.
            List<AttachDto> images = fileManager.GetAttachs(new List<string> { dto.Id });
            // Elements are only fetched per task, so the whole task is read and then narrowed to
            // this person.
            List<ElementDto> elements = elementManage.GetTaskAllElements(dto.TaskId);
            dto.ElementList = elements.Where(T => { return T.PersonID == dto.Id; }).ToList();
            dto.DisplayIconList = images.Where(T => { return T.Owner == dto.Id; }).ToList();
            return dto;
        }

        /// <summary>
        /// 根据名称获取人员详细(不存在返回null)
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public PersonDto GetPersonByName(string taskid,string name)
        {
            // Matches on the Pkey column, which SavePerson fills with Name or, when Name is empty,
            // Nickname.
            var model = DBContext.SqlDapper.GetModel<t_rs_person>("SELECT * from t_rs_person t where t.TASKID =@TaskId and t.Pkey = @Name", new { @TaskId= taskid, @Name = name });
            if (model == null)
            {
                return null;
            }
            PersonDto dto = model.MapTo<PersonDto>();
            List<AttachDto> images = fileManager.GetAttachs(new List<string> { dto.Id });
            // Same assembly as GetPerson: icons for this ID and the task's elements filtered to
            // it.
            List<ElementDto> elements = elementManage.GetTaskAllElements(dto.TaskId);
            dto.ElementList = elements.Where(T => { return T.PersonID == dto.Id; }).ToList();
            dto.DisplayIconList = images.Where(T => { return T.Owner == dto.Id; }).ToList();
            return dto;
        }
        /// <summary>
        /// 判断人员是否能被删除
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        public bool GetPersoneCanDelete(string taskId, string personId) {
           // The query selects 1 for any matching row, so the result is false when the person
           // belongs to a company in this task.
           var num = DBContext.SqlDapper.GetValue<int>("SELECT  1 from t_rs_company_organize t where t.TASKID =@TaskId and t.PERSONID = @PersonId", new { TaskId = taskId, PersonId = personId });
            return num==0;
        }
        /// <summary>
        /// 判断人员是否存在
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="taskId"></param>
        /// <param name="pkey"></param>
        /// <param name="idCard"></param>
        /// <returns></returns>
        public string GetPersonExist(string personId,string taskId, string pkey,string idCard)
        {
            // Pkey takes precedence: when both pkey and idCard are given only the pkey query runs,
            // and when both are empty no query runs and null is returned. Either query also
            // requires the row's id to equal personId, so a non-null result can only be that same
            // Id.
            if (!string.IsNullOrEmpty(pkey))
            {
                return DBContext.SqlDapper.GetValue<string>("SELECT  Id from t_rs_person t where  t.TASKID =@TaskId and t.id = @PersonId and t.PKEY=@PKEY", new { TaskId = taskId, PersonId = personId ,PKEY= pkey });
            }
            else if(!string.IsNullOrEmpty(idCard))
            {
                return DBContext.SqlDapper.GetValue<string>("SELECT  Id from t_rs_person t where  t.TASKID =@TaskId and t.id = @PersonId and t.IDCARD=@Card", new { TaskId = taskId, PersonId = personId, Card = idCard });
            }
            return null;
        }
        /// <summary>
        /// 根据场景ID获取人员详细(ID不存在返回null)
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<PersonDto> GetPersonList(string taskId) {
            // One query for the task's people, one batched attachment lookup for all their IDs and
            // one element load for the task, instead of per-person calls.
            List<t_rs_person> query = DBContext.SqlDapper.GetModelList<t_rs_person>("SELECT * from t_rs_person t where  t.TASKID =@TaskId ", new { TaskId = taskId });
            List<PersonDto> personList = query.MapToList<PersonDto>();
            List<AttachDto> allImages = fileManager.GetAttachs(query.Select(t => { return t.Id; }).ToList());
            List<ElementDto> allElements = elementManage.GetTaskAllElements(taskId);
            foreach (var item in personList) {
                // Each person gets the elements and icons whose owner matches its ID; a person
                // with none gets empty lists rather than null.
                item.ElementList = allElements.Where(T => { return T.PersonID == item.Id; }).ToList();
                item.DisplayIconList = allImages.Where(T => { return T.Owner == item.Id; }).ToList();
            }
            return personList;
        }
        /// <summary>
        /// 根据显示名获取详细信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<PersonDto> GetPersonListByDisplaName(string taskId,string name)
        {
            // Filters by Pkey after loading the full task list, so every person's elements and
            // icons are read even when few match.
            return GetPersonList(taskId).Where(t=>t.Pkey==name).ToList();
        }
        /// <summary>
        /// 获取任务对应某人的相关人员
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        public List<PersonDto> GetRelationPersonById(string taskId, string personId) {
          // Builds per-person totals from a union of three tagged sources: type 2 counts
          // transactions between this person's ACCOUNT elements and counterparty accounts tied to
          // a person element, type 1 counts calls with phones of this person's PHONE elements, and
          // type 4 adds a zero row per enabled PERSON_PERSON manual link. Calls are deduplicated
          // on larger number, smaller number and call date, so one call logged from both phones
          // counts once. The inner join keeps only enabled people from at least one source; tags
          // are concatenated and the manual link's VALUE becomes RelationshipContent.
          return DBContext.SqlDapper.GetModelList<PersonDto>(@"
                                     select p.*,t.*,tag.* ,rm.typename RelationshipContent from t_rs_person p
                                    join 
                                    (
                                       select PersonId
										,sum(case type when 1 then quantity else 0 end ) CallsNumber 
										,sum(case type when 2 then quantity else 0 end ) TradesNumber 
										,sum(case type when 3 then quantity else 0 end ) EmailsNumber 
										,sum(case type when 4 then quantity else 0 end ) ManualNumber 
											from (
											    SELECT el.personid AS PersonId, TradeNumber AS quantity,2 AS TYPE FROM (
			                                     SELECT ThisNO,OtherNO,COUNT(1) AS TradeNumber
			                                     FROM
			                                    (
				                                        SELECT CASE WHEN ACCOUNTNUMBER=t3.ELEMENTVALUE THEN ACCOUNTNUMBER ELSE OTHERACCOUNTNUMBER END AS ThisNO, 
				                                        CASE WHEN OTHERACCOUNTNUMBER=t3.ELEMENTVALUE THEN ACCOUNTNUMBER ELSE OTHERACCOUNTNUMBER END AS OtherNO,
			                                        t2.TRADEDATE,
				                                        t2.TRADEDIRECTION,
				                                        t2.TRADEMONEY
				                                        FROM t_rs_bankcarddetails t2
				                                        JOIN t_rs_person_element t3 ON t2.taskid=t3.taskid AND (t2.ACCOUNTNUMBER=t3.ELEMENTVALUE OR t2.OTHERACCOUNTNUMBER=t3.ELEMENTVALUE)
				                                        WHERE t2.TASKID=@TaskId AND t2.OTHERACCOUNTNUMBER!='' AND t2.ISREPEAT =0
				                                        AND t3.personid=@PersonId AND t3.ELEMENTTYPE='ACCOUNT'  
			                                        ) t 
			                                        GROUP BY ThisNO,OtherNO
			    
			                                    ) tc
			                                    JOIN t_rs_bankcard b ON b.ACCOUNTNUMBER=tc.OtherNO
			                                    LEFT JOIN t_rs_person_element el ON b.taskid=el.taskid AND b.ACCOUNTNUMBER=el.ELEMENTVALUE
			                                    WHERE el.taskid=@TaskId
                                        UNION ALL
			                                        SELECT t2.personid AS PersonId,t4. CallsNumber AS quantity ,1 AS TYPE
			                                           FROM t_rs_phone t
			                                            JOIN
			                                            (
			                                              SELECT PhoneNO,COUNT(1) AS CallsNumber   FROM 
			                                              (
				                                          SELECT DISTINCT CASE WHEN pd.PHONENO=p.hm THEN pd.OTHERPHONENO ELSE pd.PHONENO END AS PhoneNO
				                                           ,CONCAT(GREATEST(pd.PhoneNO,pd.OtherPhoneNO),LEAST(pd.PhoneNO,pd.OtherPhoneNO),pd.CallDate) HASH 
				                                            ,pd.calldate
				                                           FROM t_rs_phone p
				                                          JOIN 
				                                          t_rs_phonedetails pd ON p.taskid=pd.taskid  AND (p.hm=pd.PHONENO OR p.hm=pd.OTHERPHONENO)
				                                           WHERE p.taskid=@TaskId 
				                                            AND p.isenabled=1 
					                                            AND p.hm IN (SELECT elementvalue  FROM t_rs_person_element 
								                                        WHERE elementtype='PHONE' 
								                                            AND  personid=@PersonId
								                                            )
				                                        ) t GROUP BY t.PhoneNO
			                                            ) t4 ON t.hm=t4.PhoneNO
			                                            LEFT JOIN v_t_rs_phonepersonid t2 ON t2.taskid=t.taskid AND t.hm=t2.elementvalue -- 人员与手机关联表
			                                            WHERE t2.taskid=@TaskId
			                                union all
											select case when objectone=@PersonId then objecttwo else objectone end as PersonId,0,4 from t_rs_manualrelationship 
													where type='PERSON_PERSON' and taskid=@TaskId and (objectone=@PersonId or objecttwo=@PersonId) and isenabled=1
																	
																			) a group by PersonId       
																) t on p.id=t.personid
                                    left join 
                                    (
                                        select objectid , group_concat(content) as TagString from t_rs_objecttag where taskid=@TaskId and isenabled=1
                                        group by objectid
                                    ) tag on p.id=tag.objectid 
                                    left join
                                    (
                                        select case when objectone=@PersonId then objecttwo else objectone end as PersonId, VALUE typename from t_rs_manualrelationship 
															where type='PERSON_PERSON' and taskid=@TaskId and (objectone=@PersonId or objecttwo=@PersonId) and isenabled=1
                                    ) rm on rm.PersonId=p.id 
                                    where p.isenabled=1", new { TaskId = taskId, PersonId = personId });
        }
        /// <summary>
        /// 保存人员
        /// </summary>
        /// <returns>编辑的人员ID</returns>
        public string SavePerson(PersonDto updatePerson)
        {
            // The whole replace runs inside the BeginTransaction callback, and the callback's
            // return value, the incoming Id, is what SavePerson returns.
            return DBContext.SqlDapper.BeginTransaction<string>((cnt) =>{
                string Id = updatePerson.Id;
                //先删除该人员下的要素和人员，在添加,避免传送的要素只是一部分数据
                DBContext.SqlDapper.ExecuteCommand(@"
                    DELETE p,e from t_rs_person p 
                    left JOIN  t_rs_person_element e on p.ID=e.PERSONID
                    where  p.ID =  @Id", new { Id = Id });
                t_rs_person_element element = null;
                List<t_rs_person> personlist = new List<t_rs_person>();
                List<t_rs_person_element> pelementlist = new List<t_rs_person_element>();
                // Pkey is the name GetPersonByName matches: Name when set, else Nickname, so an
                // empty Name with Nickname "A" gives Pkey "A". It is set on the DTO before mapping
                // so the stored row carries it.
                updatePerson.Pkey = updatePerson.Name.IsNullOrEmpty() ? updatePerson.Nickname : updatePerson.Name;
                t_rs_person person = updatePerson.MapTo<t_rs_person>();
                personlist.Add(person);
                if (updatePerson.ElementList != null)
                {
                    //要素
                    updatePerson.ElementList.ForEach(p =>{
                        // Each element row is rebuilt from the DTO with the person's Id, the
                        // mapped Taskid and the current time, so elements left out of ElementList
                        // are gone after saving.
                        element = new t_rs_person_element()
                        {
                            Taskid = person.Taskid,
                            Elementid = p.EId,
                            Personid = updatePerson.Id,
                            Isarchives = p.IsArchives,
                            Elementtype = p.EType,
                            Elementtypeid = p.ETypeID,
                            Elementvalue = p.EValue,
                            Createtime = DateTime.Now
                        };
                        pelementlist.Add(element);
                    });
                    
                }
                //更新图片的Owner
                fileManager.UpdateAttachs(updatePerson.Id,FileType.Person.ToString(), updatePerson.DisplayIconList);
                // Person and elements are written with bulk inserts; with a null ElementList the
                // element list stays empty and only the person row is added.
                DBContext.BulkInsert<t_rs_person>(personlist,"t_rs_person");
                DBContext.BulkInsert<t_rs_person_element>(pelementlist, "t_rs_person_element");
                return Id;
            });
        }
        /// <summary>
        ///  获取需要合并的人员
        /// </summary>
        /// <returns></returns>
        public List<PersonDto> GetMergePerson() {
            // Under the import lock, as a person import's commit writes MergePersons.
            lock (ImportProcessFactory.LockObj)
            {
                // Copies the values before clearing, and doing both under the lock means no entry
                // written between the copy and the clear is dropped, so each pending merge is
                // handed out once.
                List<PersonDto> model = ImportPersonDataHandler.MergePersons.Values.ToList();
                //清除数据 避免重复采集
                ImportPersonDataHandler.MergePersons.Clear();
                return model;
            }
        }
    }
}
