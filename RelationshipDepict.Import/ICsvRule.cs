/*
 * Rule for CSV input, where each row arrives as a Dictionary keyed by column index: Check tests
 * the fit, and the Get methods build tables.
 */
using System.Collections.Generic;
using System.Data;

namespace RelationshipDepict.Import
{
    public interface ICsvRule
    {
        bool Check(Dictionary<int, string> data);

        DataTable GetUserTable(Dictionary<int, string> data);

       DataTable GetAccountData(Dictionary<int, string> data);

        DataTable GetFlowData(Dictionary<int, string> data);

        /// <summary>
        /// Returns a success flag and passes results back through ref, so the caller must
        /// initialize headerIndex and isFlowData first.
        /// </summary>
        bool GetTableHeaderIndex(TableHeaderExtractRule rule, Dictionary<int, string> data, ref TableHeaderIndex headerIndex, ref bool isFlowData);
    }
}
