/*
 * Tag model carrying the ids that share its title type and title; the constructor starts that list
 * empty, so callers can append without a null check.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Controls
{
    public class GCustomTagModel : CustomTagModel
    {
        /// <summary>
        /// 初始化实例
        /// </summary>
        public GCustomTagModel()
        {
            this.SameTypeAndTitleIds = new List<string>();
        }

        /// <summary>
        /// 获取或设置 同titletype和title的id集合
        /// </summary>
        public List<string> SameTypeAndTitleIds { get; set; }
    }
}
