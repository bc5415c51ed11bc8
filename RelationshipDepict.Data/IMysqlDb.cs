/*
 * Declares a generic MySQL data-access contract for entities derived from BaseInfo, addressed by
 * string ids. It covers single-row writes and lookups, whole-table reads and bulk inserts, and
 * exposes SqlDapper for queries outside this contract.
 */
using System.Collections.Generic;
using Dapper;
using Miverio.IA.Infrastructure.Core;
using MySql.Data.MySqlClient;
using Dapper.Contrib.Extensions;

namespace RelationshipDepict.Data
{
    public interface IMysqlDb
    {
        /// <summary>
        /// Hands callers the underlying SqlDapperUtil for SQL that the generic methods here do not
        /// cover.
        /// </summary>
        SqlDapperUtil SqlDapper { get; }

        string GetTableName<T>() where T : BaseInfo;

        void Add<T>(T model) where T : BaseInfo;

        void Update<T>(T model) where T : BaseInfo;

        T FindByID<T>(string id) where T : BaseInfo ;

        bool ExistByID<T>(string id) where T : BaseInfo;

        /// <summary>
        /// Takes no filter or paging arguments, so it loads the whole table of T into one list.
        /// </summary>
        List<T> FindAll<T>() where T : BaseInfo;

        void Delete<T>(string id) where T : BaseInfo;

        /// <summary>
        /// 批量写入数据
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        int BulkInsert<T>(List<T> entity,string tableName) where T : BaseInfo;

        /// <summary>
        /// 生成批量写入的SQL：一条多行 insert，列为 T 的公开属性，值写在语句里（调用方直接执行，不带参数）
        /// </summary>
        string BulkInsertSql<T>(List<T> entity, string tableName) where T : BaseInfo;

    }
}
