/*
 * Base entity whose string key is set to a new GUID on construction, so rows get their Id before
 * insert.
 */
using Dapper.Contrib.Extensions;
using System;

namespace RelationshipDepict.Data
{
    /// <summary>
    /// 基类
    /// </summary>
    public class BaseInfo
    {
		[ExplicitKey]
         public string Id { get; set; }
        public BaseInfo()
        {
            this.Id = Guid.NewGuid().ToString();
        }

    }
}
