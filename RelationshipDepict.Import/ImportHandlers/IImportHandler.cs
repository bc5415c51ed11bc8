/*
 * Contract keyed by an import number: Convert turns a file into ImportBase records and writes to
 * strLog, Import stores them, and Commit returns an ImportState.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Generic;
using System.Text;

namespace RelationshipDepict.Import.ImportHandlers
{
    public interface IImportHandler
    {
        List<ImportBase> Convert(ImportFileViewModel file, string importNo,ref StringBuilder strLog);

        void Import(string importNo, List<ImportBase> data);

        ImportState Commit(string importNo);
    }
}
