/*
 * Serializable header, rule and operate string sets, grouped as an OutMap and InMap pair.
 */
using System;

namespace RelationshipDepict.Import
{
    [Serializable]
    public class BankFlowDirectionMap
    {
        public string Header { get; set; }
        public string Rule { get; set; }
        public string Operate { get; set; }
    }
    [Serializable]
    public class BankFlowMapExtend
    {
        public BankFlowDirectionMap OutMap { get; set; }
        public BankFlowDirectionMap InMap { get; set; }
    }
}
