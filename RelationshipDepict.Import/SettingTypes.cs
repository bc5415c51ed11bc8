/*
 * Three settings kinds with explicit values from 0 to 2.
 */
namespace RelationshipDepict.Import
{
    public enum SettingTypes
    {
        账户资料管理  = 0,
        去重同笔交易 = 1,
        交易类型字典 = 2
    }
}
