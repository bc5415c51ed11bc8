/*
 * Same contract as the CSV rule, but it works on a whole DataTable: Check tests the fit, then the
 * user, account and flow tables are extracted.
 */
using System.Data;

namespace RelationshipDepict.Import
{
    public interface IExcelRule
    {
        bool Check(DataTable dataTable);

        DataTable GetUserTable(DataTable dataTable);

        DataTable GetAccountData(DataTable dataTable);

        DataTable GetFlowData(DataTable dataTable);

        bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable dataTable, ref TableHeaderIndex headerIndex, ref bool isFlowData);
    }
}
