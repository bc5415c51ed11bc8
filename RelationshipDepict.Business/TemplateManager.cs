/*
 * Stores and retrieves data-import templates, both in MySQL and as XML files on disk. User-made
 * templates live in t_rs_importdatatemplate. Shared cloud templates are staged in
 * t_rs_template_download and per-person pushed ones in t_rs_template_direction_download, each
 * staging row moving between the TemplateImport states 未下载, 下载失败 and 下载完成. The update, success and
 * failure calls only change staging rows already stored, which the two Init methods create.
 * Successful shared downloads are copied into the template table at once, while direct ones are
 * copied later by HandleDirectionData. Uploads are tracked in t_rs_template_upload and
 * deduplicated by MD5.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Ioc;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// No member keeps state between calls besides the database handle and the two folder paths.
    /// All progress lives in database rows and template files, so any instance sees the same data.
    /// </summary>
    [IocRegister(typeof(ITemplateManager))]
    public class TemplateManager : ITemplateManager
    {
        /// <summary>
        /// Injected database access. The entity helpers Add, Update and FindByID and raw SQL
        /// through SqlDapper are both used on it, and BeginTransaction wraps the multi-row writes.
        /// </summary>
        private IMysqlDb dbContext;

        /// <summary>
        /// Folder for the editable default map XML files. It is resolved under the application base
        /// directory, not the process working directory, when the instance is built.
        /// </summary>
        private string templatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template");

        /// <summary>
        /// Backup folder inside templatePath, read by GetDefaultBackupMaps. Nothing in this class
        /// writes to it.
        /// </summary>
        private string templateBackupPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "template", "backup");

        public TemplateManager(IMysqlDb dbContext)
        {
            this.dbContext = dbContext;
        }

        public void AddTemplate(DataTemplateDto templateDto)
        {
            // Source is forced to "客户端" on the caller's DTO before mapping, overwriting any value
            // it carried. The DTO passed in is changed as a side effect.
            templateDto.Source = "客户端";
            dbContext.Add(templateDto.MapTo<t_rs_importdatatemplate>());
        }

        public bool ExistsTemplate(DataTemplateDto templateDto)
        {
            bool isExists = false;

            // Duplicate-name check within one template type: a match is any other row with the
            // same Name and TemplateType whose Id differs from the DTO's. Passing a template's own
            // Id keeps it from matching itself during an edit. A null Id or Name is bound as "",
            // so for a new template with no Id every same-named row of the type counts.
            List<string> ids = dbContext.SqlDapper.GetModelList<string>("select Id from t_rs_importdatatemplate where Name = @Name and TemplateType = @TemplateType and   Id <> @Id ", new { Name = templateDto.Name ?? "", TemplateType = templateDto.TemplateType, Id = templateDto.Id ?? "" });

            // A null list and an empty list both mean no conflict.
            if (ids != null && ids.Count > 0)
            {
                isExists = true;
            }
            return isExists;
        }

        public void DeleteTemplates(List<string> ids)
        {
            // The id list is bound to the IN clause, so ids with no row are ignored. Only
            // t_rs_importdatatemplate is touched, not the download staging tables.
            dbContext.SqlDapper.ExecuteCommand("DELETE FROM t_rs_importdatatemplate WHERE id in @Ids", new { Ids = ids });
        }

        public List<DataTemplateDto> GetAllTemplates(TemplateTypes templateType)
        {
            // Newest first and including Content. GetPrivateTemplates returns the same rows of the
            // type without Content or ordering.
            string sql =
                    $@"SELECT 
                            t.Content,
                            t.Creator,
                            t.CreateTime,
                            t.Id,
                            t.IsShare,
                            t.Name,
                            t.Remark,
                            t.TemplateType,
                            t.Source,
                            t.CloudVersionTime,
                            t.CloudTemplateId,
                            t.Origin,
                            t.Area
                        FROM 
                            t_rs_importdatatemplate t
                        WHERE t.TemplateType={(int)  templateType} order by t.CreateTime desc";

            return dbContext.SqlDapper.GetModelList<DataTemplateDto>(sql, new { TemplateType = (int)templateType });
        }

        public string GetDefaultMaps(TemplateTypes templateType)
        {
            // Reads the whole default map file for the type as one string. For a type with no file
            // name in GetTemplateFilePath the path is empty and File.ReadAllText throws
            // ArgumentException; a missing file throws FileNotFoundException.
            string xml = File.ReadAllText(GetTemplateFilePath(templateType, false));
            return xml;
        }

        public string GetDefaultBackupMaps(TemplateTypes templateType)
        {
            // Same as GetDefaultMaps but reads from the backup folder. UpdateDefaultMaps never
            // writes there, so this still returns whatever was placed there after the main file is
            // edited.
            string xml = File.ReadAllText(GetTemplateFilePath(templateType, true));
            return xml;
        }

        /// <summary>
        /// Maps each template type to a fixed file name under the main or backup folder. For
        /// example, TemplateTypes.银行流水模板 with isBackFile true gives
        /// &lt;base&gt;/template/backup/flowtemplate.xml. Types not in the switch fall through to
        /// string.Empty, which callers pass straight to the File methods.
        /// </summary>
        private string GetTemplateFilePath(TemplateTypes templateType, bool isBackFile = false)
        {
            string filePath = string.Empty;
            string currentPath = isBackFile ? templateBackupPath : templatePath;

            switch (templateType)
            {
                case TemplateTypes.银行流水模板:
                    filePath = Path.Combine(currentPath, "flowtemplate.xml");
                    break;
                case TemplateTypes.开户信息模板:
                    filePath = Path.Combine(currentPath, "openaccounttemplate.xml");
                    break;
                case TemplateTypes.微信流水模板:
                    filePath = Path.Combine(currentPath, "wxtemplate.xml");
                    break;
                case TemplateTypes.支付宝流水模板:
                    filePath = Path.Combine(currentPath, "zfbtemplate.xml");
                    break;
                case TemplateTypes.微信财付通注册模板:
                    filePath = Path.Combine(currentPath, "wxregistertemplate.xml");
                    break;
                case TemplateTypes.支付宝注册模板:
                    filePath = Path.Combine(currentPath, "zfbregistertemplate.xml");
                    break;
                case TemplateTypes.邮政查询结果模板:
                    filePath = Path.Combine(currentPath, "logisticstemplate.xml");
                    break;
                case TemplateTypes.话单清单模板:
                    filePath = Path.Combine(currentPath, "mobiletemplate.xml");
                    break;
                case TemplateTypes.人员模板:
                    filePath = Path.Combine(currentPath, "persontemplate.xml");
                    break;
                case TemplateTypes.基站码模板:
                    filePath = Path.Combine(currentPath, "basestationcodetemplate.xml");
                    break;
                case TemplateTypes.特服号模板:
                    filePath = Path.Combine(currentPath, "tefuhaotemplate.xml");
                    break;
                case TemplateTypes.手机资料模板:
                    filePath = Path.Combine(currentPath, "phoneuserinfotemplate.xml");
                    break;
            }
            return filePath;
        }

        public void UpdateDefaultMaps(TemplateTypes templateType, string xml)
        {
            // Overwrites only the main file and leaves the backup copy alone. An unmapped type
            // yields an empty path, and File.WriteAllText then throws ArgumentException before
            // anything is written.
            File.WriteAllText(GetTemplateFilePath(templateType), xml);
        }




        public List<DataTemplateDto> GetPrivateTemplates(TemplateTypes templateType)
        {
            // The only filter is TemplateType, so shared and unshared templates of the type are
            // both returned. Rows come without Content and in no fixed order.
            string sql =
                    $@"SELECT 
                            t.Creator,
                            t.CreateTime,
                            t.Id,
                            t.IsShare,
                            t.Name,
                            t.Remark,
                            t.TemplateType,
                            t.Source,
                            t.CloudVersionTime,
                            t.CloudTemplateId,
                            t.Origin,
                            t.Area
                        FROM 
                            t_rs_importdatatemplate t
                        WHERE t.TemplateType={(int)  templateType}";

            return dbContext.SqlDapper.GetModelList<DataTemplateDto>(sql, new { TemplateType = (int)templateType });
        }

        public List<DataTemplateDto> GetPublicTemplates(TemplateTypes templateType)
        {
            // Adds IsShare=1 to the type filter. Like GetPrivateTemplates it leaves out Content,
            // which GetTemplate loads by id.
            string sql =
                    $@"SELECT 
                            t.Creator,
                            t.CreateTime,
                            t.Id,
                            t.IsShare,
                            t.Name,
                            t.Remark,
                            t.TemplateType,
                            t.Source,
                            t.CloudVersionTime,
                            t.CloudTemplateId,
                            t.Origin,
                            t.Area
                        FROM 
                            t_rs_importdatatemplate t
                        WHERE t.TemplateType={(int)  templateType} and t.IsShare=1";
            return dbContext.SqlDapper.GetModelList<DataTemplateDto>(sql, new { TemplateType = (int)templateType });
        }

        public DataTemplateDto GetTemplate(string id)
        {
            // FindByID loads the full entity by primary key, so unlike the list queries the result
            // includes Content.
            t_rs_importdatatemplate dataTemplate = dbContext.FindByID<t_rs_importdatatemplate>(id);
            return dataTemplate.MapTo<DataTemplateDto>();
        }

        public void UpdateTemplate(DataTemplateDto templateDto)
        {
            // Existence is checked first, so an unknown Id raises DataNotExistException instead of
            // reaching Update.
            t_rs_importdatatemplate existModel = dbContext.FindByID<t_rs_importdatatemplate>(templateDto.Id);

            if (existModel == null)
            {
                throw new DataNotExistException("模板不存在");
            }

            // As in AddTemplate, the DTO's Source is reset to "客户端" before mapping. A template
            // that arrived as "云端共享" and is edited here is therefore tagged "客户端" afterwards.
            templateDto.Source = "客户端";
            dbContext.Update(templateDto.MapTo<t_rs_importdatatemplate>());
        }

        public RequestTemplateDto GetTemplateRequestData(int templateType)
        {
            // Builds what is sent to ask for new shared templates of one type: the newest cloud
            // version time already held, and the ids still to fetch.
            string sql = @"SELECT 
                            t.Id,
                            t.Templatetype,
                            t.Url,
                            t.Url_time,
                            t.Url_timeout,
                            t.Cloud_version_time,
                            t.Download_statue,
                            t.Templatename,
                            t.Remark,
                            t.Content,
                            t.Creator,
                            t.Createtime,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_download t
                        WHERE t.TemplateType = @TemplateType";

            // Loads every staging row of the type once. The status filters below run over this
            // list in memory.
            List<t_rs_template_download> templateDownloadDtos = this.dbContext.SqlDapper.GetModelList<t_rs_template_download>(sql, new { TemplateType = templateType });

            DateTime? maxCloudVersionTime = null;

            // With no completed staging rows, the baseline comes from local templates with Source
            // '云端共享'. If there are none either, DateTime.MinValue is used, the lowest possible
            // time.
            if (templateDownloadDtos.Count(T => T.Download_statue == (byte)TemplateImport.下载完成) == 0)
            {
                string maxCloudVersionSql = "select MAX(t.CLOUDVERSIONTIME) from t_rs_importdatatemplate t where t.SOURCE='云端共享' and t.TEMPLATETYPE=@TemplateType";

                maxCloudVersionTime = dbContext.SqlDapper.GetValue<DateTime?>(maxCloudVersionSql, new { TemplateType = templateType });

                if (!maxCloudVersionTime.HasValue)
                {
                    maxCloudVersionTime = DateTime.MinValue;
                }
            }
            else
            {
                // Otherwise the newest Cloud_version_time among completed staging rows is used,
                // and local templates are not consulted. For example, completed rows at times T1 <
                // T2 give T2 even if a local template carries a later time.
                maxCloudVersionTime = templateDownloadDtos.Where(T => T.Download_statue == (byte)TemplateImport.下载完成).Max(T => T.Cloud_version_time);
            }

            // Rows in 下载失败 or 未下载 are reported for retry; completed rows are not.
            List<string> ids = templateDownloadDtos.Where(T => T.Download_statue == (byte)TemplateImport.下载失败 || T.Download_statue == (byte)TemplateImport.未下载).Select(T => T.Id).ToList();

            // MaxCloudTime is the DateTime formatted by ToString() in the current culture, or ""
            // only when the value is null. TemplateType is sent as an empty string.
            return new RequestTemplateDto()
            {
                Ids = ids,
                MaxCloudTime = maxCloudVersionTime == null ? "" : maxCloudVersionTime.ToString(),
                TemplateType = ""
            };
        }

        public void UpdateOrInsertTemplateDownloadUrl(List<TemplateDownloadDto> downloadInfos)
        {
            // Stores the URLs and metadata returned for rows that InitTemplateDownloadRecord
            // created. Null and empty lists return before any query, and nothing is inserted in
            // any case.
            if (downloadInfos == null)
            {
                return;
            }

            if (downloadInfos.Count == 0)
            {
                return;
            }

            List<string> ids = downloadInfos.Select(T => T.Id).ToList();

            string sql = @"SELECT 
                            t.Id,
                            t.Templatetype,
                            t.Url,
                            t.Url_time,
                            t.Url_timeout,
                            t.Cloud_version_time,
                            t.Download_statue,
                            t.Templatename,
                            t.Remark,
                            t.Content,
                            t.Creator,
                            t.Createtime,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_download t
                        WHERE t.Id in @Ids";
            // One query loads all affected rows up front; each DTO is then matched in memory.
            List<t_rs_template_download> oldDatas = dbContext.SqlDapper.GetModelList<t_rs_template_download>(sql, new { Ids = ids });

            // The updates are issued inside BeginTransaction's callback, and its boolean result is
            // discarded here.
            dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                downloadInfos.ForEach(t =>
                {
                    // Matched by exact string equality in memory, and DTOs with no stored row are
                    // passed over.
                    t_rs_template_download downloadData = oldDatas.FirstOrDefault(p => p.Id == t.Id);

                    if (downloadData != null)
                    {
                        // Download_statue and Createtime are not assigned here, so they keep their
                        // stored values. A row in 下载失败 stays listed for retry until a success
                        // call.
                        downloadData.Cloud_version_time = t.CloudVersionTime;
                        downloadData.Content = t.Content;
                        downloadData.Remark = t.Remark;
                        downloadData.Templatename = t.TemplateName;
                        downloadData.Templatetype = (byte)t.TemplateType;
                        downloadData.Url = t.Url;
                        downloadData.Url_time = t.UrlTime;
                        downloadData.Url_timeout = t.UrlTimeOut;
                        downloadData.Creator = t.Creator;
                        downloadData.Origin = t.Origin;
                        downloadData.Area = t.Area;


                        dbContext.Update(downloadData);
                    }
                });
                return true;
            });

        }

        public List<TemplateDownloadDto> GetTemplateDownloadRecord(int templateType, int downloadStatue)
        {
            string sql = @"SELECT 
                            t.Id,
                            t.Templatetype,
                            t.Url,
                            t.Url_time,
                            t.Url_timeout,
                            t.Cloud_version_time,
                            t.Download_statue,
                            t.Templatename,
                            t.Remark,
                            t.Content,
                            t.Creator,
                            t.Createtime,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_download t
                        WHERE t.TemplateType = @TemplateType and t.Download_statue = @DownloadStatue";

            // Returns staging rows of one type in the given status as DTOs. DownloaedInfosToDtos
            // does not carry Createtime over.
            return this.DownloaedInfosToDtos(dbContext.SqlDapper.GetModelList<t_rs_template_download>(sql, new { TemplateType = templateType, DownloadStatue = downloadStatue }));
        }

        /// <summary>
        /// Replaces the whole staging set for one type. Every existing row of that type, in any
        /// status including 下载完成, is deleted, then each DTO is inserted as 未下载 with the current
        /// time.
        /// </summary>
        public bool InitTemplateDownloadRecord(List<TemplateDownloadDto> downloadDtos, int templateType)
        {
            List<int> templateTypes = downloadDtos.Select(t => t.TemplateType).Distinct().ToList();

            // Passes only when the DTOs carry exactly one distinct TemplateType equal to
            // templateType. For example, types {3} with templateType 3 pass, while {3,4} or {4}
            // throw. An empty list gives a count of 0 and throws too, so a type cannot be cleared
            // through here.
            if (templateTypes.Count != 1 || (templateTypes.Count != 0 && templateTypes.First() != templateType))
            {
                throw new MiverioException("模板下载类型出错");
            }

            return dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                // Because completed rows are deleted as well, a later GetTemplateRequestData call
                // for this type takes its time baseline from local '云端共享' templates.
                dbContext.SqlDapper.ExecuteCommand($"DELETE FROM t_rs_template_download WHERE Templatetype = @Templatetype", new { Templatetype = templateType });

                List<t_rs_template_download> tempDatas = this.DownloadDtosToInfos(downloadDtos);

                tempDatas.ForEach(t =>
                {
                    // Incoming DownloadStatue values are overridden, so every new row starts as
                    // 未下载 and is listed by GetTemplateRequestData for fetching.
                    t.Download_statue = (byte)TemplateImport.未下载;
                    t.Createtime = DateTime.Now;
                });

                tempDatas.ForEach(t =>
                {
                    dbContext.Add(t);
                });

                return true;
            });
        }

        public bool TemplateDownloadSuccess(List<TemplateDownloadDto> downloadDtos)
        {
            // Marks shared downloads as 下载完成 and copies each one into t_rs_importdatatemplate as a
            // shared '云端共享' template. Null or empty input returns true without touching the
            // database. All changes are built in memory first, and the writes happen in one
            // transaction callback at the end.
            if (downloadDtos == null)
            {
                return true;
            }

            if (downloadDtos.Count == 0)
            {
                return true;
            }

            List<string> ids = downloadDtos.Select(t => t.Id).ToList();
            string sql = @"SELECT 
                            t.Id,
                            t.Templatetype,
                            t.Url,
                            t.Url_time,
                            t.Url_timeout,
                            t.Cloud_version_time,
                            t.Download_statue,
                            t.Templatename,
                            t.Remark,
                            t.Content,
                            t.Creator,
                            t.Createtime,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_download t
                        WHERE t.Id in @Ids";
            List<t_rs_template_download> oldDatas = dbContext.SqlDapper.GetModelList<t_rs_template_download>(sql, new { Ids = ids });

            List<t_rs_importdatatemplate> templateInfos = new List<t_rs_importdatatemplate>();

            // Every matched download row is stamped with the values of the DTO with the same id.
            // Rows whose ids are not found in the table are skipped without notice.
            foreach (t_rs_template_download t in oldDatas)
            {
                // If two DTOs share an Id, the earlier one's values are used.
                TemplateDownloadDto templateDownloadDto = downloadDtos.First(p => p.Id == t.Id);
                t.Download_statue = (byte)TemplateImport.下载完成;
                t.Content = templateDownloadDto.Content;
                t.Remark = templateDownloadDto.Remark;
                t.Templatename = templateDownloadDto.TemplateName;
                t.Creator = templateDownloadDto.Creator;
                t.Cloud_version_time = templateDownloadDto.CloudVersionTime;
                t.Area = templateDownloadDto.Area;
                t.Origin = templateDownloadDto.Origin;

                // Each completed row also yields a candidate template with a fresh GUID Id, linked
                // back through Cloudtemplateid. Templatetype comes from the stored row, not from
                // the DTO, and Isshare is set to 1.
                templateInfos.Add(new t_rs_importdatatemplate
                {
                    Id = Guid.NewGuid().ToString(),
                    Cloudtemplateid = t.Id,
                    Content = t.Content,
                    Createtime = DateTime.Now,
                    Creator = t.Creator,
                    Name = t.Templatename,
                    Source = "云端共享",
                    Cloudversiontime = t.Cloud_version_time,
                    Templatetype = t.Templatetype,
                    Remark = t.Remark,
                    Isshare = 1,
                    Area = t.Area,
                    Origin = t.Origin
                });
            }

            List<string> cloudTemplateIds = templateInfos.Select(T => T.Cloudtemplateid).ToList();

            string templateSql = @"SELECT 
                            t.Content,
                            t.Creator,
                            t.CreateTime,
                            t.Id,
                            t.IsShare,
                            t.Name,
                            t.Remark,
                            t.TemplateType,
                            t.Source,
                            t.CloudVersionTime,
                            t.CloudTemplateId,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_importdatatemplate t
                        WHERE t.CloudTemplateId in @CloudTemplateIds and Source = '云端共享' order by t.CreateTime desc";

            // Finds local copies from earlier downloads of the same cloud templates, so a
            // re-download refreshes them in place.
            List<t_rs_importdatatemplate> oldTemplateDatas = dbContext.SqlDapper.GetModelList<t_rs_importdatatemplate>(templateSql, new { CloudTemplateIds = cloudTemplateIds });

            return dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                // Existing copies are updated first, new copies are inserted next, and the staging
                // rows are saved last.
                oldTemplateDatas.ForEach(t =>
                {
                    // Each existing copy is overwritten from its candidate but keeps its own Id,
                    // Createtime and Isshare. If several local rows share one cloud id, all of
                    // them are updated from the same candidate.
                    t_rs_importdatatemplate tempData = templateInfos.First(p => t.Cloudtemplateid == p.Cloudtemplateid);

                    t.Cloudversiontime = tempData.Cloudversiontime;
                    t.Content = tempData.Content;
                    t.Remark = tempData.Remark;
                    t.Name = tempData.Name;
                    t.Creator = tempData.Creator;
                    t.Source = tempData.Source;
                    t.Templatetype = tempData.Templatetype;
                    t.Origin = tempData.Origin;
                    t.Area = tempData.Area;

                    dbContext.Update(t);
                });

                List<t_rs_importdatatemplate> newTemplateDatas = new List<t_rs_importdatatemplate>();

                templateInfos.ForEach(t =>
                {
                    // Only candidates with no existing local copy are inserted. For example, cloud
                    // ids {A,B} with a local copy of A update A and add a new row for B.
                    if (oldTemplateDatas.FirstOrDefault(p => p.Cloudtemplateid == t.Cloudtemplateid) == null)
                    {
                        newTemplateDatas.Add(t);
                    }
                });

                if (newTemplateDatas.Count > 0)
                {
                    newTemplateDatas.ForEach(t =>
                    {
                        dbContext.Add(t);
                    });
                }

                // The staging rows are saved with the 下载完成 status and the values set in the first
                // loop.
                foreach (t_rs_template_download t in oldDatas)
                {
                    dbContext.Update(t);
                }
                return true;
            });
        }

        public bool TemplateDownloadDefeated(List<TemplateDownloadDto> downloadDtos)
        {
            // Sets 下载失败 on the stored rows whose ids are listed and changes nothing else. Their
            // URLs remain, and GetTemplateRequestData and GetDefeatedDatas list them again. Null
            // or empty input returns true without touching the database.
            if (downloadDtos == null)
            {
                return true;
            }

            if (downloadDtos.Count == 0)
            {
                return true;
            }

            List<string> ids = downloadDtos.Select(t => t.Id).ToList();
            string sql = @"SELECT 
                            t.Id,
                            t.Templatetype,
                            t.Url,
                            t.Url_time,
                            t.Url_timeout,
                            t.Cloud_version_time,
                            t.Download_statue,
                            t.Templatename,
                            t.Remark,
                            t.Content,
                            t.Creator,
                            t.Createtime,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_download t
                        WHERE t.Id in @ids";
            List<t_rs_template_download> oldDatas = dbContext.SqlDapper.GetModelList<t_rs_template_download>(sql, new { ids = ids });

            return dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                foreach (t_rs_template_download t in oldDatas)
                {
                    t.Download_statue = (byte)TemplateImport.下载失败;
                    dbContext.Update(t);
                }
                return true;
            });
        }

        public List<TemplateDownloadDto> GetDefeatedDatas(int templateType)
        {
            string sql = @"SELECT 
                            t.Id,
                            t.Templatetype,
                            t.Url,
                            t.Url_time,
                            t.Url_timeout,
                            t.Cloud_version_time,
                            t.Download_statue,
                            t.Templatename,
                            t.Remark,
                            t.Content,
                            t.Creator,
                            t.Createtime,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_download t
                        WHERE t.Templatetype = @Templatetype and Download_statue = @Download_statue";

            // The status is compared against the numeric value of 下载失败.
            return this.DownloaedInfosToDtos(dbContext.SqlDapper.GetModelList<t_rs_template_download>(sql, new { Templatetype = templateType, Download_statue = (int)TemplateImport.下载失败 }));
        }

        public void UpdateOrInsertDirectTemplateDownloadUrl(List<TemplateDownloadDto> downloadInfos)
        {
            // Direct-push counterpart of UpdateOrInsertTemplateDownloadUrl, working on
            // t_rs_template_direction_download. It also copies ClientSampleId, and it only updates
            // rows already stored without changing their status.
            if (downloadInfos == null)
            {
                return;
            }

            if (downloadInfos.Count == 0)
            {
                return;
            }

            List<string> ids = downloadInfos.Select(T => T.Id).ToList();

            string sql = @"SELECT 
                            t.ID,
                            t.TEMPLATETYPE,
                            t.URL,
                            t.URL_TIME,
                            t.URL_TIMEOUT,
                            t.CLOUD_VERSION_TIME,
                            t.CLIENT_SAMPLE_ID,
                            t.DOWNLOAD_STATUE,
                            t.TEMPLATENAME,
                            t.REMARK,
                            t.CONTENT,
                            t.UPLOADID,
                            t.CREATOR,
                            t.CREATETIME,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_direction_download t
                        WHERE t.ID in @IDs";
            // The rows are loaded once, and the matching and updating below follow the same
            // pattern as the shared path.
            List<t_rs_template_direction_download> oldDatas = dbContext.SqlDapper.GetModelList<t_rs_template_direction_download>(sql, new { IDs = ids });

            dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                downloadInfos.ForEach(t =>
                {
                    t_rs_template_direction_download downloadData = oldDatas.FirstOrDefault(p => p.Id == t.Id);

                    if (downloadData != null)
                    {
                        downloadData.Cloud_version_time = t.CloudVersionTime;
                        downloadData.Content = t.Content;
                        downloadData.Remark = t.Remark;
                        downloadData.Templatename = t.TemplateName;
                        downloadData.Templatetype = (byte)t.TemplateType;
                        downloadData.Url = t.Url;
                        downloadData.Url_time = t.UrlTime;
                        downloadData.Url_timeout = t.UrlTimeOut;
                        downloadData.Client_sample_id = t.ClientSampleId;
                        downloadData.Creator = t.Creator;
                        downloadData.Area = t.Area;
                        downloadData.Origin = t.Origin;


                        dbContext.Update(downloadData);
                    }
                });
                return true;
            });

        }

        public List<TemplateDownloadDto> GetDirectTemplateDownloadRecord(int downloadStatue)
        {
            // Unlike the shared query, there is no template type filter, so direct rows of all
            // types in the given status are returned.
            string sql = @"SELECT 
                            t.ID,
                            t.TEMPLATETYPE,
                            t.URL,
                            t.URL_TIME,
                            t.URL_TIMEOUT,
                            t.CLOUD_VERSION_TIME,
                            t.CLIENT_SAMPLE_ID,
                            t.DOWNLOAD_STATUE,
                            t.TEMPLATENAME,
                            t.REMARK,
                            t.CONTENT,
                            t.UPLOADID,
                            t.CREATOR,
                            t.CREATETIME,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_direction_download t
                        WHERE t.DOWNLOAD_STATUE = @DOWNLOAD_STATUE";

            return this.DirectionDownloaedInfosToDtos(dbContext.SqlDapper.GetModelList<t_rs_template_direction_download>(sql, new { DOWNLOAD_STATUE = downloadStatue }));
        }

        public bool InitDirectTemplateDownloadRecord(List<TemplateDownloadDto> downloadDtos)
        {
            List<string> ids = downloadDtos.Select(t => t.ClientSampleId).ToList();

            return dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                // Unlike the shared init, this deletes every direct row not yet 下载完成, across all
                // types, and keeps completed ones. The DTOs' template types are not checked.
                dbContext.SqlDapper.ExecuteCommand($"DELETE FROM t_rs_template_direction_download  where DOWNLOAD_STATUE <> @DownloadStatue", new { DownloadStatue = (int)TemplateImport.下载完成 });

                List<t_rs_template_direction_download> tempDatas = this.DirectionDownloadDtosToInfos(downloadDtos);

                tempDatas.ForEach(t =>
                {
                    // A row without an Id gets a new GUID and a supplied Id is kept. Each row
                    // starts as 未下载 with the current time.
                    t.Id = string.IsNullOrEmpty(t.Id) ? Guid.NewGuid().ToString() : t.Id;
                    t.Download_statue = (byte)TemplateImport.未下载;
                    t.Createtime = DateTime.Now;
                });

                tempDatas.ForEach(t =>
                {
                    dbContext.Add(t);
                });

                return true;
            });
        }

        public bool DirectTemplateDownloadSuccess(List<TemplateDownloadDto> downloadDtos)
        {
            // Marks direct rows as 下载完成 and stores their content but creates no templates;
            // HandleDirectionData does that once no direct row is pending. Unlike the shared path,
            // Cloud_version_time is not changed here.
            if (downloadDtos == null)
            {
                return true;
            }

            if (downloadDtos.Count == 0)
            {
                return true;
            }

            List<string> ids = downloadDtos.Select(t => t.Id).ToList();
            string sql = @"SELECT 
                            t.ID,
                            t.TEMPLATETYPE,
                            t.URL,
                            t.URL_TIME,
                            t.URL_TIMEOUT,
                            t.CLOUD_VERSION_TIME,
                            t.CLIENT_SAMPLE_ID,
                            t.DOWNLOAD_STATUE,
                            t.TEMPLATENAME,
                            t.REMARK,
                            t.CONTENT,
                            t.UPLOADID,
                            t.CREATOR,
                            t.CREATETIME,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_direction_download t
                        WHERE t.ID in @IDs";
            List<t_rs_template_direction_download> oldDatas = dbContext.SqlDapper.GetModelList<t_rs_template_direction_download>(sql, new { IDs = ids });

            return dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                foreach (t_rs_template_direction_download t in oldDatas)
                {
                    // As with shared downloads, each matched row takes its content from the DTO
                    // with the same id.
                    TemplateDownloadDto templateDownloadDto = downloadDtos.First(p => p.Id == t.Id);
                    t.Download_statue = (byte)TemplateImport.下载完成;
                    t.Content = templateDownloadDto.Content;
                    // Client_sample_id is also taken from the DTO, replacing the value stored at
                    // init.
                    t.Client_sample_id = templateDownloadDto.ClientSampleId;
                    t.Remark = templateDownloadDto.Remark;
                    t.Templatename = templateDownloadDto.TemplateName;
                    t.Creator = templateDownloadDto.Creator;
                    t.Area = templateDownloadDto.Area;
                    t.Origin = templateDownloadDto.Origin;
                    dbContext.Update(t);
                }
                return true;
            });
        }

        public bool DirectTemplateDownloadDefeated(List<TemplateDownloadDto> downloadDtos)
        {
            // Marks matching direct rows 下载失败. HandleDirectionData then does nothing until those
            // rows are completed or removed by InitDirectTemplateDownloadRecord.
            if (downloadDtos == null)
            {
                return true;
            }

            if (downloadDtos.Count == 0)
            {
                return true;
            }

            List<string> ids = downloadDtos.Select(t => t.Id).ToList();
            string sql = @"SELECT 
                            t.ID,
                            t.TEMPLATETYPE,
                            t.URL,
                            t.URL_TIME,
                            t.URL_TIMEOUT,
                            t.CLOUD_VERSION_TIME,
                            t.CLIENT_SAMPLE_ID,
                            t.DOWNLOAD_STATUE,
                            t.TEMPLATENAME,
                            t.REMARK,
                            t.CONTENT,
                            t.UPLOADID,
                            t.CREATOR,
                            t.CREATETIME,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_template_direction_download t
                        WHERE t.ID in @IDs";
            List<t_rs_template_direction_download> oldDatas = dbContext.SqlDapper.GetModelList<t_rs_template_direction_download>(sql, new { IDs = ids });

            return dbContext.SqlDapper.BeginTransaction(cnt =>
            {
                foreach (t_rs_template_direction_download t in oldDatas)
                {
                    t.Download_statue = (byte)TemplateImport.下载失败;
                    dbContext.Update(t);
                }
                return true;
            });
        }

        public List<TemplateDownloadDto> HandleDirectionData()
        {
            // Turns completed direct downloads into local '个人推送' templates, and always returns an
            // empty list. A single direct row in any status other than 下载完成 blocks the whole run.
            if (dbContext.SqlDapper.GetValue<int>("select COUNT(1) from t_rs_template_direction_download t where t.DOWNLOAD_STATUE <> @DownloadStatue;", new { DownloadStatue = (int)TemplateImport.下载完成 }) != 0)
            {//有正在下载的方向模板则不处理
                return new List<TemplateDownloadDto>();
            }

            // Given the zero count above, the rows loaded here are the completed ones.
            List<t_rs_template_direction_download> downloadDatas = dbContext.SqlDapper.GetModelList<t_rs_template_direction_download>($"select * from t_rs_template_direction_download;");
            if (downloadDatas != null && downloadDatas.Count() > 0)
            {
                // All deletes and inserts run in one transaction callback, whose result is not
                // checked.
                dbContext.SqlDapper.BeginTransaction(cnt =>
                    {

                        List<string> cloundIDs = downloadDatas.Select(t => t.Id).ToList();

                        List<string> oldCloundIDs = new List<string>();

                        if (cloundIDs.Count != 0)
                        {
                            string templateSql = @"SELECT 
                            t.Content,
                            t.Creator,
                            t.CreateTime,
                            t.Id,
                            t.IsShare,
                            t.Name,
                            t.Remark,
                            t.TemplateType,
                            t.Source,
                            t.CloudVersionTime,
                            t.CloudTemplateId,
                            t.Area,
                            t.Origin
                        FROM 
                            t_rs_importdatatemplate t
                        WHERE t.CloudTemplateId in @CloudTemplateIds and t.Source = '个人推送'";

                            List<t_rs_importdatatemplate> oldTemplateDatas = dbContext.SqlDapper.GetModelList<t_rs_importdatatemplate>(templateSql, new { CloudTemplateIds = cloundIDs });

                            // These are the pushed templates that already exist locally. They are
                            // deleted and re-created further down from the downloaded content.
                            oldCloundIDs = oldTemplateDatas.Select(t => t.Cloudtemplateid).ToList();

                            // Old pushed copies are deleted and re-created below rather than
                            // updated, so they get new Ids and Createtime values.
                            dbContext.SqlDapper.ExecuteCommand($"DELETE FROM t_rs_importdatatemplate where SOURCE='个人推送' and CLOUDTEMPLATEID in @IDs", new { IDs = oldCloundIDs });
                        }
                        // Only staging rows whose cloud id already had a local copy are removed. A
                        // row seen for the first time stays, so the next call finds the copy made
                        // now, replaces it again and removes the row then. For example, rows A
                        // (copy exists) and B (new) leave B in the table and a fresh copy of each.
                        dbContext.SqlDapper.ExecuteCommand($"DELETE FROM t_rs_template_direction_download where ID in @IDs", new { IDs = oldCloundIDs });

                        List<t_rs_importdatatemplate> newTemplateDatas = new List<t_rs_importdatatemplate>();

                        // Every download row becomes a new template. A new GUID keeps its Id
                        // apart from the cloud id.
                        downloadDatas.ForEach(t =>
                        {
                            // Source is set to '个人推送', the value the lookup above matches on, and
                            // Isshare to 1.
                            newTemplateDatas.Add(new t_rs_importdatatemplate
                            {
                                Id = Guid.NewGuid().ToString(),
                                Cloudtemplateid = t.Id,
                                Content = t.Content,
                                Createtime = DateTime.Now,
                                Creator = t.Creator,
                                Name = t.Templatename,
                                Source = "个人推送",
                                Cloudversiontime = t.Cloud_version_time,
                                Templatetype = t.Templatetype,
                                Remark = t.Remark,
                                Isshare = 1,
                                Area = t.Area,
                                Origin = t.Origin
                            });
                        });

                        newTemplateDatas.ForEach(t =>
                        {
                            dbContext.Add(t);
                        });

                        return true;
                    });
            }

            return new List<TemplateDownloadDto>();
        }

        public TemplateUploadDto InsertOrGetTemplateUpload(TemplateUploadDto uploadDto)
        {
            // Deduplicates uploads by MD5. If a row has the same hash, that stored record is
            // returned, and the caller's Id, file name and size are not used.
            string sql = @"SELECT 
                            t.ID,
                            t.FILENAME,
                            t.FILESIZE,
                            t.MD5,
                            t.SHEET,
                            t.UPLOADTIME,
                            t.ISHANDLE,
                            t.UPLOADER
                        FROM 
                            t_rs_template_upload  t
                        WHERE t.MD5 = @MD5";

            // With no row for the hash, the null check below leads to a new insert.
            t_rs_template_upload uploadInfo = dbContext.SqlDapper.GetModel<t_rs_template_upload>(sql, new { MD5 = uploadDto.MD5 });

            if (uploadInfo != null)
            {
                return uploadInfo.MapTo<TemplateUploadDto>();
            }


            // A new record starts with an empty Uploader, a null Uploadtime, Sheet 0 and Ishandle
            // 0. The null Uploadtime keeps it out of GetUploadTime until TemplateUploadFinish sets
            // a time.
            t_rs_template_upload sample = new t_rs_template_upload()
            {
                Id = string.IsNullOrEmpty(uploadDto.Id) ? Guid.NewGuid().ToString() : uploadDto.Id,
                Ishandle = 0,
                Uploader = "",
                Uploadtime = null,
                Sheet = 0,
                Md5 = uploadDto.MD5,
                Filename = uploadDto.FileName,
                Filesize = uploadDto.FileSize
            };

            dbContext.Add(sample);

            return sample.MapTo<TemplateUploadDto>();
        }

        public bool TemplateUploadFinish(TemplateUploadDto uploadDto)
        {
            string sql = @"SELECT 
                            t.ID,
                            t.FILENAME,
                            t.FILESIZE,
                            t.MD5,
                            t.SHEET,
                            t.UPLOADTIME,
                            t.ISHANDLE,
                            t.UPLOADER
                        FROM 
                            t_rs_template_upload  t
                        WHERE t.ID = @ID";

            // Completes an upload created by InsertOrGetTemplateUpload, looked up by Id. An
            // unknown Id throws MiverioException.
            t_rs_template_upload uploadInfo = dbContext.SqlDapper.GetModel<t_rs_template_upload>(sql, new { ID = uploadDto.Id });

            if (uploadInfo == null)
            {
                throw new MiverioException("文件上传失败");
            }

            // Only Uploader and Uploadtime change; the file name, size and hash stay as first
            // stored.
            uploadInfo.Uploader = uploadDto.UpLoader;
            uploadInfo.Uploadtime = uploadDto.UpLoadTime;

            // Written without a transaction, so the returned true only means no exception
            // occurred.
            dbContext.Update(uploadInfo);

            return true;
        }


        public List<DirectionAlertDto> GetUploadTime(List<string> ids)
        {
            // Returns the file name and upload time for the given upload ids, skipping records
            // never finished. Null input gives an empty list.
            List<DirectionAlertDto> dtos = new List<DirectionAlertDto>();

            if (ids == null)
            {
                return dtos;
            }

            // Duplicates are removed first, so {a,a,b} queries a and b once each.
            ids = ids.Distinct().ToList();

            string sql = @"SELECT 
                            t.ID,
                            t.FILENAME,
                            t.FILESIZE,
                            t.MD5,
                            t.SHEET,
                            t.UPLOADTIME,
                            t.ISHANDLE,
                            t.UPLOADER
                        FROM 
                            t_rs_template_upload  t
                        WHERE t.ID in @IDs";

            dbContext.SqlDapper.GetModelList<t_rs_template_upload>(sql, new { IDs = ids }).ForEach(t =>
            {
                // Records still without Uploadtime are left out, so the result can be shorter than
                // the id list.
                if (t.Uploadtime.HasValue)
                {
                    dtos.Add(new DirectionAlertDto
                    {
                        UpLoadTime = t.Uploadtime.Value,
                        FileName = t.Filename
                    });
                }
            });

            return dtos;
        }

        private List<t_rs_template_download> DownloadDtosToInfos(List<TemplateDownloadDto> dtos)
        {
            // Maps DTOs to shared staging rows. DownloadStatue and TemplateType are cast to byte,
            // which keeps only the low 8 bits unless checked arithmetic is on, so 257 becomes 1.
            // Createtime is left unset, and InitTemplateDownloadRecord fills it.
            List<t_rs_template_download> infos = new List<t_rs_template_download>();

            if (dtos == null)
            {
                return infos;
            }

            dtos.ForEach(t =>
            {
                infos.Add(new t_rs_template_download
                {
                    Id = t.Id,
                    Download_statue = (byte)t.DownloadStatue,
                    Cloud_version_time = t.CloudVersionTime,
                    Content = t.Content,
                    Creator = t.Creator,
                    Remark = t.Remark,
                    Url = t.Url,
                    Url_time = t.UrlTime,
                    Url_timeout = t.UrlTimeOut,
                    Templatetype = (byte)t.TemplateType,
                    Templatename = t.TemplateName,
                    Origin = t.Origin,
                    Area = t.Area
                });
            });
            return infos;
        }

        private List<TemplateDownloadDto> DownloaedInfosToDtos(List<t_rs_template_download> infos)
        {
            // Reverse mapping used by the query methods. Createtime is not copied, and a null list
            // gives an empty one.
            List<TemplateDownloadDto> dtos = new List<TemplateDownloadDto>();

            if (infos == null)
            {
                return dtos;
            }

            infos.ForEach(t =>
            {
                dtos.Add(new TemplateDownloadDto
                {
                    Id = t.Id,
                    DownloadStatue = t.Download_statue,
                    CloudVersionTime = t.Cloud_version_time,
                    Content = t.Content,
                    Creator = t.Creator,
                    Remark = t.Remark,
                    Url = t.Url,
                    UrlTime = t.Url_time,
                    UrlTimeOut = t.Url_timeout,
                    TemplateName = t.Templatename,
                    TemplateType = t.Templatetype,
                    Origin = t.Origin,
                    Area = t.Area
                });
            });
            return dtos;
        }

        private List<t_rs_template_direction_download> DirectionDownloadDtosToInfos(List<TemplateDownloadDto> dtos)
        {
            // Same mapping as DownloadDtosToInfos plus Client_sample_id, for the direct table.
            // Createtime and a missing Id are filled in by InitDirectTemplateDownloadRecord.
            List<t_rs_template_direction_download> infos = new List<t_rs_template_direction_download>();

            if (dtos == null)
            {
                return infos;
            }

            dtos.ForEach(t =>
            {
                infos.Add(new t_rs_template_direction_download
                {
                    Id = t.Id,
                    Download_statue = (byte)t.DownloadStatue,
                    Cloud_version_time = t.CloudVersionTime,
                    Content = t.Content,
                    Creator = t.Creator,
                    Remark = t.Remark,
                    Url = t.Url,
                    Url_time = t.UrlTime,
                    Url_timeout = t.UrlTimeOut,
                    Templatetype = (byte)t.TemplateType,
                    Templatename = t.TemplateName,
                    Client_sample_id = t.ClientSampleId,
                    Origin = t.Origin,
                    Area = t.Area
                });
            });
            return infos;
        }

        private List<TemplateDownloadDto> DirectionDownloaedInfosToDtos(List<t_rs_template_direction_download> infos)
        {
            // Reverse of DirectionDownloadDtosToInfos, carrying Client_sample_id but not
            // Createtime. A null list gives an empty one.
            List<TemplateDownloadDto> dtos = new List<TemplateDownloadDto>();

            if (infos == null)
            {
                return dtos;
            }

            infos.ForEach(t =>
            {
                dtos.Add(new TemplateDownloadDto
                {
                    Id = t.Id,
                    DownloadStatue = t.Download_statue,
                    CloudVersionTime = t.Cloud_version_time,
                    Content = t.Content,
                    Creator = t.Creator,
                    Remark = t.Remark,
                    Url = t.Url,
                    UrlTime = t.Url_time,
                    UrlTimeOut = t.Url_timeout,
                    TemplateName = t.Templatename,
                    TemplateType = t.Templatetype,
                    ClientSampleId = t.Client_sample_id,
                    Origin = t.Origin,
                    Area = t.Area
                });
            });
            return dtos;
        }
    }
}
