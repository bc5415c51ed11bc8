/*
 * Constants rather than an enum, so they compare directly with the plain int Gender field.
 */
namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 性别代码（PersonInfoModel.Gender 的取值）
    /// </summary>
    public static class Gender
    {
        public const int 无 = 0;
        public const int 女 = 1;
        public const int 男 = 2;
    }
}
