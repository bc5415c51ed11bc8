/*
 * Loads the city-code and province-city spreadsheets embedded as resources and turns each data row
 * into a CityCodeModel. Both public methods fetch bytes through GetResource, which turns a missing
 * resource into null. They then parse the bytes with ReadRows, which gives an empty list for null
 * or empty bytes. GetProvinceCityModelList then folds the flat rows into provinces, and each
 * province holds the rows that follow it.
 */
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Miverio.IA.Client.MapSuite.Models;
using Miverio.IA.Client.MapSuite.Properties;
using NPOI.SS.UserModel;

namespace Miverio.IA.Client.MapSuite.Utils
{
    /// <summary>
    /// 读取内嵌的城市编码表与省份城市表（Excel：名称、adcode、citycode 三列，首行为表头）
    /// </summary>
    public static class RegionHelper
    {
        /// <summary>
        /// 城市编码表的全部行
        /// </summary>
        public static List<CityCodeModel> GetCityCodeModelList()
        {
            // Rows come back in sheet order with the header dropped; an absent resource gives an
            // empty list rather than an exception.
            return ReadRows(GetResource(() => Resources.城市编码表));
        }

        /// <summary>
        /// 省份与其下属城市：adcode 以 0000 结尾的行是省份，其后的行属于该省份
        /// </summary>
        public static List<ProvinceModel> GetProvinceCityModelList()
        {
            var provinces = new List<ProvinceModel>();
            ProvinceModel province = null;
            // Rows must come ordered province first, then its cities: for adcodes 110000, 110100,
            // 120000, 120100 the result is two provinces holding one city each.
            foreach (var row in ReadRows(GetResource(() => Resources.省份与城市编码表)))
            {
                if (row.adcode != null && row.adcode.EndsWith("0000"))
                {
                    province = new ProvinceModel { name = row.name, adcode = row.adcode };
                    provinces.Add(province);
                }
                else
                {
                    // A row seen before any province row is dropped, because province is still
                    // null; a row with an empty adcode cell joins the current province as a city.
                    province?.cities.Add(row);
                }
            }
            return provinces;
        }

        /// <summary>
        /// 表未随程序打包时为空
        /// </summary>
        private static byte[] GetResource(System.Func<byte[]> read)
        {
            try
            {
                // The Resources getter is invoked here, inside the try, so the exception raised
                // for a missing resource can be caught.
                return read();
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        private static List<CityCodeModel> ReadRows(byte[] data)
        {
            var list = new List<CityCodeModel>();
            if (data == null || data.Length == 0)
            {
                return list;
            }
            using (var stream = new MemoryStream(data))
            {
                IWorkbook workbook = WorkbookFactory.Create(stream);
                ISheet sheet = workbook.GetSheetAt(0);
                // Starts one past the first row to skip the header; GetRow gives null for rows
                // holding no cells, and those are skipped.
                for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                {
                    IRow row = sheet.GetRow(i);
                    if (row == null)
                    {
                        continue;
                    }
                    list.Add(new CityCodeModel
                    {
                        name = CellText(row, 0),
                        adcode = CellText(row, 1),
                        citycode = CellText(row, 2)
                    });
                }
            }
            return list;
        }

        private static string CellText(IRow row, int index)
        {
            ICell cell = row.GetCell(index);
            if (cell == null)
            {
                return null;
            }
            // Numeric cells are formatted without decimals, so a code stored as the number 110000
            // comes back as "110000"; other cells use their trimmed text.
            return cell.CellType == CellType.Numeric ? cell.NumericCellValue.ToString("0") : cell.ToString().Trim();
        }
    }
}
