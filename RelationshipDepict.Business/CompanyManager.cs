/*
 * Builds company views for a task, each company carrying the people linked to it through the
 * organize table. Person details come from the person manager's task-wide list, which already
 * holds elements and display icons. That list is then filtered in memory down to each company's
 * member IDs.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 人员公司业务类
    /// </summary>
    [IocRegister(typeof(ICompanyManager))]
    public class CompanyManager : ICompanyManager
    {
        IMysqlDb DBContext;
        IPersonManager personManager;

        public CompanyManager(IMysqlDb dbContext, IPersonManager personManager)
        {
            this.DBContext = dbContext;
            this.personManager = personManager;
        }
        /// <summary>
        /// 根据ID获取公司信息
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public CompanyDto GetCompany(string companyId)
        {
            // Reads the company row by ID and maps it to the DTO; its TaskId decides which task's
            // people are loaded below.
            var model = DBContext.FindByID<t_rs_company>(companyId).MapTo<CompanyDto>();
            List<string> pids = DBContext.SqlDapper.GetModelList<CompanyOrganizeDto>("SELECT PERSONID from t_rs_company_organize t where t.COMPANYID=@COMPANYID", new { COMPANYID = companyId }).Select(T => { return T.PersonID; }).ToList();
            //返回结果中暂时去掉个人只有ID的人员详细信息
            List<PersonDto> allPerson = personManager.GetPersonList(model.TaskId);
            // Keeps only task people whose ID appears in the organize rows, so an organize entry
            // naming a person outside the company's task is not returned.
            model.PersonList = allPerson.Where(T => { return pids.Contains(T.Id); }).ToList();
            return model;
        }
        /// <summary>
        /// 获取任务场景下的公司数据
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public List<CompanyDto> GetCompanyList(string taskId) {
            List<CompanyDto> companyList = DBContext.SqlDapper.GetModelList<t_rs_company>("SELECT * from t_rs_company t where  t.TASKID =@TaskId ", new { TaskId = taskId }).MapToList<CompanyDto>();
            List<PersonDto> allPerson = personManager.GetPersonList(taskId);
            // Loads every organize row once, not per company; the loop below filters them in
            // memory by company ID and reassigns pids for each company.
            var allCompanyOrganize = DBContext.FindAll<t_rs_company_organize>();
            List<string> pids = new List<string>();
            foreach (var item in companyList) {
                pids = allCompanyOrganize.Where(T => { return T.Companyid == item.Id; }).Select(T => { return T.Personid; }).ToList();
                item.PersonList = allPerson.Where(T => { return pids.Contains(T.Id); }).ToList();
            }
            return companyList;
        }
    }
}
