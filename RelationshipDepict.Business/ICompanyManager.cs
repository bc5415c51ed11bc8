/*
 * Looks up one company by id, or all companies of a task.
 */
using RelationshipDepict.Dto;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    public interface ICompanyManager
    {
        CompanyDto GetCompany(string companyId);

        List<CompanyDto> GetCompanyList(string taskId);
    }
}
