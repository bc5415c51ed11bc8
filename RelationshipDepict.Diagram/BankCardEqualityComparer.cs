/*
 * Lets sets, dictionaries and Distinct treat bank cards with the same account number as one card.
 */
using RelationshipDepict.Diagram.Object;
using System.Collections.Generic;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 按账号判断两张银行卡是否相同
    /// </summary>
    public class BankCardEqualityComparer : IEqualityComparer<EBankCardInfoModel>
    {
        public bool Equals(EBankCardInfoModel x, EBankCardInfoModel y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.AccountNumber == y.AccountNumber;
        }

        public int GetHashCode(EBankCardInfoModel obj)
        {
            // Null cards and null account numbers hash to 0, matching Equals, where two cards with
            // null numbers count as equal.
            return obj?.AccountNumber?.GetHashCode() ?? 0;
        }
    }
}
