/*
 * Entry point for batch imports: the byte payload is Protobuf-deserialized into import models, and
 * each call, from import through commit, rollback and post-completion handling, is passed on to
 * ImportProcessFactory keyed by the import number.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using System.Collections.Generic;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(IImportManager))]
    public class ImportManager : IImportManager
    {
        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int Import(string importNo, byte[] data)
        {
            // The payload must deserialize to a list holding at least one item, because the
            // factory reads the first element's type and task id.
            var models = SerializeHelp.ProtobufDeserialize<List<ImportBase>>(data);
            ImportProcessFactory.Import(importNo, models);
            // The result is 1 whenever no exception is thrown.
            return 1;
        }

        /// <summary>
        /// 确认导入
        /// </summary>
        /// <param name="importNo"></param>
        /// <returns></returns>
        public ImportState ImportCommit(string importNo)
        {
            return ImportProcessFactory.Commit(importNo);
        }

        /// <summary>
        /// 取消导入
        /// </summary>
        /// <param name="importNo"></param>
        public void ImportRollback(string importNo)
        {
            ImportProcessFactory.CancelImport(importNo);
        }

        /// <summary>
        /// 导入完成后处理
        /// </summary>
        /// <param name="importNos"></param>
        /// <returns></returns>
        public ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            return ImportProcessFactory.HandleAfterImportCompleted(importNos);
        }
    }
}
