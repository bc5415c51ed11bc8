using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the import jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IImport
    {
        int Import(string importNo, byte[] data);
        Dto.ImportState ImportCommit(string importNo);
        void ImportRollback(string importNo);
        Dto.ImportState HandleAfterImportCompleted(List<string> importNos);
    }
}
