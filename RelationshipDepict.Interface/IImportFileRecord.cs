/*
 * Declares recording which files were imported into a task, and querying those records by file
 * type and target number. It also declares deleting bills by id for a file type.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the importFileRecord jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IImportFileRecord
    {
        void AddImportFileRecord(string taskId, List<Dto.ImportFileRecordDto> logs);
        void DeleteBillsById(Dto.Enum.FileTypes templateTypes, List<string> ids);
        List<Dto.ImportFileRecordDto> GetImportFileRecord(string taskId, Dto.Enum.FileTypes templateTypes, string targetNumber);
        bool GetIsImportFileRecord(string taskId, Dto.Enum.FileTypes templateTypes, string targetNumber);
    }
}
