/*
 * Compares BankCardStaticModel instances by Id alone, for use with hashing collections or LINQ set
 * operations. Two objects with equal Ids count as the same card even when their other fields
 * differ.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Analysis
{
    public class BankCardPortraitEqualityComparer : IEqualityComparer<BankCardStaticModel>
    {
        public bool Equals(BankCardStaticModel x, BankCardStaticModel y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            if (x == y)
            {
                return true;
            }

            return x.Id == y.Id;
        }

        public int GetHashCode(BankCardStaticModel obj)
        {
            // All models with a null Id hash to -1, which keeps hashing consistent with Equals,
            // where two null Ids compare equal.
            if (obj.Id == null)
            {
                return -1;
            }

            return obj.Id.GetHashCode();
        }
    }
}
