/*
 * Packs a task into an encrypted file for community upload and unpacks such a file. ExportTask
 * empties a fixed temp folder and runs three tasks in parallel: one writes ExportInfo.json, one
 * exports the survey archive and one copies image attachments into Files. After all three finish,
 * it zips the folder with a password at the highest compression level, overwrites the zip with its
 * AES-encrypted bytes and deletes the folder. ImportCommunityFile reverses this into a second
 * fixed folder, checking entry names before it extracts anything. Each call starts by deleting
 * whatever an earlier call left in its folder.
 */
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using RelationshipDepict.Community.Model;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace RelationshipDepict.Community.Utils
{
    /// <summary>
    /// 社区上传导出实现类
    /// </summary>
    public class CommunityExport
    {
        /// <summary>
        /// 导出临时目录
        /// </summary>
        private static readonly string exportTempDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "ThinkTool", "CommunityExportTempFiles");

        private static readonly string appDataFilesDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ThinkTool");

        /// <summary>
        /// 扩展名
        /// </summary>
        private const string Extension = ".hrstfile";

        /// <summary>
        /// 图片格式
        /// </summary>
        private static readonly string[] extensons = new[] { ".jpg", ".jpeg", ".png", ".bmp", ".tiff" };

        /// <summary>
        /// saveFileName is replaced. type is the chart type as an int matching Enums.ChartTypeEnum.
        /// If any task fails, Task.WaitAll throws an AggregateException before the zip is written,
        /// and the temp folder is left in place.
        /// </summary>
        public static void ExportTask(string taskID, string Id, string saveFileName,int type)
        {
            // Deleting and recreating the folder means the zip holds only this export's files.
            DeleteTempDirectory(exportTempDataDir);
            //创建临时目录
            Directory.CreateDirectory(exportTempDataDir);
            var task = GetExportTasks(taskID, Id, type);
            Task.WaitAll(task.ToArray());

            //压缩文件夹下所有文件为zip文件
            byte[] data;
            // Disposing the ZipOutputStream also closes the File.Create stream, which finishes the
            // zip before it is reopened for reading below.
            using (var fileEnc = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(saveFileName)))
            {
                fileEnc.Password = "<ZIP_PASSWORD>";//密码
                fileEnc.SetLevel(9);
                Miverio.IA.Infrastructure.Core.FileHelper.ZipMultiFiles(exportTempDataDir, fileEnc, "");
            }
            // The whole zip is read into memory because the same file is about to be truncated.
            using (System.IO.FileStream fsr = new System.IO.FileStream(saveFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                data = new byte[fsr.Length];
                fsr.Read(data, 0, data.Length);
            }
            // FileMode.Create truncates the file, so after success it holds only encrypted bytes
            // and no plain zip is left on disk.
            using (FileStream fsd = new FileStream(saveFileName, System.IO.FileMode.Create))
            {
                byte[] enyrypt = AESHelper.Encrypt("<AES_KEY>", data);
                fsd.writeAll(enyrypt);
                data = null;
            }

            //删除文件夹
            DeleteTempDirectory(exportTempDataDir);
        }

        /// <summary>
        /// Deletes recursively, does nothing when the folder is missing, and logs errors instead of
        /// throwing. Callers therefore carry on even when a locked file keeps old content in place.
        /// </summary>
        public static void DeleteTempDirectory(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    //删除文件夹里所有文件(空文件夹删除无效，所以这边采用递归删除）
                    Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Returns tasks that are already running, and all of them write into exportTempDataDir, so
        /// the folder must exist before this is called.
        /// </summary>
        private static List<Task> GetExportTasks(string taskId, string id, int ChartType)
        {
            var toaskList = new List<Task>();
            Task taskFile = Task.Run(() =>
            {
                DiagramExportInfo diagramExportModel = new DiagramExportInfo();
                diagramExportModel.TaskId = taskId;
                diagramExportModel.IsOnlyExportDiagram = false;
                diagramExportModel.Version = Miverio.IA.Client.Common.SystemContext.Product.InstalledVersion.ToString();
                // Marks the package as a full export (IsOnlyExportDiagram false) with the task id
                // and the installed version.
                System.IO.File.WriteAllText(System.IO.Path.Combine(exportTempDataDir, "ExportInfo.json"), Newtonsoft.Json.JsonConvert.SerializeObject(diagramExportModel));
            });
            Task taskArchive = Task.Run(() =>
            {
                // The proxy's return value is not used; only completion matters to WaitAll.
                return RelationshipServiceProxy.Instance.CommunityExportSurveyArchive(id, exportTempDataDir);
            });
            Task taskFiles = Task.Run(() =>
            {
                SurveyArchiveDto dt = RelationshipServiceProxy.Instance.GetSurveyArchive(taskId);
                List<FileInfoDTO> lst = new List<FileInfoDTO>();
                // For relation charts created on or before a fixed cutoff, file ids are gathered
                // from the chart data itself. For every other case, the service lists the files by
                // task id and chart type.
                if (ChartType == (int)Enums.ChartTypeEnum.RelationChart && dt.CREATETIME <= DateTime.Parse("2022-01-01"))
                {
                    List<RelationshipChartDto> editChartDtoList = RelationshipServiceProxy.Instance.GetRSChartList(taskId, true);
                    List<string> strids = new List<string>();
                    foreach (var d in editChartDtoList)
                    {
                        if (d.DiagramData != null)
                        {
                            // Each chart's JSON becomes XML under a "root" element so Descendants
                            // can find ids at any depth. Element names are case-sensitive, so both
                            // "FileID" and "FileId" are queried.
                            var val = Newtonsoft.Json.JsonConvert.DeserializeXNode(d.DiagramData, "root");
                            IEnumerable<string?>? img3Ids = val?.Descendants("FileID")?.Select(a => a.Value);
                            IEnumerable<string?>? backImgUrlIds = val?.Descendants("FileId")?.Select(a => a.Value);
                            if (img3Ids != null && img3Ids.Count() > 0)
                            {
                                strids.AddRange(img3Ids);
                            }
                            if (backImgUrlIds != null && backImgUrlIds.Count() > 0)
                            {
                                strids.AddRange(backImgUrlIds);
                            }
                        }
                    }
                    // Empty ids and duplicates are dropped, so each file is requested once and an
                    // empty list skips the service call.
                    strids = strids.Where(a => !string.IsNullOrEmpty(a))?.Distinct()?.ToList();
                    if (strids != null && strids.Count() > 0)
                    {
                        lst = RelationshipServiceProxy.Instance.GetFilesByIds(strids);
                    }
                }
                else
                {
                    lst = RelationshipServiceProxy.Instance.GetFilesByTaskId(taskId, ChartType);
                }
                if (lst != null && lst.Count() > 0)
                {
                    var filePath = System.IO.Path.Combine(exportTempDataDir, "Files");
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    foreach (var file in lst)
                    {
                        //判断是否是图片才导出
                        var result = extensons.Any(T => T == file.Extension);
                        if (result)
                        {
                            //判断是否有此文件 并复制到指定文件夹  
                            string oldPath = file.Filepath + "\\" + file.Id + Extension;
                            if (File.Exists(oldPath))
                            {
                                File.Copy(oldPath, System.IO.Path.Combine(filePath, file.Id + Extension), true);
                            }
                        }
                    }
                }
            });
            toaskList.Add(taskFile);
            toaskList.Add(taskArchive);
            toaskList.Add(taskFiles);
            return toaskList;
        }


        /// <summary>
        /// An instance field, so importing needs a CommunityExport instance while exporting is
        /// static.
        /// </summary>
        string communityApplyDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "ThinkTool", "CommunityApply", "ImportTempFiles");

        /// <summary>
        /// Returns the folder path; callers read the extracted files from there.
        /// </summary>
        public string ImportCommunityFile(byte[] bytes)
        {
            byte[] decryptBytes = AESHelper.Decrypt("<AES_KEY>", bytes);
            DeleteTempDirectory(communityApplyDir);
            if (!Directory.Exists(communityApplyDir))
            {
                Directory.CreateDirectory(communityApplyDir);
            }

            // The first pass only lists entry names to validate them. Any entry that resolves
            // outside the folder, such as "../x", throws InvalidDataException before anything is
            // extracted.
            using (var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(new MemoryStream(decryptBytes)))
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipFile)
                {
                    if (!IsInsideDirectory(communityApplyDir, Path.Combine(communityApplyDir, entry.Name)))
                    {
                        throw new InvalidDataException("压缩包条目路径无效: " + entry.Name);
                    }
                }
            }

            // The second pass reads a fresh MemoryStream over the same decrypted bytes and
            // extracts with the password into the folder.
            MemoryStream mstream = new MemoryStream(decryptBytes);
            using (var unzipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(mstream))
            {
                unzipStream.Password = "<ZIP_PASSWORD>";//密码
                Miverio.IA.Infrastructure.Core.FileHelper.UnZipMultiFiles("", unzipStream, communityApplyDir);
            }
            mstream.Close();
            return communityApplyDir;
        }

        /// <summary>
        /// Resolves both paths to absolute form, gives the base exactly one trailing separator and
        /// compares prefixes ignoring case. For example, base "C:\imp" accepts "C:\imp\a" and
        /// rejects "C:\impx\a".
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
