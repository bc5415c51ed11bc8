/*
 * Turns the rows of an imported file into import entities and hands them to the import service. A
 * subclass names its template type and implements Convert, and it can read each field through the
 * protected cell readers. Those readers resolve a template key to its mapped columns, join the
 * cleaned cell text, and parse it as a number, a time or an account name; picture cells are
 * uploaded as files at once. Import sends one batch as protobuf bytes under an import number, and
 * Commit confirms that same number.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import.ImportHandlers
{
    /// <summary>
    /// 导入处理基类：把文件的数据行按模板映射成导入实体，分批交给服务并提交
    /// </summary>
    public abstract class BaseImportHandler : IImportHandler
    {
        /// <summary>
        /// 导入模板类型，ImportHandlerFactory 以它为键
        /// </summary>
        public abstract TemplateTypes Template { get; }

        /// <summary>
        /// 导入到的任务（案件）编号
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 每次取用处理类时调用，读取导入所需的设置
        /// </summary>
        public virtual void InitParams()
        {
        }

        /// <summary>
        /// Builds the entities for one file. strLog is passed by reference, so an implementation
        /// may append to it or replace the builder the caller sees.
        /// </summary>
        public abstract List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog);

        /// <summary>
        /// 把一批数据交给服务，数据以 protobuf 序列化的 List&lt;ImportBase&gt; 传递
        /// </summary>
        public virtual void Import(string importNo, List<ImportBase> data)
        {
            // The whole batch is serialized as one List<ImportBase>. Nothing here catches a
            // failing call, so any failure reaches the caller.
            ImportDataServiceProxy.Instance.Import(importNo, SerializeHelp.ProtobufSerializer(data));
        }

        /// <summary>
        /// 确认导入
        /// </summary>
        public virtual ImportState Commit(string importNo)
        {
            return ImportDataServiceProxy.Instance.ImportCommit(importNo);
        }

        #region 读取单元格

        /// <summary>
        /// 加上用户在预览中为该文件添加的常量列（FilePreviewViewModel.AddColums）
        /// </summary>
        protected void AddNewColums(DataTable dt, string fileId)
        {
            if (dt == null || string.IsNullOrEmpty(fileId))
            {
                return;
            }
            Dictionary<string, KeyValuePair<string, string>> headerMaps;
            if (!FilePreviewViewModel.AddColums.TryGetValue(fileId, out headerMaps))
            {
                return;
            }
            foreach (var item in headerMaps)
            {
                // A column the file already has wins over a constant of the same name, so read
                // data is never replaced. A new column takes the pair's Value as its DefaultValue.
                if (!dt.Columns.Contains(item.Key))
                {
                    dt.Columns.Add(new DataColumn { ColumnName = item.Key, DefaultValue = item.Value.Value });
                }
            }
        }

        /// <summary>
        /// 映射到 key 的各列的值，按映射顺序以空格连接（如日期列和时间列）
        /// </summary>
        protected string GetStringValues(IEnumerable<TableHeaderMap> maps, DataRow row)
        {
            var values = new List<string>();
            // The maps keep template order, so cells "A" and "B" give "A B". An empty or missing
            // cell is left out instead of adding a double space.
            foreach (var map in maps)
            {
                var name = GetColumnName(row, map.MapCellName);
                if (name == null)
                {
                    continue;
                }
                var value = row[name];
                if (value == null || value == DBNull.Value)
                {
                    continue;
                }
                // The text is trimmed first, because the scientific-notation pattern must match
                // the whole string.
                var text = ScientificNotation(value.ToString().Trim());
                if (!string.IsNullOrEmpty(text))
                {
                    values.Add(text);
                }
            }
            // When no cell is usable, the result is the empty string. The number readers turn that
            // into 0 and the time reader into DateTime.MinValue.
            return string.Join(" ", values);
        }

        protected string GetCellStringValueByTemplate(MapTemplate template, DataRow row, string key)
        {
            return GetStringValues(GetMaps(template, key), row);
        }

        protected double GetCellDoubleValueByTemplate(MapTemplate template, DataRow row, string key)
        {
            double value;
            // The TryParse result is ignored, so a cell that does not parse gives 0, and parsing
            // uses the current culture. For example, "¥1,234.50 元" is cleaned to "1234.50" and
            // read as 1234.5.
            double.TryParse(CleanNumber(GetCellStringValueByTemplate(template, row, key)), out value);
            return value;
        }

        protected decimal GetCellDecimalValueByTemplate(MapTemplate template, DataRow row, string key)
        {
            decimal value;
            // Uses the same cleaning and the same fallback to 0 as the double reader, but keeps
            // the value as a decimal.
            decimal.TryParse(CleanNumber(GetCellStringValueByTemplate(template, row, key)), out value);
            return value;
        }

        /// <summary>
        /// 无法识别的时间为 DateTime.MinValue；日期和时间分在两列时按日期列、时间列合并
        /// </summary>
        protected DateTime GetCellDateTimeValueByTemplate(MapTemplate template, DataRow row, string key)
        {
            var maps = GetMaps(template, key).ToList();
            // Only exactly two maps are treated as a date column followed by a time column. One
            // map, or three or more, are joined and parsed as a single text.
            if (maps.Count == 2)
            {
                var date = GetStringValues(new[] { maps[0] }, row);
                var time = GetStringValues(new[] { maps[1] }, row);
                // If either of the two cells is empty, the code falls through and parses the
                // joined text, which then holds only the non-empty cell.
                if (!string.IsNullOrEmpty(date) && !string.IsNullOrEmpty(time))
                {
                    return TradeTimeConverter.ConverCallTime(date, time);
                }
            }
            var text = GetStringValues(maps, row);
            if (string.IsNullOrEmpty(text))
            {
                // The return type is not nullable, so DateTime.MinValue stands for a blank time.
                return DateTime.MinValue;
            }
            return TradeTimeConverter.ConverDateTime(text);
        }

        /// <summary>
        /// 账户名称：映射了两列时取第一个非空的
        /// </summary>
        protected string GetAccountName(MapTemplate template, DataRow row, string key)
        {
            // The maps are tried in template order and the first non-empty cell wins. If every
            // cell is empty, the result is the empty string.
            foreach (var map in GetMaps(template, key))
            {
                var value = GetStringValues(new[] { map }, row);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 去掉电子表格中以文本保存时带上的引号、等号和制表符
        /// </summary>
        protected string GetText(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Whitespace is trimmed first, then tabs, single quotes and backticks at either end,
            // before the ="..." check.
            var text = value.Trim().Trim('\t', '\'', '`');
            if (text.StartsWith("=\"") && text.EndsWith("\""))
            {
                // For example, ="6222" has length 7, and Substring(2, 4) leaves 6222 by dropping
                // the leading =" and the closing quote.
                text = text.Substring(2, text.Length - 3);
            }
            return text.Trim();
        }

        /// <summary>
        /// 单元格中的图片（NPOIExcelReader 放入的 PictureInfoModel）存为附件文件
        /// </summary>
        protected List<AttachDto> GetCellPicValueByTemplate(MapTemplate template, DataRow row, string key)
        {
            var attaches = new List<AttachDto>();
            foreach (var map in GetMaps(template, key))
            {
                var name = GetColumnName(row, map.MapCellName);
                // Only a PictureInfoModel value counts. Text or an empty cell in a picture column
                // produces no attachment.
                var pic = name == null ? null : row[name] as PictureInfoModel;
                if (pic == null || pic.PictureData == null || pic.PictureData.Length == 0)
                {
                    continue;
                }
                // The extension is normalized to a lower-case form with one leading dot, so "PNG"
                // and ".png" both become ".png". A missing extension gives the empty string.
                var extension = string.IsNullOrEmpty(pic.Extension) ? string.Empty : "." + pic.Extension.TrimStart('.').ToLower();
                // Without a stored file name, a GUID in "N" form (32 hex digits, no dashes) plus
                // the extension is used.
                var fileName = string.IsNullOrEmpty(pic.FileName) ? Guid.NewGuid().ToString("N") + extension : pic.FileName;
                bool exist;
                // The file record is created first, with the MD5 of the bytes, and exist reports
                // whether the service already holds the file.
                var fileId = ImportDataServiceProxy.Instance.CreateFile(new FileInfoDTO
                {
                    Name = fileName,
                    Extension = extension,
                    Filesize = pic.PictureData.Length,
                    Md5 = GetMd5(pic.PictureData),
                    Uploadtime = DateTime.Now
                }, out exist);
                if (!exist)
                {
                    // Only a new file is uploaded, as one chunk that covers the whole byte array
                    // from offset 0.
                    ImportDataServiceProxy.Instance.UploadFileTrunk(fileId, pic.PictureData, 0, pic.PictureData.Length);
                }
                // Each picture gets its own attachment with a fresh Id, even when the stored file
                // is reused.
                attaches.Add(new AttachDto
                {
                    Id = Guid.NewGuid().ToString(),
                    FileID = fileId.ToString(),
                    FileName = fileName,
                    Extension = extension,
                    FileSize = pic.PictureData.Length
                });
            }
            return attaches;
        }

        private static IEnumerable<TableHeaderMap> GetMaps(MapTemplate template, string key)
        {
            if (template?.Maps == null)
            {
                return Enumerable.Empty<TableHeaderMap>();
            }
            // The query is lazy and runs again on each enumeration. Maps without a header or a
            // cell name are dropped.
            return template.Maps.Where(T => T.Header != null && T.Header.key == key && !string.IsNullOrEmpty(T.MapCellName));
        }

        /// <summary>
        /// 数据表的列名去掉了多余的字符，模板中保存的列名可能还带着
        /// </summary>
        private static string GetColumnName(DataRow row, string mapCellName)
        {
            if (string.IsNullOrEmpty(mapCellName))
            {
                return null;
            }
            // The exact name is tried first, then the name after RemoveExtraKeyString. Null means
            // neither name exists in this table.
            if (row.Table.Columns.Contains(mapCellName))
            {
                return mapCellName;
            }
            var name = mapCellName.RemoveExtraKeyString();
            return row.Table.Columns.Contains(name) ? name : null;
        }

        private static string ScientificNotation(string value)
        {
            // The whole string must be a number with an exponent, such as 6.2E+18 or 1e5. Anything
            // else, including a bare E5, is returned unchanged.
            if (Regex.IsMatch(value, @"^[+-]?\d+(\.\d+)?[eE][+-]?\d+$"))
            {
                return ScientificHelp.ValueScientificNotationConvert(value);
            }
            return value;
        }

        private static string CleanNumber(string value)
        {
            // Strips ASCII and full-width commas, all whitespace, both yen signs and 元. A null
            // input gives the empty string.
            return Regex.Replace(value ?? string.Empty, @"[,，\s¥￥元]", string.Empty);
        }

        private static string GetMd5(byte[] data)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Produces 32 lower-case hex digits, with the dashes of BitConverter's output
                // removed.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLower();
            }
        }

        #endregion
    }
}
