/*
 * Validates an object against the DataAnnotations attributes on its properties. A null object or
 * any failed attribute becomes a single ParameterException whose message starts with the caller's
 * title.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Miverio.IA.Infrastructure.Core.Exceptions;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 按对象属性上的校验特性（System.ComponentModel.DataAnnotations）校验对象。
    /// </summary>
    public static class VerifyField
    {
        /// <summary>
        /// 对象为 null 或有属性未通过校验时抛出 ParameterException，消息以 title 开头。
        /// </summary>
        public static void VerifyFields(object obj, string title)
        {
            if (obj == null)
            {
                throw new ParameterException(string.Format("{0}不能为空。", title));
            }
            var results = new System.Collections.Generic.List<ValidationResult>();
            // Passing true as the last argument checks every validation attribute, not only
            // Required. Every failure is collected in results instead of stopping at the first.
            if (!Validator.TryValidateObject(obj, new ValidationContext(obj, null, null), results, true))
            {
                // Messages are joined with a full-width semicolon, so two failures A and B under
                // title T read "T：A；B".
                throw new ParameterException(string.Format("{0}：{1}", title, string.Join("；", results.Select(t => t.ErrorMessage))));
            }
        }
    }
}
