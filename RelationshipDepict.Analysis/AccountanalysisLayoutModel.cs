/*
 * Holds layout text for one account together with a ThisNo value; the constructor does not set
 * IsLayout, so it starts false.
 */
namespace RelationshipDepict.Analysis
{
    public class AccountanalysisLayoutModel
    {
        public AccountanalysisLayoutModel(string layoutStr, string accountId, string thisNo)
        {
            LayoutStr = layoutStr;
            AccountId = accountId;
            ThisNo = thisNo;
        }

        public string LayoutStr { get; set; }

        public string AccountId { get; set; }

        public string ThisNo { get; set; }

        public bool IsLayout { get; set; }
    }
}
