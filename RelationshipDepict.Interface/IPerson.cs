/*
 * Declares saving and reading persons, looking them up by id, name or display name, and finding
 * related persons. It also declares checking whether a person may be deleted. SavePerson returns a
 * string, and GetPersonExist takes a key and an id card along with the ids.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the person jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IPerson
    {
        List<Dto.PersonDto> GetMergePerson();
        List<Dto.PersonDto> GetPersonList(string taskID);
        string SavePerson(Dto.PersonDto personDto);
        Dto.PersonDto GetPerson(string personId);
        Dto.PersonDto GetPersonByName(string taskid, string name);
        List<Dto.PersonDto> GetRelationPersonById(string taskId, string personId);
        bool GetPersoneCanDelete(string taskId, string personId);
        string GetPersonExist(string personId, string taskId, string pkey, string idCard);
        List<Dto.PersonDto> GetPersonListByDisplaName(string taskId, string name);
        bool PersonCanDelete(string taskId, string id, string exitPersonId);
    }
}
