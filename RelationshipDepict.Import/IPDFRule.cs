/*
 * Rule for PDF input, checked against a file name and its content.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Import
{
    public interface IPDFRule
    {
        bool Check(string file, string content);

        List<string> GetAllPageLine();
    }
}
