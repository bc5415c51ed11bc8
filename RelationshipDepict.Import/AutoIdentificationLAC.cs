/*
 * Serializable holder for a single NumericType value.
 */
using System;

namespace RelationshipDepict.Import
{
    [Serializable]
    public class AutoIdentificationLAC
    {
        public NumericType NumericType { get; set; }
    }
}
