/*
 * Adds no members to RelationLinkBase; only its runtime type sets it apart.
 */
namespace RelationshipDepict.Diagram.Object
{
    public class PersonRelationLink : RelationLinkBase
    {
    }
}
