/*
 * Moves lists of objects to and from spreadsheets by reflection, binding each property that
 * carries an ExcleColumnAttribute to the column at its Index. Export writes an .xlsx file with an
 * optional header row and only logs failures. The readers open either format through
 * WorkbookFactory, take one sheet, and build one T per existing row from startIndex on, storing
 * each cell as a string. GetList with a path opens a stream for the stream overload, while
 * GetListWithFile runs the same mapping on a workbook opened from the path. Read failures are
 * logged and rethrown.
 */
using Browser.CoreModels.Entities;
using Browser.Utils.SysCommon;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;


namespace Browser.Utils.Excle
{
    /// <summary>
    /// excle帮助工具类
    /// </summary>
    public class ExcleUtil
    {
       
        /// <summary>
        /// 导出excle
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="exportPath"></param>
        /// <param name="datas"></param>
        public static void Export<T>(string exportPath, List<T> datas, List<string> columsNames, string sheetName = "MySheet") where T : class
        {
            try
            {
                // Always writes .xlsx content, whatever extension exportPath has.
                XSSFWorkbook xssfworkbook = new XSSFWorkbook();
                ISheet sheet1 = xssfworkbook.CreateSheet(sheetName);
                int skipIndex = 0;
                // With header names, row 0 holds them and skipIndex becomes 1, so the first item
                // goes to row 1; without them the first item goes to row 0.
                if (columsNames != null && columsNames.Count > 0)
                {
                    for (int i = 0; i < columsNames.Count; i++)
                    {
                        IRow row1 = sheet1.GetRow(0);
                        if (row1 == null)
                        {
                            row1 = sheet1.CreateRow(0);
                        }
                        ICell cell12 = row1.GetCell(i);
                        if (cell12 == null)
                        {
                            cell12 = row1.CreateCell(i);
                        }
                        cell12.SetCellValue(columsNames[i]);
                    }
                    skipIndex++;
                }

                for (int index = 0; index < datas.Count; index++)
                {
                    var rowdata = datas[index];
                    IRow row = sheet1.GetRow(skipIndex + index);
                    if (row == null)
                    {
                        row = sheet1.CreateRow(skipIndex + index);
                    }
                    // Each property with any custom attribute must carry an ExcleColumnAttribute;
                    // otherwise First throws, and the export ends in the catch below before the
                    // file is created.
                    foreach (PropertyInfo p in typeof(T).GetProperties())
                    {
                        var atts = p.GetCustomAttributes(true);
                        if (atts != null && atts.Length > 0)
                        {
                            var columAttribute = atts.First(x => x is ExcleColumnAttribute) as ExcleColumnAttribute;
                            ICell cell1 = row.GetCell(columAttribute.Index);
                            if (cell1 == null)
                            {
                                cell1 = row.CreateCell(columAttribute.Index);
                            }
                            // The value is cast with as string, so a property of any other type
                            // writes null rather than its text.
                            cell1.SetCellValue(p.GetValue(rowdata) as string);
                        }
                    }
                }
                // File.Create truncates any existing file, so no old bytes remain after the new
                // workbook.
                using (var fs = File.Create(exportPath))
                {
                    xssfworkbook.Write(fs);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller gets no exception and cannot tell that the
                // export failed; a null datas also ends here.
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Excle导出异常:" + ex.Message + ex.StackTrace);
            }


        }





        /// <summary>
        /// 解析excle
        /// </summary>
        /// <param name="excleFile"></param>
        public static IList<T> GetList<T>(string excleFile, int startIndex, int sheetIndex = 0) where T : class
        {

            // The stream overload closes this stream in its finally block, and the using block
            // disposes it once more.
            using (System.IO.FileStream fs = new System.IO.FileStream(excleFile, FileMode.Open, System.IO.FileAccess.Read))
            {
                return GetList<T>(fs, startIndex, sheetIndex);
            }

           
        }


        public static IList<T> GetList<T>(System.IO.Stream stream, int startIndex, int sheetIndex = 0) where T : class
        {
            IList<T> data = new List<T>();
            try
            {
               
                // WorkbookFactory.Create detects the format from the stream contents, so both .xls
                // and .xlsx are read.
                ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(sheetIndex);
                // PhysicalNumberOfRows counts existing rows, not the last index: with only a
                // header row and startIndex 1, 1 <= 1 returns the empty list. Passing this check
                // means at least startIndex + 1 rows exist, so LastRowNum is at least startIndex
                // and the Range count below is positive.
                if (sheet.PhysicalNumberOfRows <= startIndex)
                {
                    return data;
                }

                if (sheet != null)
                {
                    // The width of the first existing row at or after startIndex caps every later
                    // row, so cells to the right of that row's last cell are never read. That row is
                    // usually the header or the first data row.
                    int maxCellIndex = Enumerable.Range(startIndex, sheet.LastRowNum - startIndex + 1).Select(sheet.GetRow).FirstOrDefault(r => r != null)?.LastCellNum ?? 0;//有数据行的最大单元格个数

                    int maxRowNum = sheet.LastRowNum;
                    // Every existing row yields one entity even if all its cells are empty, while
                    // missing rows yield none, so list positions need not match sheet row numbers.
                    for (int rowI = startIndex; rowI <= maxRowNum; rowI++)
                    {

                        IRow row = sheet.GetRow(rowI);
                        if (row != null)
                        {
                            T entity = Activator.CreateInstance<T>();
                            // Cells are read from the row's own FirstCellNum up to, but not
                            // including, maxCellIndex.
                            for (int cellI = row.FirstCellNum; cellI < maxCellIndex; cellI++)
                            {
                                if (row.GetCell(cellI) != null)
                                {
                                    var cellData = row.GetCell(cellI);
                                    string value = null;
                                    // Numeric cells whose style format index is in the listed set
                                    // are read as dates and written as yyyy-MM-dd. Other numbers
                                    // use NumericCellValue.ToString(), which follows the current
                                    // culture.
                                    if (cellData.CellType == CellType.Numeric)
                                    {
                                        switch (cellData.CellStyle.DataFormat) 
                                        {
                                            case 14:
                                            case 31: //yyyy/mm/dd
                                            case 57:
                                            case 58:
                                            case 20:
                                                value = cellData.DateCellValue?.ToString("yyyy-MM-dd");
                                                break;
                                            default:
                                                value = cellData.NumericCellValue.ToString();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Any other cell type is stored as its ToString text.
                                        value = cellData + "";
                                    }


                                    // Every cell value is a string, so only string properties
                                    // accept it. For any other type SetValue throws, the inner
                                    // catch logs it, and the scan moves on, leaving that property
                                    // unset.
                                    foreach (PropertyInfo p in typeof(T).GetProperties())
                                    {
                                        var atts = p.GetCustomAttributes(true);
                                        if (atts != null && atts.Length > 0)
                                        {
                                            try
                                            {
                                                // A property that has attributes but no
                                                // ExcleColumnAttribute makes First throw; that too
                                                // is only logged, once for each cell.
                                                var columAttribute = atts.First(x => x is ExcleColumnAttribute) as ExcleColumnAttribute;
                                                if (columAttribute.Index == cellI)
                                                {
                                                    p.SetValue(entity, value, null);
                                                    // The first property with a matching Index wins;
                                                    // later properties mapped to the same column stay
                                                    // unset.
                                                    break;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Excle解析自定义属性异常:" + ex.Message + ex.StackTrace);

                                            }
                                        }

                                    }

                                }
                            }

                            data.Add(entity);
                        }
                    }

                }

                return data;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Excle解析异常:" + ex.Message + ex.StackTrace);
                // Read failures are logged and then rethrown to the caller unchanged.
                throw;
            }
            finally
            {
                // The caller's stream is closed here on every path, including the early empty
                // return, so it cannot be reused after the call.
                if (stream != null)
                    stream.Close();
            }
        }


        /// <summary>
        /// 解析excle
        /// </summary>
        /// <param name="fileName"></param>
        public static IList<T> GetListWithFile<T>(string fileName, int startIndex, int sheetIndex = 0) where T : class
        {
            IList<T> data = new List<T>();
            IWorkbook wk=null;
            try
            {
              
                // WorkbookFactory opens the workbook straight from the path. The row and cell
                // mapping below repeats the stream overload exactly, so a change to one has to be
                // made in both.
                wk= WorkbookFactory.Create(fileName);
                ISheet sheet = wk.GetSheetAt(sheetIndex);
                if (sheet.PhysicalNumberOfRows <= startIndex)
                {
                    return data;
                }

                if (sheet != null)
                {
                    int maxCellIndex = Enumerable.Range(startIndex, sheet.LastRowNum - startIndex + 1).Select(sheet.GetRow).FirstOrDefault(r => r != null)?.LastCellNum ?? 0;//有数据行的最大单元格个数

                    int maxRowNum = sheet.LastRowNum;
                    for (int rowI = startIndex; rowI <= maxRowNum; rowI++)
                    {

                        IRow row = sheet.GetRow(rowI);
                        if (row != null)
                        {
                            T entity = Activator.CreateInstance<T>();
                            for (int cellI = row.FirstCellNum; cellI < maxCellIndex; cellI++)
                            {
                                if (row.GetCell(cellI) != null)
                                {
                                    var cellData = row.GetCell(cellI);
                                    string value = null;
                                    if (cellData.CellType == CellType.Numeric)
                                    {
                                        switch (cellData.CellStyle.DataFormat)
                                        {
                                            case 14:
                                            case 31: //yyyy/mm/dd
                                            case 57:
                                            case 58:
                                            case 20:
                                                value = cellData.DateCellValue?.ToString("yyyy-MM-dd");
                                                break;
                                            default:
                                                value = cellData.NumericCellValue.ToString();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        value = cellData + "";
                                    }


                                    foreach (PropertyInfo p in typeof(T).GetProperties())
                                    {
                                        var atts = p.GetCustomAttributes(true);
                                        if (atts != null && atts.Length > 0)
                                        {
                                            try
                                            {
                                                var columAttribute = atts.First(x => x is ExcleColumnAttribute) as ExcleColumnAttribute;
                                                if (columAttribute.Index == cellI)
                                                {
                                                    p.SetValue(entity, value, null);
                                                    break;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Excle解析自定义属性异常:" + ex.Message + ex.StackTrace);

                                            }
                                        }

                                    }

                                }
                            }

                            data.Add(entity);
                        }
                    }

                }

                return data;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Excle解析异常:" + ex.Message + ex.StackTrace);
                throw;
            }
            finally
            {
                // The workbook is closed on every path, including the early empty return; wk stays
                // null only if opening failed.
                if (wk != null)
                    wk.Close();
            }
        }





    }
}
