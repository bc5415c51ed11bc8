/*
 * Declares an import handler that works against a shared ConcurrentDictionary cache holding
 * ImportBase lists. Import takes the cache plus incoming rows, and Commit takes the cache and
 * returns an ImportState. ImportNo, TaskId and DBContext are settable properties on the handler.
 * The generic form adds typed Data plus GetData and SetData, which take the cache and an import
 * number.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// 数据处理器接口
    /// </summary>
    public interface IDataHandler
    {
        /// <summary>
        /// 导入批次号
        /// </summary>
        string ImportNo { get; set; }
        string TaskId { get; set; }
        /// <summary>
        /// 数据库上下文
        /// </summary>
        IMysqlDb DBContext { get; set; }

        /// <summary>
        /// 数据导入
        /// </summary>
        /// <param name="dataCache">数据缓存</param>
        /// <param name="data">处理数据</param>
        void Import(ConcurrentDictionary<string, List<ImportBase>> dataCache,List<ImportBase> data);
        

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="dataCache">数据缓存</param>
        ImportState Commit(ConcurrentDictionary<string,List<ImportBase>> dataCache);

        /// <summary>
        /// Takes several import numbers at once, the same signature as on IImportManager.
        /// </summary>
        ImportState HandleAfterImportCompleted(List<string> importNos);

        /// <summary>
        /// Takes ImportBase rows directly, with no cache argument.
        /// </summary>
        void InsertToTable(List<ImportBase> data);
    }

    /// <summary>
    /// 数据泛型处理器接口
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    public interface IDataHandler<T> : IDataHandler where T : class
    {
        List<T> Data { get; set; }
        /// <summary>
        /// GetData returns List&lt;T&gt;, and SetData takes the same cache and import number but
        /// returns void.
        /// </summary>
        List<T> GetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo);
        void SetData(ConcurrentDictionary<string, List<ImportBase>> dataCache, string importNo);
    }
}
