/*
 * Holds a layout string together with the account ID and number it belongs to; the constructor
 * leaves IsLayout false until it is set separately.
 */
namespace RelationshipDepict.Diagram
{
   public class AccountanalysisLayoutModel
    {
        public AccountanalysisLayoutModel(string layoutStr,string accountId,string thisNo)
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
