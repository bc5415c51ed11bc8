/*
 * Routes import batches to data handlers and keeps their state between calls in static caches
 * keyed by import number. A static table maps each DTO type to a handler interface, which is
 * resolved from the IoC container on a batch's first Import and reused for later slices of that
 * batch, all sharing DataCache. Commit hands the cached data to that handler but leaves it
 * registered, so HandleAfterImportCompleted can find it afterwards and then release it.
 * CancelImport instead drops both the handler and the cached data.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Business
{
    public class ImportProcessFactory
    {
        public static object LockObj { get; private set; } = new object();

        /// <summary>
        /// Keys are DTO types, and values are the handler interface types to resolve for them.
        /// </summary>
        private static Dictionary<Type, Type> HandlerTypes = new Dictionary<Type, Type>();
        /// <summary>
        /// 当前导入批次使用的Handler
        /// </summary>
        private static ConcurrentDictionary<string, IDataHandler> Handlers = new ConcurrentDictionary<string, IDataHandler>();

        /// <summary>
        /// 当前导入批次数据缓存
        /// </summary>
        public static ConcurrentDictionary<string, List<ImportBase>> DataCache = new ConcurrentDictionary<string, List<ImportBase>>();

        /// <summary>
        /// Nine DTO-to-handler mappings are registered before any import can run.
        /// </summary>
        static ImportProcessFactory()
        {
            //标准数据数据处理
            RegisterDataHandler(typeof(IImportMobileDataHandler), typeof(MobileDataDto));
            RegisterDataHandler(typeof(IImportBankBillDataHandler), typeof(BankBillDataDto));
            RegisterDataHandler(typeof(IImportOpenAccountDataHandler), typeof(OpenAccountDataDto));
            RegisterDataHandler(typeof(IImportPersonDataHandler), typeof(PersonDataDto));
            RegisterDataHandler(typeof(IImportBaseStationCodeDataHandler), typeof(BaseStationCodeDataDto));
            RegisterDataHandler(typeof(IImportTeFuHaoDataHandler), typeof(TeFuHaoDataDto));

            //其他数据处理
            RegisterDataHandler(typeof(IImportPhoneUserInfoDataHandler), typeof(PhoneUserInfoDataDto));
            RegisterDataHandler(typeof(IImportWXBillDataHandler), typeof(WXBillDto));
            RegisterDataHandler(typeof(IImportWXRegisterInfoDataHandler), typeof(WXRegisterInfoDto));
        }

        /// <summary>
        /// 注册数据导入处理器
        /// </summary>
        /// <param name="handerType"></param>
        /// <param name="dataType"></param>
        public static void RegisterDataHandler(Type handerType, Type dataType)
        {
            // A second registration for the same DTO type replaces the earlier handler type rather
            // than failing.
            if (HandlerTypes.ContainsKey(dataType))
            {
                HandlerTypes[dataType] = handerType;
            }
            else
            {
                HandlerTypes.Add(dataType, handerType);
            }
        }

        /// <summary>
        /// 模板导入
        /// 为了提高模板导入效率，需要具有导入、核准 、取消功能。 导入缓存不写入中间表，但标识为导入状态，在核准时写入中间表。
        /// 相同的不要提示重复 相同数据数量越多，导入核准的时间也越长（过滤重复数据需要循环遍历缓存数据集合，并且还需要遍历查询，所以 数据越大 时间指数式增加，建议 1万条一个模板）
        /// 同一模板的数据 多次分批导入，最后一并核准
        /// </summary>
        /// <param name="importNo"></param>
        /// <param name="data"></param>
        public static void Import(string importNo, List<ImportBase> data)
        {
            // Only the first item is inspected: its runtime type chooses the handler and its
            // TaskId goes to the handler, so a list is expected to hold one DTO type from one
            // task.
            var first = data.FirstOrDefault();
            string taskId = first.TaskId;
            var modelType = first.GetType();
            if (HandlerTypes.ContainsKey(modelType))
            {
                IDataHandler handler = default(IDataHandler);
                //为保证一个批次数据可以并行导入 所以用一个handler进行分批导入后，多个线程可以可以用同一数据缓存
                if (!Handlers.TryGetValue(importNo, out handler))
                {
                    // The registered type is an interface, so the container supplies the concrete
                    // handler, and ImportNo and TaskId are set before the handler is offered to
                    // the shared dictionary.
                    handler = Container.Current.Resolve(HandlerTypes[modelType]) as IDataHandler;
                    handler.ImportNo = importNo;
                    handler.TaskId = taskId;
                    //添加到缓存
                    // If another thread added a handler first, the stored handler is used for this batch.
                    handler = Handlers.GetOrAdd(importNo, handler);
                }
                System.Console.WriteLine("导入：" + importNo);
                //导入数据不写入数据库，仅保存到缓存
                handler.Import(DataCache, data);
            }
            else
            {
                throw new MessageException("未找到可执行的导入组件。");
            }
        }

        /// <summary>
        /// 取消导入
        /// </summary>
        /// <param name="importNo"></param>
        public static void CancelImport(string importNo)
        {
            List<ImportBase> datas;
            // The cached data and the handler are dropped; the import ends here.
            DataCache.TryRemove(importNo, out datas);
            // With the handler gone, a later Commit for this number returns an empty state.
            Handlers.TryRemove(importNo, out _);
            if (datas != null)
            {
                datas.Clear();
            }
        }

        /// <summary>
        /// 提交导入到清表
        /// </summary>
        /// <param name="importNo"></param>
        /// <returns></returns>
        public static ImportState Commit(string importNo)
        {
            System.Console.WriteLine("提交：" + importNo);
            ImportState state = new ImportState();
            IDataHandler handler = default(IDataHandler);
            // An unknown import number, for example after CancelImport, yields an empty
            // ImportState instead of an error, and the handler stays in Handlers after committing.
            if (Handlers.TryGetValue(importNo, out handler))
            {
                return handler.Commit(DataCache);
            }
            return state;
        }

        /// <summary>
        /// 数据入库后处理
        /// </summary>
        /// <param name="importNos"></param>
        /// <returns></returns>
        public static ImportState HandleAfterImportCompleted(List<string> importNos)
        {
            ImportState state = new ImportState();
            try
            {
                // Only one handler is used, the first cached key equal to any given import number;
                // for example, with handlers for A and B and input [B, C], B's handler is chosen
                // and receives the whole list.
                string key = Handlers.Keys.FirstOrDefault(a => importNos.Any(b => b == a));
                // None of the numbers has a handler, so there is nothing to process.
                if (key.IsNullOrEmptyOrWhiteSpace())
                {
                    return state;
                }
                IDataHandler handler = default(IDataHandler);
                if (Handlers.TryGetValue(key, out handler))
                {
                    // The imports end here, so their handlers are released.
                    importNos.ForEach(no => Handlers.TryRemove(no, out _));
                    return handler.HandleAfterImportCompleted(importNos);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and an empty ImportState is returned, so the exception does
                // not reach callers.
                LogLocalFactory.LogError("数据入库后相关业务处理报错", ex);
            }
            return state;
        }
    }
}
