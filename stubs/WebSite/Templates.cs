// Stand-in for the web site's cloud templates: a template submitted (SubmitMySampleData, after its
// file is put in the storage) is kept in the folder's templates/ and listed to every client that
// asks for templates of its type newer than what it has (WPFDowanloadDataList), with a download
// address in the storage. No template maker stands behind the stand-in: what is submitted is what
// is handed out, under the file's name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebSite
{
    public class Template
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TemplateType { get; set; }
        public string FileName { get; set; }
        public string OssPath { get; set; }
        public string UserId { get; set; }
        public string ClientSampleId { get; set; }
        public DateTime CloudVersionTime { get; set; }
    }

    public partial class Site
    {
        private void AddTemplateApi()
        {
            AddStorageApi();
            api["Common/api/services/app/SampleData/SubmitMySampleData"] = c =>
            {
                var user = c.User;
                string fileName = c.Text("FileName") ?? "", ossPath = c.Text("OSSPath") ?? "";
                if (fileName.Trim().Length == 0 || ossPath.Length == 0 || ETagOf(ossPath)?.Trim('"') != (c.Text("OSSEtag") ?? "").Trim('"'))
                {
                    throw new SiteException(400, "FileNotUploaded", "模板文件未上传：" + ossPath);
                }
                var now = DateTime.Now;
                var template = new Template
                {
                    Id = NewId(),
                    Name = Path.GetFileNameWithoutExtension(fileName),
                    TemplateType = c.Text("TemplateType"),
                    FileName = fileName,
                    OssPath = ossPath,
                    UserId = user.Id,
                    ClientSampleId = c.Text("ClientSampleId"),
                    // Whole seconds, as the client keeps the time it compares against next time.
                    CloudVersionTime = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)),
                };
                lock (store)
                {
                    Save("templates", template.Id, template);
                }
                return template.Id;
            };
            api["Common/api/services/app/TemplateData/WPFDowanloadDataList"] = c =>
            {
                var ids = c.Body?["Ids"]?.ToObject<List<string>>() ?? new List<string>();
                var type = c.Text("TemplateType");
                if (!DateTime.TryParse(c.Text("MaxCloudTime"), CultureInfo.CurrentCulture, DateTimeStyles.None, out var since))
                {
                    since = DateTime.MinValue;
                }
                var now = DateTime.Now;
                List<Template> templates;
                lock (store)
                {
                    templates = LoadAll<Template>("templates").ToList();
                }
                return templates.Where(t => (string.IsNullOrEmpty(type) || t.TemplateType == type) && (t.CloudVersionTime > since || ids.Contains(t.Id)))
                    .OrderBy(t => t.CloudVersionTime)
                    .Select(t => new
                    {
                        SampleSummaryId = t.Id,
                        OssUrl = StorageUrl(t.OssPath),
                        t.CloudVersionTime,
                        UrlTime = now,
                        UrlTimeOut = now.AddHours(1),
                        TemplateName = t.Name,
                    }).ToList();
            };
        }
    }
}
