/*
 * Plain container pairing untyped diagram Data with lists of bank card and phone strings; it has
 * no behavior.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Analysis
{
    public class CurrentRelationDiagramModel
    {
        public object Data { get; set; }
        public List<string> BankCardList { get; set; }
        public List<string> PhoneList { get; set; }
    }
}
