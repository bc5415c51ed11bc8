// Stands in for Dapper.Contrib's SqlMapperExtensions (Dapper.Contrib.Extensions), which no registry here serves:
// Insert, Get, GetAll, Update and Delete of one record on the served Dapper, written for MySQL/MariaDB, values as parameters.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper.Contrib.Extensions
{
    public static class SqlMapperExtensions
    {
        private static readonly ConcurrentDictionary<Type, string> TableNames = new ConcurrentDictionary<Type, string>();

        /// <summary>Inserts the record. Returns the generated id when the class has a [Key], else the rows written.</summary>
        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var type = typeof(T);
            var keys = KeyProperties(type);
            var columns = WritableProperties(type).Except(keys).ToList();
            var sql = $"insert into {Quote(GetTableName(type))} ({string.Join(", ", columns.Select(p => Quote(p.Name)))}) values ({string.Join(", ", columns.Select(p => "@" + p.Name))})";
            if (keys.Count == 0)
            {
                return connection.Execute(sql, entityToInsert, transaction, commandTimeout);
            }
            // One command, so LAST_INSERT_ID() is read on the session that inserted.
            var id = connection.ExecuteScalar<long>(sql + "; select LAST_INSERT_ID();", entityToInsert, transaction, commandTimeout);
            var key = keys[0];
            if (key.CanWrite)
            {
                var keyType = Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType;
                key.SetValue(entityToInsert, Convert.ChangeType(id, keyType), null);
            }
            return id;
        }

        /// <summary>Reads the record with this key value, or null when there is none.</summary>
        public static T Get<T>(this IDbConnection connection, object id, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var type = typeof(T);
            var key = SingleKey(type, nameof(Get));
            var parameters = new DynamicParameters();
            parameters.Add("id", id);
            return connection.QueryFirstOrDefault<T>($"select * from {Quote(GetTableName(type))} where {Quote(key.Name)} = @id", parameters, transaction, commandTimeout);
        }

        /// <summary>Reads every row of the table.</summary>
        public static IEnumerable<T> GetAll<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Query<T>($"select * from {Quote(GetTableName(typeof(T)))}", null, transaction, true, commandTimeout);
        }

        /// <summary>Writes every non-key column of the record to the row with its key. True when a row matched.</summary>
        public static bool Update<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var type = typeof(T);
            var keys = AllKeyProperties(type);
            if (keys.Count == 0)
            {
                throw new ArgumentException("Entity must have at least one [Key] or [ExplicitKey] property");
            }
            var columns = WritableProperties(type).Except(keys).ToList();
            var sql = $"update {Quote(GetTableName(type))} set {string.Join(", ", columns.Select(p => $"{Quote(p.Name)} = @{p.Name}"))} where {string.Join(" and ", keys.Select(p => $"{Quote(p.Name)} = @{p.Name}"))}";
            return connection.Execute(sql, entityToUpdate, transaction, commandTimeout) > 0;
        }

        /// <summary>Deletes the row with the record's key. True when a row was deleted.</summary>
        public static bool Delete<T>(this IDbConnection connection, T entityToDelete, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            if (entityToDelete == null)
            {
                throw new ArgumentException("Cannot Delete null Object", nameof(entityToDelete));
            }
            var type = typeof(T);
            var keys = AllKeyProperties(type);
            if (keys.Count == 0)
            {
                throw new ArgumentException("Entity must have at least one [Key] or [ExplicitKey] property");
            }
            var sql = $"delete from {Quote(GetTableName(type))} where {string.Join(" and ", keys.Select(p => $"{Quote(p.Name)} = @{p.Name}"))}";
            return connection.Execute(sql, entityToDelete, transaction, commandTimeout) > 0;
        }

        private static string GetTableName(Type type)
        {
            return TableNames.GetOrAdd(type, t =>
            {
                var table = t.GetCustomAttribute<TableAttribute>(true);
                return table != null ? table.Name : t.Name + "s";
            });
        }

        private static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>[Key] properties; without any key attribute, a property named Id counts as a [Key].</summary>
        private static List<PropertyInfo> KeyProperties(Type type)
        {
            var all = type.GetProperties();
            var keys = all.Where(p => p.GetCustomAttribute<KeyAttribute>(true) != null).ToList();
            if (keys.Count == 0 && !all.Any(p => p.GetCustomAttribute<ExplicitKeyAttribute>(true) != null))
            {
                var id = all.FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
                if (id != null)
                {
                    keys.Add(id);
                }
            }
            return keys;
        }

        private static List<PropertyInfo> AllKeyProperties(Type type)
        {
            return KeyProperties(type).Concat(type.GetProperties().Where(p => p.GetCustomAttribute<ExplicitKeyAttribute>(true) != null)).ToList();
        }

        private static PropertyInfo SingleKey(Type type, string method)
        {
            var keys = AllKeyProperties(type);
            if (keys.Count != 1)
            {
                throw new DataException($"{method}<T> only supports an entity with a single [Key] or [ExplicitKey] property");
            }
            return keys[0];
        }

        /// <summary>Properties written on insert and update: not [Write(false)], not [Computed].</summary>
        private static List<PropertyInfo> WritableProperties(Type type)
        {
            return type.GetProperties()
                .Where(p => p.GetCustomAttribute<ComputedAttribute>(true) == null)
                .Where(p => p.GetCustomAttribute<WriteAttribute>(true)?.Write ?? true)
                .ToList();
        }
    }
}
