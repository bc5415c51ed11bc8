/*
 * Four GUID strings held as const, so their values are compiled directly into any code that uses
 * them.
 */
namespace RelationshipDepict.Import.Common
{
    public class DictionaryType
    {
        public const string 可疑人员 = "d84eff3b-c71a-4de4-9af8-f243af9f6772";

        public const string 嫌疑人 = "7C010C43-935A-464E-A633-C11B7935077B";

        public const string 证人 = "91CED76F-3E41-4C38-9A21-CC197E7EE6AE";

        public const string 受害人 = "DDAC966F-09AC-495E-909E-0434C0E89857";
    }
}
