/*
 * Asks a cloud service which templates a data type still needs, downloads their bodies and hands
 * each one to ImportTemplateServiceProxy to store. Progress is reported through a status property
 * and three callbacks. GetOrCreateDownloadManager keeps one shared instance per TemplateTypes, so
 * every caller for a type sees the same pending list and status. Init fills needDownloads first;
 * StartUpdateCommand then downloads that list, and ReDownloadFailTemplates retries records the
 * service holds as failed. Both the check and the downloads run on Task.Run, so status changes and
 * callbacks fire on a worker thread.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.ServiceProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 云端模板下载管理：检查需要下载的模板，下载后由服务存为本地模板；每种数据类型共用一个实例
    /// </summary>
    public class TemplateDownloadManager
    {
        /// <summary>
        /// Shared instances keyed by data type. The dictionary is also the lock object, so
        /// concurrent callers cannot create two managers for the same type.
        /// </summary>
        private static readonly Dictionary<TemplateTypes, TemplateDownloadManager> managers = new Dictionary<TemplateTypes, TemplateDownloadManager>();

        private readonly TemplateSourceEnum source;
        /// <summary>
        /// Null when the manager is built through the public constructor. In that case Init reports
        /// NotNeedDownload and ReDownloadFailTemplates returns at once.
        /// </summary>
        private TemplateTypes? templateType;
        private TemplateImportForShow templateImportStatue = TemplateImportForShow.未开始;
        /// <summary>
        /// Records waiting for download. Init and StartDownload replace this list with a new one
        /// and never change it in place, so a copy already taken by a running download is not
        /// affected.
        /// </summary>
        private List<TemplateDownloadDto> needDownloads = new List<TemplateDownloadDto>();

        /// <summary>
        /// 取得（或创建）该数据类型的下载管理
        /// </summary>
        public static TemplateDownloadManager GetOrCreateDownloadManager(TemplateTypes templateType)
        {
            lock (managers)
            {
                TemplateDownloadManager manager;
                if (!managers.TryGetValue(templateType, out manager))
                {
                    // Managers made here always use the global-share source and get their type
                    // when they are created.
                    manager = new TemplateDownloadManager(TemplateSourceEnum.云端全局共享) { templateType = templateType };
                    managers.Add(templateType, manager);
                }
                return manager;
            }
        }

        public TemplateDownloadManager(TemplateSourceEnum source)
        {
            this.source = source;
            // The command copies the pending list when it runs. The download therefore iterates a
            // fixed snapshot even if Init later replaces needDownloads.
            StartUpdateCommand = new DelegateCommand(o => StartDownload(needDownloads.ToList()));
        }

        /// <summary>
        /// 下载失败时的提示
        /// </summary>
        public Action<string> ShowFailAct { get; set; }

        /// <summary>
        /// 状态改变
        /// </summary>
        public Action ShowStatueChanged { get; set; }

        /// <summary>
        /// 全部下载完成，参数为下载到的模板
        /// </summary>
        public Action<object> AllFinishAct { get; set; }

        /// <summary>
        /// 开始下载
        /// </summary>
        public DelegateCommand StartUpdateCommand { get; private set; }

        public TemplateImportForShow TemplateImportStatue
        {
            get { return templateImportStatue; }
            // Every assignment raises ShowStatueChanged, even when the value is the same.
            // Assignments made from Init's or StartDownload's task raise it on a worker thread.
            private set
            {
                templateImportStatue = value;
                ShowStatueChanged?.Invoke();
            }
        }

        /// <summary>
        /// 等待下载的模板数
        /// </summary>
        public int NeedDownloadNum
        {
            get { return needDownloads.Count; }
        }

        /// <summary>
        /// 检查需要下载的模板：未登录时停在 CheckForUpdateComplete（模板管理按钮据此打开登录）；
        /// 否则按本地的下载记录向云端询问新的模板，记下它们的下载地址，再取出尚未下载的记录
        /// </summary>
        public void Init()
        {
            var user = SystemContext.User;
            if (user == null || string.IsNullOrWhiteSpace(user.AccessToken))
            {
                TemplateImportStatue = TemplateImportForShow.CheckForUpdateComplete;
                return;
            }
            if (!templateType.HasValue)
            {
                TemplateImportStatue = TemplateImportForShow.NotNeedDownload;
                return;
            }
            // The status is set before the background task starts, so a caller already sees 更新检查中
            // when Init returns.
            TemplateImportStatue = TemplateImportForShow.更新检查中;
            Task.Run(() =>
            {
                try
                {
                    var type = (int)templateType.Value;
                    // The service builds the request from its local download records, and the type
                    // is then sent as its numeric text. For example, a type whose value is 3
                    // becomes "3".
                    var request = ImportTemplateServiceProxy.Instance.GetTemplateRequestData(type);
                    request.TemplateType = type.ToString();
                    var results = WebApiClient.Post<List<TemplateDownloadResultDto>>(WebApiUrl.WPFDowanloadDataList, null, request);
                    if (results != null && results.Count > 0)
                    {
                        // Each cloud result becomes a record marked 未下载, with the cloud
                        // SampleSummaryId as its Id and OssUrl as the address that StartDownload
                        // later fetches.
                        ImportTemplateServiceProxy.Instance.InitTemplateDownloadRecord(results.Select(T => new TemplateDownloadDto
                        {
                            Id = T.SampleSummaryId,
                            TemplateType = type,
                            Url = T.OssUrl,
                            UrlTime = T.UrlTime,
                            UrlTimeOut = T.UrlTimeOut,
                            CloudVersionTime = T.CloudVersionTime,
                            TemplateName = T.TemplateName,
                            DownloadStatue = (int)TemplateImport.未下载
                        }).ToList(), type);
                    }
                    // The pending list is read back from the service by status 未下载, not taken from
                    // the cloud results. It therefore reflects every record the service holds in
                    // that state for this type.
                    needDownloads = ImportTemplateServiceProxy.Instance.GetTemplateDownloadRecord(type, (int)TemplateImport.未下载);
                    TemplateImportStatue = needDownloads.Count > 0 ? TemplateImportForShow.NeedDownload : TemplateImportForShow.NotNeedDownload;
                }
                catch (Exception ex)
                {
                    // A failure in the request, the post or the record storage ends in 更新检查失败, and
                    // needDownloads keeps its previous value.
                    ex.CatchAndLog("模板更新检查失败");
                    TemplateImportStatue = TemplateImportForShow.更新检查失败;
                }
            });
        }

        /// <summary>
        /// 重新下载失败的模板
        /// </summary>
        public void ReDownloadFailTemplates()
        {
            if (!templateType.HasValue)
            {
                return;
            }
            // Failed records come from the service, so a retry does not depend on the in-memory
            // pending list.
            StartDownload(ImportTemplateServiceProxy.Instance.GetDefeatedDatas((int)templateType.Value));
        }

        /// <summary>
        /// 逐个下载模板正文，成功的由服务存为模板，失败的记为下载失败
        /// </summary>
        private void StartDownload(List<TemplateDownloadDto> records)
        {
            // A null or empty list leaves the status unchanged and fires no callback.
            if (records == null || records.Count == 0)
            {
                return;
            }
            TemplateImportStatue = TemplateImportForShow.下载中;
            Task.Run(() =>
            {
                var done = new List<TemplateDownloadDto>();
                var failed = 0;
                // Records are downloaded one at a time. A failure is logged and counted, and the
                // loop goes on with the next record.
                foreach (var record in records)
                {
                    try
                    {
                        using (var client = new WebClient())
                        {
                            record.Content = client.DownloadData(record.Url);
                        }
                        // Each record is saved in its own call right after its download, so it
                        // counts as done even if a later record fails.
                        ImportTemplateServiceProxy.Instance.TemplateDownloadSuccess(new List<TemplateDownloadDto> { record });
                        done.Add(record);
                    }
                    catch (Exception ex)
                    {
                        ex.CatchAndLog("模板下载失败");
                        failed++;
                        ImportTemplateServiceProxy.Instance.TemplateDownloadDefeated(new List<TemplateDownloadDto> { record });
                    }
                }
                // Only downloaded records are removed from the pending list, matched by Id. For
                // example, with pending A, B and C and only B downloaded, A and C stay and
                // NeedDownloadNum becomes 2.
                needDownloads = needDownloads.Where(T => !done.Any(D => D.Id == T.Id)).ToList();
                // One failure makes the whole run report 下载失败. AllFinishAct is then not called,
                // even for the records that did download.
                if (failed > 0)
                {
                    TemplateImportStatue = TemplateImportForShow.下载失败;
                    ShowFailAct?.Invoke($"有{failed}个模板下载失败，是否重新下载？");
                }
                else
                {
                    TemplateImportStatue = TemplateImportForShow.下载完成;
                    AllFinishAct?.Invoke(done);
                }
            });
        }
    }
}
