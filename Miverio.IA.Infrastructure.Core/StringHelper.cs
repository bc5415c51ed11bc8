/*
 * String checks and conversions: null and blank tests, stripping whitespace and control characters
 * from names, a digits-only test, an MD5 hex digest of UTF-8 text, and a length rule that returns
 * a message rather than throwing. ValidateHelper returns empty text on success, so callers test
 * its result with IsNullOrEmpty.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Miverio.IA.Infrastructure.Core
{
    public static class StringHelper
    {
        /// <summary>为 null、空串或只含空白字符</summary>
        public static bool IsNullOrEmptyOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>为 null 或空串</summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>去掉字符串中的空白和控制字符（如列名中的换行、空格），得到裸名称</summary>
        public static string RemoveExtraKeyString(this string value)
        {
            if (value == null)
            {
                return null;
            }
            // Spaces inside the text are removed too, so " First Name\r\n" becomes "FirstName".
            return new string(value.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray());
        }

        /// <summary>非空且只由数字组成</summary>
        public static bool IsMunberic(string value)
        {
            // Only ASCII 0-9 match: "007" passes, while "-1", "1.5" and full-width digits fail.
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, "^[0-9]+$");
        }

        /// <summary>UTF-8 文本的 MD5（32 位小写十六进制）</summary>
        public static string GetMD5Hash(string value)
        {
            using (var md5 = MD5.Create())
            {
                return HashCodeHelper.ByteArrayToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }
    }

    public static class ValidateHelper
    {
        /// <summary>
        /// 校验字符串长度在 range[0]..range[1] 之间；isRequired 时不能为空（默认可空，必填的调用方传 true）。通过时返回空串，否则返回提示。
        /// </summary>
        public static string ValidateStringLength(string value, string name, int[] range, bool isRequired = false)
        {
            // Blank text such as "   " counts as empty and skips the length rule, so an optional
            // field passes even when range[0] is above 0.
            if (string.IsNullOrWhiteSpace(value))
            {
                return isRequired ? string.Format("{0}不能为空！", name) : string.Empty;
            }
            // range needs at least two elements and both bounds are inclusive. With {2, 10}, "a"
            // fails and "ab" passes. Length counts the UTF-16 chars of the untrimmed value.
            if (value.Length < range[0] || value.Length > range[1])
            {
                return string.Format("{0}长度应为{1}到{2}个字符！", name, range[0], range[1]);
            }
            return string.Empty;
        }
    }
}
