/*
 * Runs Dapper queries against a MySQL database whose connection string is looked up by name in the
 * configuration file. Each query method opens a fresh connection through GetDbConnection and
 * disposes it before returning, so results are fully read first. BeginTransaction wraps a call in
 * a TransactionScope and records it in thread-static fields. This lets Commit complete the scope
 * and lets a nested call restore the outer scope when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Transactions;
using Dapper;
using MySql.Data.MySqlClient;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// Dapper 数据访问帮助类，连接字符串按名称从配置文件的 connectionStrings 读取。
    /// 每个方法打开自己的连接，用完即关闭。BeginTransaction 内打开的连接（包括 GetDbConnection
    /// 给出的连接）都加入同一个事务。
    /// </summary>
    public class SqlDapperUtil
    {
        /// <summary>
        /// Thread-static, so each thread sees only the innermost scope it opened, and this is
        /// shared by all SqlDapperUtil instances on that thread.
        /// </summary>
        [ThreadStatic]
        private static TransactionScope currentScope;
        [ThreadStatic]
        private static bool currentCommitted;

        private readonly string connectionString;

        /// <param name="connName">配置文件中连接字符串的名称</param>
        public SqlDapperUtil(string connName)
        {
            var setting = ConfigurationManager.ConnectionStrings[connName];
            if (setting == null)
            {
                // A missing name fails at construction, not at the first query.
                throw new ConfigurationErrorsException(string.Format("配置文件中未找到名为{0}的连接字符串。", connName));
            }
            connectionString = setting.ConnectionString;
        }

        /// <summary>
        /// 取一个已打开的数据库连接，由调用者释放。
        /// </summary>
        public IDbConnection GetDbConnection()
        {
            var conn = new MySqlConnection(connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 执行 SQL（或存储过程），有行受影响时返回 true。
        /// </summary>
        public bool ExecuteCommand(string sql, object param = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            using (var conn = GetDbConnection())
            {
                // Returns false when no row is affected, for example an UPDATE whose WHERE matches
                // nothing.
                return conn.Execute(sql, param, null, commandTimeout, commandType) > 0;
            }
        }

        /// <summary>
        /// 取第一行第一列；没有结果时为 default(T)。
        /// </summary>
        public T GetValue<T>(string sql, object param = null)
        {
            using (var conn = GetDbConnection())
            {
                return conn.ExecuteScalar<T>(sql, param);
            }
        }

        /// <summary>
        /// 取第一行映射为 T；没有结果时为 default(T)。
        /// </summary>
        public T GetModel<T>(string sql, object param = null)
        {
            using (var conn = GetDbConnection())
            {
                return conn.QueryFirstOrDefault<T>(sql, param);
            }
        }

        /// <summary>
        /// 取全部行映射为 T 的列表。
        /// </summary>
        public List<T> GetModelList<T>(string sql, object param = null, bool buffered = true)
        {
            using (var conn = GetDbConnection())
            {
                return conn.Query<T>(sql, param, null, buffered).ToList();
            }
        }

        /// <summary>
        /// 在一个事务中执行 func：其中打开的连接都加入该事务。func 正常返回（或其中调用了 Commit）
        /// 则提交，抛出异常则回滚并把异常抛给调用者。嵌套调用加入外层事务。
        /// </summary>
        public T BeginTransaction<T>(Func<IDbConnection, T> func)
        {
            // The outer scope and its flag are saved so the finally block can put them back once
            // this scope ends.
            var outerScope = currentScope;
            var outerCommitted = currentCommitted;
            var options = new TransactionOptions
            {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted,
                Timeout = TransactionManager.MaximumTimeout
            };
            // Required joins an ambient transaction when one exists, so a nested call runs inside
            // the outer one; a nested scope disposed without Complete aborts the whole
            // transaction.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                currentScope = scope;
                currentCommitted = false;
                try
                {
                    T result;
                    // 给出的连接未打开：同一事务中同时只能有一个打开的连接，用它的语句会自己打开、关闭它。
                    using (var conn = new MySqlConnection(connectionString))
                    {
                        result = func(conn);
                    }
                    // If func throws, Complete is skipped, and disposing the scope rolls the
                    // transaction back before the exception reaches the caller.
                    Commit();
                    return result;
                }
                finally
                {
                    currentScope = outerScope;
                    currentCommitted = outerCommitted;
                }
            }
        }

        /// <summary>
        /// 提交当前线程的事务（BeginTransaction 结束时生效）；不在事务中时不做任何事。
        /// </summary>
        public void Commit()
        {
            if (currentScope != null && !currentCommitted)
            {
                // The flag keeps the same scope from being completed twice, which TransactionScope
                // rejects, when func already called Commit before the Commit at the end of
                // BeginTransaction.
                currentScope.Complete();
                currentCommitted = true;
            }
        }
    }

    /// <summary>
    /// 单个 Id 参数（SQL 中写作 @Id）。
    /// </summary>
    public class SqlParam<T>
    {
        public SqlParam(T id)
        {
            // Dapper binds this Id property to @Id in the SQL text.
            Id = id;
        }

        public T Id { get; set; }
    }
}
