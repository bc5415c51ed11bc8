/*
 * Maps a product's version-type text to a grant level. The text must parse as a member name or
 * number and also be a defined member, so "9" parses but is rejected; that case, unparsable text
 * and a null product all give the unlicensed level.
 */
using Miverio.IA.Client.Common;

namespace ThinkingTools.Admin.Security.Enum
{
    /// <summary>
    /// 授权版本
    /// </summary>
    public enum GrantVersonEnum
    {
        未授权,
        试用版,
        个人_查询专用版,
        个人_分析专用版,
        专业版
    }

    public static class GrantVersonExtensions
    {
        /// <summary>
        /// 当前授权版本：授权信息中的版本类型；没有或不认识时为未授权
        /// </summary>
        public static GrantVersonEnum GetCurrentEnum(this ProductInfo product)
        {
            GrantVersonEnum grant;
            if (product != null && System.Enum.TryParse(product.VersionType, out grant) && System.Enum.IsDefined(typeof(GrantVersonEnum), grant))
            {
                return grant;
            }
            return GrantVersonEnum.未授权;
        }
    }
}
