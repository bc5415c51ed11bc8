/*
 * Packs a chart record into a password-protected zip and unpacks such archives back into a chart
 * object. GetMapZip loads a t_rs_thinkingchart by id, maps it to ThinkingChartSerializeDto and
 * serializes it to JSON. ZipAndGetPath then writes that JSON as ChartFile inside a ChartDir folder
 * and zips the folder. The two deserialize methods reverse this: they extract an archive, given
 * either as a path or as bytes, into a fresh folder under the local application data temp
 * directory, read ChartDir/ChartFile and parse the JSON. Writing and reading share the password,
 * ChartDir and ChartFile fields, and must agree on them for a round trip.
 */
using System;
using System.IO;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Data;
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using Miverio.IA.Infrastructure.Core.Serializer;

namespace RelationshipDepict.Business
{
    [IocRegister(typeof(ISerializeManager), ComponentType = IocComponentType.Single)]
    public class SerializeManager : ISerializeManager
    {
        private IMysqlDb DBContext;
        /// <summary>
        /// The same value is set on ZipOutputStream when writing and on ZipInputStream when
        /// reading. Archives written with one value need that same value to be extracted here.
        /// </summary>
        private string password = "<zip-password>";

        /// <summary>
        /// The readers look for the chart JSON at ChartDir/ChartFile after extraction, so renaming
        /// either field changes where written archives put the file and where extraction searches
        /// for it.
        /// </summary>
        private string ChartFile = "ChartFile";

        private string ChartDir = "ChartDir";
        public SerializeManager(
             IMysqlDb DBContext)
        {
            this.DBContext = DBContext;
        }

        #region ZIP

        /// <summary>
        /// 序列化
        /// 返回压缩文件路径
        /// 本服务不涉及事务
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="foldPath"></param>
        /// <returns></returns>
        public string GetMapZip(string chartId, string foldPath)
        {
            // The JSON text is encoded with Encoding.Default, the same encoding both readers use
            // to decode it back into a string.
            var jsonString = JObject.FromObject(DBContext.FindByID<t_rs_thinkingchart>(chartId).MapTo<ThinkingChartSerializeDto>()).Serialize();
            return ZipAndGetPath(System.Text.Encoding.Default.GetBytes(jsonString), foldPath);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public ThinkingChartSerializeDto GetChartDeserializeByByte(byte[] bytes)
        {
            // Null or empty input returns null before any directory is created.
            if (bytes == null)
            {
                return null;
            }
            if (bytes.Length == 0)
            {
                return null;
            }
            var temp = FileAndFolderConstants.LocalApplicationDataPath;
            temp = Path.Combine(temp, "temp");
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            // A new GUID subfolder per call keeps each extraction's files apart from any other
            // call's.
            var tempFodler = Path.Combine(temp, Guid.NewGuid().ToString());
            if (!Directory.Exists(tempFodler))
            {
                Directory.CreateDirectory(tempFodler);
            }
            UnZipByBytes(bytes, tempFodler);
            var dir = Path.Combine(tempFodler, ChartDir);
            var file = Path.Combine(dir, ChartFile);
            // If extraction did not produce ChartDir/ChartFile, the method returns null instead of
            // a chart.
            if (Directory.Exists(dir) && File.Exists(file))
            {
                byte[] data = null;

                using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized from the stream length, and the whole file is read into
                    // it before decoding.
                    data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, data.Length);
                }
                var chart= System.Text.Encoding.Default.GetString(data).Deserialize<ThinkingChartSerializeDto>();
                // The extraction folder is deleted recursively only after the chart is parsed into
                // memory.
                if (Directory.Exists(tempFodler))
                {
                    Directory.Delete(tempFodler, true);
                }

                return chart;
            }
            return null;
        }

        /// <summary>
        /// Follows the same steps as GetChartDeserializeByByte but extracts from a file on disk; a
        /// null, empty or missing path returns null.
        /// </summary>
        public ThinkingChartSerializeDto GetChartDeserialize(string zipPath)
        {
            if (string.IsNullOrEmpty(zipPath))
            {
                return null;
            }
            if (!File.Exists(zipPath))
            {
                return null;
            }
            var temp = FileAndFolderConstants.LocalApplicationDataPath;
            temp = Path.Combine(temp, "temp");
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            var tempFodler = Path.Combine(temp, Guid.NewGuid().ToString());
            if (!Directory.Exists(tempFodler))
            {
                Directory.CreateDirectory(tempFodler);
            }
            UnZip(zipPath, tempFodler);
            var dir = Path.Combine(tempFodler, ChartDir);
            var file = Path.Combine(dir, ChartFile);
            if (Directory.Exists(dir) && File.Exists(file))
            {
                byte[] data = null;

                using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, data.Length);
                }
                var chart =System.Text.Encoding.Default.GetString(data).Deserialize<ThinkingChartSerializeDto>();
                if (Directory.Exists(tempFodler))
                {
                    Directory.Delete(tempFodler, true);
                }
                return chart;
            }
            return null;
        }

        #endregion

        #region 私有方法

        private void UnZipByBytes(byte[] bytes, string tempDir)
        {
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            using (ZipInputStream zipInputStream = new ZipInputStream(memoryStream))
            {
                zipInputStream.Password = password;
                // Passes string.Empty where UnZip passes the zip path, because the archive here
                // comes from memory.
                FileHelper.UnZipMultiFiles(string.Empty, zipInputStream, tempDir);
            }
        }

        /// <summary>
        /// 解压路径
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="tempDir"></param>
        private void UnZip(string zipPath, string tempDir)
        {
            using (FileStream filestream = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
            using (ZipInputStream zipInputStream = new ZipInputStream(filestream))
            {
                zipInputStream.Password = password;
                FileHelper.UnZipMultiFiles(zipPath, zipInputStream, tempDir);
            }
        }

        /// <summary>
        /// 返回压缩后的文件路径
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string ZipAndGetPath(byte[] data, string foldPath)
        {
            // Uses two separate GUIDs. One names the output zip file directly under foldPath,
            // without an extension. The other names a scratch folder that holds the JSON file only
            // until zipping is done.
            var fileName = Guid.NewGuid().ToString();
            var temp = Path.Combine(foldPath, Guid.NewGuid().ToString());
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            var dir = Path.Combine(temp, ChartDir);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (FileStream file = new FileStream(Path.Combine(dir, ChartFile), FileMode.Create))
                file.writeAll(data);
            var zipPath = Path.Combine(foldPath, fileName);
            // Any file already at the target path is removed before File.Create writes the new
            // archive.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }
            using (ZipOutputStream zipout = new ZipOutputStream(File.Create(zipPath)))
            {
                zipout.Password = password;
                // Level 9 is ZipOutputStream's highest compression level.
                zipout.SetLevel(9);
                FileHelper.ZipMultiFiles(dir, zipout, "");

            }
            // The scratch folder is removed once the zip stream is disposed, leaving only the zip
            // file at the returned path.
            if (Directory.Exists(temp))
            {
                Directory.Delete(temp, true);
            }
            return zipPath;
        }
        #endregion
    }
}
