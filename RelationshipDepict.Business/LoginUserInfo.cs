/*
 * Keeps one user id in a static property shared across the whole process.
 */
namespace RelationshipDepict.Business
{
    /// <summary>
    /// The id stays null until some caller assigns it.
    /// </summary>
    public class LoginUserInfo
    {
        //用于记录当前登陆用户的id
        public static string GetUserId { get; set; }
    }
}
