/*
 * Holds two Dapper.Contrib row types. Each maps to the table named in its Table attribute, not to
 * this file's name. The first, for t_rs_thinkingchartauthcache, pairs a user Id and master Id with
 * an authority type, cloud Id, key, name, property name and value, and a condition. The second,
 * for t_rs_thinkingmapstyledefault, pairs a diagram Id with a style Id and a style type.
 */
using System;
using Dapper.Contrib.Extensions;
namespace RelationshipDepict.Data
{
    /// <summary>
    /// 不要手动添加或更改主键 t_rs_thinkingchartauthcache 表的实体类
    /// </summary>
    [Table("t_rs_thinkingchartauthcache")]
    public class t_rs_thinkingchartauthcache : BaseInfo
    {
        public t_rs_thinkingchartauthcache()
        {

        }
        /// <summary>
        /// Dapper builds column names from property names, so renaming a property changes which
        /// column it binds to.
        /// </summary>
        public string userId { get; set; }
        public string masterId { get; set; }
        /// <summary>
        /// 权限类型
        /// </summary>
        public Byte AuthorityType { get; set; }
        /// <summary>
        /// 云端权限ID
        /// </summary>
        public string cloudId { get; set; }
        public string AuthKey { get; set; }
        public string AuthName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }

        public string Condition { get; set; }
    }

    /// <summary>
    /// 不要手动添加或更改主键 t_rs_thinkingmapstyledefault 表的实体类
    /// </summary>
    [Table("t_rs_thinkingmapstyledefault")]
    public class t_rs_thinkingmapstyledefault : BaseInfo
    {
        public t_rs_thinkingmapstyledefault()
        {

        }
        /// <summary>
        /// 图表Id
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// 样式Id
        /// </summary>
        public string StyleId { get; set; }
        /// <summary>
        /// 样式类型
        /// </summary>
        public Byte StyleType { get; set; }
    }

}
