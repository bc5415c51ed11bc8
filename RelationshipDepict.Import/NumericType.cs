/*
 * Serializable enum; AUTO, DEC and HEX get the implicit values 0, 1 and 2.
 */
using System;

namespace RelationshipDepict.Import
{
    [Serializable]
    public enum NumericType
    {
        AUTO,
        DEC,
        HEX
    }
}
