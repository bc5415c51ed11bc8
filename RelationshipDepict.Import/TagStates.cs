/*
 * Two tag states with the explicit values 0 and 1.
 */
namespace RelationshipDepict.Import
{
    public enum TagStates
    {
        显示 = 0,

        编辑 = 1
    }
}
