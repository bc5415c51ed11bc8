/*
 * Process-wide import settings kept in static members, so a change to any of them affects every
 * later reader in the process.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Import
{
    public class SystemConfig
    {
        public const string EmptyShapeName = "存钱/取现";

        /// <summary>
        /// Starts empty. The setter is private, so only this class can replace the dictionary, but
        /// any caller can add or remove entries.
        /// </summary>
        public static Dictionary<int, TableHeaderExtractRule> TableHeaderExtractRuleDic { get; private set; } =
            new Dictionary<int, TableHeaderExtractRule>();

        /// <summary>
        /// Excel一页数据最大条数
        /// </summary>
        public static int DefaultPageSize = int.MaxValue;

        /// <summary>
        /// 每批数据的大小
        /// </summary>
        public static int ImportDataLoadSize = 100;

        /// <summary>
        /// 最大并行数
        /// </summary>
        public static int MaxDegreeOfParallelism = 8;

        /// <summary>
        /// 导入与导入之前需要加的间隔
        /// </summary>
        public static int ImportInterval = 30000;
    }
}
