/*
 * Holds fixed identifier strings for tag title categories as compile-time constants, which are
 * copied into calling code when it is compiled, so changing one means rebuilding its callers.
 */
namespace RelationshipDepict.Dto.Enum
{
    public struct TagTileId
    {
        public const string 个人 = "200859ec-d3cd-11eb-89dd-6c4b901b54b2";
        public const string 公司 = "2e7919e7-064c-421f-a27d-b68f61a00da0";
        public const string 第三方支付 = "8f3cadd8-d35e-4e36-8b54-6fe254c3daba";
        public const string 其他 = "fcea0ff9-d3cc-11eb-89dd-6c4b901b54b2";
        public const string 空 = "c1669aed-ea8c-11eb-902b-002324eecd67";
    }
}
