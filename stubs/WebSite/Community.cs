// Stand-in for the web site's diagram community: the reference lists come from site.json; what is
// published is kept in the folder's diagrams/, listed, searched, filtered, sorted and paged, with
// its glances, likes (one per user, toggled) and uses (each download of its data package) counted.
// There is no reviewer behind the stand-in: a diagram is listed once it is published.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WebSite
{
    public class Diagram
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Industry { get; set; }
        public string IndustryChild { get; set; }
        public string PublishAuth { get; set; }
        public string ClientModuleCategory { get; set; }
        public string UserId { get; set; }
        public string NickName { get; set; }
        public string ImgTag { get; set; }
        public string ImgPath { get; set; }
        public string PdfTag { get; set; }
        public string PdfPath { get; set; }
        public string DataZipTag { get; set; }
        public string DataZipPath { get; set; }
        public DateTime CreateTime { get; set; }
        public int Glances { get; set; }
        public Dictionary<string, DateTime> Likes { get; set; } = new Dictionary<string, DateTime>();
        public List<DateTime> Uses { get; set; } = new List<DateTime>();
    }

    public partial class Site
    {
        private const string Community = "Community/api/services/app/";

        private void AddCommunityApi()
        {
            api[Community + "PublishAuth/WPFQueryAll"] = c => settings["publishAuths"];
            api[Community + "ModuleCategroy/WPFQueryAll"] = c => settings["categories"];
            api[Community + "Industries/WPFQueryAll"] = c => settings["industries"];
            api[Community + "Diagrams/WPFQueryDiagrams"] = c => QueryDiagrams(c.Body ?? new JObject());
            api[Community + "Diagrams/WPFQueryDiagramsDoLike"] = c =>
            {
                var user = c.User;
                var ids = c.Body?["diagramsId"]?.ToObject<List<string>>() ?? new List<string>();
                lock (store)
                {
                    return ids.Select(id => new { DiagramId = id, Status = Load<Diagram>("diagrams", id)?.Likes.ContainsKey(user.Id) == true ? 1 : 0 }).ToList();
                }
            };
            api[Community + "Diagrams/DiagramGlance"] = c => Change(c.Text("diagramId"), d => d.Glances++) != null;
            api[Community + "Diagrams/DiagramDoLike"] = c =>
            {
                var user = c.User;
                var diagram = Change(c.Text("diagramId"), d =>
                {
                    if (!d.Likes.Remove(user.Id))
                    {
                        d.Likes[user.Id] = DateTime.Now;
                    }
                });
                return new { DiagramId = diagram.Id, Status = diagram.Likes.ContainsKey(user.Id) ? 1 : 0, TotalDoLikeCount = diagram.Likes.Count };
            };
            api[Community + "Diagrams/WPFAddDiagram"] = c => Publish(c.User, c.Body ?? new JObject());
            api[Community + "Diagrams/DiagramsNotifyRemind"] = c => Reminders(c.User);
        }

        private object QueryDiagrams(JToken request)
        {
            int pageIndex = Math.Max(1, (int?)request["PageIndex"] ?? 1);
            int pageSize = (int?)request["PageSize"] ?? 0;
            pageSize = pageSize > 0 ? pageSize : 30;
            string searchKey = (string)request["SearchKey"], category = (string)request["Category"], industry = (string)request["Industry"];
            string industryChild = (string)request["IndustryChild"], sharePower = (string)request["SharePower"];
            string sort = (string)request["SortSettings"]?.FirstOrDefault()?["Filed"];
            List<Diagram> found;
            lock (store)
            {
                found = LoadAll<Diagram>("diagrams").Where(d =>
                    (string.IsNullOrEmpty(searchKey) || (d.Title ?? "").Contains(searchKey) || (d.Description ?? "").Contains(searchKey))
                    && (string.IsNullOrEmpty(category) || d.Category == category)
                    && (string.IsNullOrEmpty(industry) || d.Industry == industry)
                    && (string.IsNullOrEmpty(industryChild) || d.IndustryChild == industryChild)
                    && (string.IsNullOrEmpty(sharePower) || d.PublishAuth == sharePower)).ToList();
            }
            var ordered = sort == "TotalGlanceCount" ? found.OrderByDescending(d => d.Glances).ThenByDescending(d => d.CreateTime) : found.OrderByDescending(d => d.CreateTime);
            return new
            {
                Total = found.Count,
                Items = ordered.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(d => new
                {
                    DiagramId = d.Id,
                    d.Title,
                    d.Description,
                    d.NickName,
                    Avatar = "",
                    d.PublishAuth,
                    CoverImageUrl = StorageUrl(d.ImgPath),
                    coverImageTag = d.ImgTag,
                    d.ClientModuleCategory,
                    d.CreateTime,
                    TotalGlanceCount = d.Glances,
                    TotalDoLikeCount = d.Likes.Count,
                    TotalUseCount = d.Uses.Count,
                    DataZipUrl = StorageUrl(d.DataZipPath),
                }).ToList(),
            };
        }

        private Diagram Change(string id, Action<Diagram> change)
        {
            lock (store)
            {
                var diagram = Load<Diagram>("diagrams", id) ?? throw new SiteException(404, "NotFound", "图谱不存在");
                change(diagram);
                Save("diagrams", diagram.Id, diagram);
                return diagram;
            }
        }

        /// <summary>A download of a published diagram's data package counts as one use of it.</summary>
        private void CountUse(string key)
        {
            lock (store)
            {
                foreach (var diagram in LoadAll<Diagram>("diagrams").Where(d => d.DataZipPath == key))
                {
                    diagram.Uses.Add(DateTime.Now);
                    Save("diagrams", diagram.Id, diagram);
                }
            }
        }

        /// <summary>
        /// Publishes when the lists know the category, sub-industry and permission, and the cover,
        /// PDF and data package stand in the storage with the tags given.
        /// </summary>
        private object Publish(User user, JToken request)
        {
            string Text(string name) => (string)request[name] ?? "";
            var industry = settings["industries"].FirstOrDefault(i => i["childrens"]?.Any(child => (string)child["id"] == Text("IndustryType")) == true);
            if (Text("Name").Trim().Length == 0 || industry == null
                || !settings["categories"].Any(t => (string)t["categoryId"] == Text("ServerMapType"))
                || !settings["publishAuths"].Any(t => (string)t["publishAuthId"] == Text("SharePower")))
            {
                throw new SiteException(400, "InvalidArgument", "发布信息不完整");
            }
            foreach (var file in new[] { "Img", "PDF", "DataZip" })
            {
                if (Text(file + "Path").Length == 0 || ETagOf(Text(file + "Path"))?.Trim('"') != Text(file + "Tag").Trim('"'))
                {
                    throw new SiteException(400, "FileNotUploaded", "文件未上传：" + Text(file + "Path"));
                }
            }
            var diagram = new Diagram
            {
                Id = NewId(),
                Title = Text("Name"),
                Description = Text("Describe"),
                Category = Text("ServerMapType"),
                Industry = (string)industry["id"],
                IndustryChild = Text("IndustryType"),
                PublishAuth = Text("SharePower"),
                ClientModuleCategory = Text("ClientMapType"),
                UserId = user.Id,
                NickName = user.NickName,
                ImgTag = Text("ImgTag"),
                ImgPath = Text("ImgPath"),
                PdfTag = Text("PDFTag"),
                PdfPath = Text("PDFPath"),
                DataZipTag = Text("DataZipTag"),
                DataZipPath = Text("DataZipPath"),
                CreateTime = DateTime.Now,
            };
            lock (store)
            {
                Save("diagrams", diagram.Id, diagram);
            }
            return true;
        }

        /// <summary>Likes by others and uses of the user's diagrams since the user last asked.</summary>
        private object Reminders(User user)
        {
            lock (store)
            {
                var since = user.LastRemind;
                var mine = LoadAll<Diagram>("diagrams").Where(d => d.UserId == user.Id).ToList();
                var reminders = mine.SelectMany(d => d.Likes.Where(l => l.Key != user.Id && l.Value > since).Select(l => new { DiagramId = d.Id, d.Title, Kind = "like", Time = l.Value })
                    .Concat(d.Uses.Where(u => u > since).Select(u => new { DiagramId = d.Id, d.Title, Kind = "use", Time = u }))).OrderBy(r => r.Time).ToList();
                user.LastRemind = DateTime.Now;
                Save("users", user.Id, user);
                return reminders;
            }
        }
    }
}
