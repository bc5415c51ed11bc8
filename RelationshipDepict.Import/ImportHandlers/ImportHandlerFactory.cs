/*
 * Builds one handler for each concrete BaseImportHandler subclass in its assembly when the type is
 * first used, and hands the handlers out by template type. Callers share these instances: each
 * GetImportHandler call sets TaskId and reruns InitParams on the same object.
 */
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace RelationshipDepict.Import.ImportHandlers
{
    /// <summary>
    /// 类工场静态类,为所有具体类的提供实例
    /// </summary>
    public static class ImportHandlerFactory
    {
        /// <summary>
        /// 所有的类型实例
        /// </summary>
        static Dictionary<TemplateTypes, BaseImportHandler> baseImportHandlerDic;

        /// <summary>
        /// 静态构造,将当前程序集的所有导入类保存
        /// </summary>
        static ImportHandlerFactory()
        {
            baseImportHandlerDic = new Dictionary<TemplateTypes, BaseImportHandler>();
            //加载当前程序集的所有类型
            List<Type> objTypes = typeof(BaseImportHandler).Assembly
                .GetTypes().Where(p => typeof(BaseImportHandler).IsAssignableFrom(p)).ToList();
            BaseImportHandler baseImportHandler = null;

            foreach (Type type in objTypes)
            {
                // Each concrete handler needs a parameterless constructor for
                // Activator.CreateInstance and a Template distinct from every other handler's.
                // Dictionary.Add throws on a duplicate key, which makes the static constructor
                // fail.
                if (!type.IsAbstract && type.IsClass)
                {
                    baseImportHandler = Activator.CreateInstance(type) as BaseImportHandler;

                    baseImportHandlerDic.Add(baseImportHandler.Template, baseImportHandler);
                }
            }

        }

        /// <summary>
        /// 获取导入操作类
        /// </summary>
        /// <param name="taskId">任务编号</param>
        /// <param name="templateTypes">模板类型</param>
        /// <returns>导入类实例</returns>
        public static BaseImportHandler GetImportHandler(string taskId, TemplateTypes templateTypes)
        {
            BaseImportHandler baseImportHandler = null;

            //获取基类类型
            baseImportHandlerDic.TryGetValue(templateTypes, out baseImportHandler);
            // TaskId is set before InitParams on the shared instance, and the bank handler copies
            // it into each record during Convert.
            baseImportHandler.TaskId = taskId;
            baseImportHandler.InitParams();
            return baseImportHandler;
        }
    }
}
