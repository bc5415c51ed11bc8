using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the company jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface ICompany
    {
        Dto.CompanyDto GetCompany(string companyId);
        List<Dto.CompanyDto> GetCompanyList(string taskId);
    }
}
