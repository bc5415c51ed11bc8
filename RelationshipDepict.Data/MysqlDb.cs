/*
 * Generic MySQL data access for BaseInfo entities, where each call opens its own connection from
 * the shared SqlDapperUtil and disposes it afterwards. Single-row CRUD uses Dapper.Contrib, which
 * takes the table from the entity's [Table] attribute and the key from [ExplicitKey]. Raw SQL
 * methods get the table name from GetTableName instead. The bulk methods take T's public property
 * names as column names, so those properties must match the table's columns.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.LogService.LogLocal;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RelationshipDepict.Data
{
    /// <summary>
    /// Registered with the IoC container as the IMysqlDb implementation; the SqlDapperUtil built in
    /// the constructor serves every method.
    /// </summary>
    [IocRegister(typeof(IMysqlDb), LifeStyle.Instance)]
    public class MysqlDb : IMysqlDb
    {

        static string connName = "Mysql";

        public SqlDapperUtil SqlDapper { get; private set; }

        public MysqlDb()
        {
            SqlDapper = new SqlDapperUtil(connName);
        }

        public void Add<T>(T model) where T : BaseInfo
        {
            using (var conn = SqlDapper.GetDbConnection())
            {
                conn.Insert(model);
            }
        }

        public void Delete<T>(string id) where T : BaseInfo
        {
            using (var conn = SqlDapper.GetDbConnection())
            {
                string tablename = this.GetTableName<T>();
                // A table name cannot be a parameter, so it is formatted into the text while the
                // id stays a parameter; limit 1 removes at most one row.
                string sql = string.Format("delete from {0} where id=@Id limit 1", tablename);

                conn.Execute(sql, new SqlParam<string>(id));
            }
        }

        public List<T> FindAll<T>() where T : BaseInfo
        {
            using (var conn = SqlDapper.GetDbConnection())
            {
                return conn.GetAll<T>().ToList();
            }
        }

        public T FindByID<T>(string id) where T : BaseInfo
        {
            using (var conn = SqlDapper.GetDbConnection())
            {
                return conn.Get<T>(id);
            }
        }

        public string GetTableName<T>() where T : BaseInfo
        {
            var attr = (typeof(T)).GetCustomAttribute<TableAttribute>();

            return attr.Name;
        }

        public void Update<T>(T model) where T : BaseInfo
        {
            using (var conn = SqlDapper.GetDbConnection())
            {
                conn.Update(model);
            }
        }

        /// <summary>
        /// Returns the row count from MySqlBulkLoader.Load, or 0 without touching the database when
        /// the table name is empty or the list is empty.
        /// </summary>
        public int BulkInsert<T>(List<T> entity, string tabName) where T : BaseInfo
        {
            if (String.IsNullOrEmpty(tabName))
            {
                LogLocalFactory.LogError("表名不能为空", new Exception("BulkInsert方法表名为空"));
                return 0;
            }
            if (entity.Count == 0)
            {
                return 0;
            }
            // GetTempFileName creates an empty file only to get a unique name; that file is
            // deleted and the name is reused under the common application data folder.
            var csvPath = Path.GetTempFileName();
            File.Delete(csvPath);
            csvPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.GetFileName(csvPath));
            entity.EntitySaveToCsv(csvPath);
            var result = 0;
            try
            {
                using (var conn = (MySqlConnection)SqlDapper.GetDbConnection())
                {
                    MySqlBulkLoader msbl = new MySqlBulkLoader(conn);
                    msbl.FieldTerminator = ",";
                    msbl.FieldQuotationCharacter = '\"';
                    msbl.EscapeCharacter = '\"';
                    msbl.LineTerminator = FileHelper.CsvLineTerminator;
                    msbl.FileName = csvPath;
                    // The CSV's first line is skipped, so it is never loaded as a row.
                    msbl.NumberOfLinesToSkip = 1;
                    msbl.TableName = tabName;
                    // Columns are T's public property names, inherited Id included, and must line
                    // up with the field order EntitySaveToCsv writes.
                    msbl.Columns.AddRange(typeof(T).GetProperties().Select(clm => clm.Name));
                    result = msbl.Load();
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("批量插入数据出错", ex);

                throw ex;
            }
            finally
            {
                File.Delete(csvPath);
            }

            return result;
        }

        public string BulkInsertSql<T>(List<T> entity, string tabName) where T : BaseInfo
        {
            // Callers run the result without checking the count, so an empty list gives a
            // statement that writes nothing.
            if (entity == null || entity.Count == 0)
            {
                return "do 0";
            }
            // Same columns, in the same order, as BulkInsert: T's public properties.
            var props = typeof(T).GetProperties();
            var sql = new StringBuilder();
            // With properties Id and Name and two entities, this gives insert into `t`
            // (`Id`,`Name`) values ('a','x'),('b','y').
            sql.AppendFormat("insert into `{0}` ({1}) values ", tabName, string.Join(",", props.Select(p => "`" + p.Name + "`")));
            sql.Append(string.Join(",", entity.Select(e => "(" + string.Join(",", props.Select(p => SqlLiteral(p.GetValue(e)))) + ")")));
            return sql.ToString();
        }

        /// <summary>
        /// A value written as a MySQL literal; strings go through MySqlHelper.EscapeString.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            // Case order matters: DateTime, Enum, double and float are all IFormattable, so each
            // must match before the general IFormattable case.
            switch (value)
            {
                case null:
                    return "NULL";
                case string s:
                    return "'" + MySqlHelper.EscapeString(s) + "'";
                case DateTime d:
                    // Six fractional digits keep microseconds, and the invariant culture keeps the
                    // separators fixed on any machine.
                    return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
                case bool b:
                    return b ? "1" : "0";
                case byte[] bytes:
                    // Hex literal, so {0x0A, 0xFF} gives 0x0AFF; an empty array gives '' because a
                    // bare 0x is not a valid literal.
                    return bytes.Length == 0 ? "''" : "0x" + BitConverter.ToString(bytes).Replace("-", "");
                case Enum e:
                    return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case double dbl:
                    return dbl.ToString("R", CultureInfo.InvariantCulture);
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable n:
                    // Covers remaining numbers such as int, long and decimal; with invariant
                    // culture, 12.5m is written 12.5 and never 12,5.
                    return n.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + MySqlHelper.EscapeString(value.ToString()) + "'";
            }
        }

        public bool ExistByID<T>(string id) where T : BaseInfo
        {
            // Selects a constant 1 when a row has this id; any nonzero result counts as existing.
            var cnt = SqlDapper.GetValue<int>($"select 1 from {this.GetTableName<T>()} where id=@Id", new SqlParam<string>(id));

            return cnt != 0;
        }


    }
}
