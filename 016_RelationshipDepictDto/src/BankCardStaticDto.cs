namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Adds nothing to BankCardDto, so it serializes exactly like its base.
    /// </summary>
    public class BankCardStaticDto : BankCardDto
    {
    }


}
