/*
 * Two tag kinds; the member name 编辑 also appears in TagStates.
 */
namespace RelationshipDepict.Import
{
    public enum TagTypes
    {

        新增 = 0,
        编辑 = 1
    }
}
