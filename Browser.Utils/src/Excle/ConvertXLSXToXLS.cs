/*
 * Converts an .xlsx workbook into a new .xls workbook in memory, one sheet at a time.
 * ConvertWorkbookXSSFToHSSF creates each destination sheet and passes it to CopySheets, which
 * walks the rows, calls CopyRow for each existing row, and then copies column widths. CopyRow
 * copies cells through CopyCell and recreates merged regions with the three region helpers. A
 * style cache keyed by source style index is shared by all rows of one sheet, so each source style
 * becomes one .xls style per sheet. Any single-row merged region spanning columns 0 to 6 is
 * restyled as a title row with a teal fill.
 */
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.XSSF.UserModel;
using System;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Linq;

namespace Browser.Utils.Excle
{
    /// <summary>
    /// excle版本格式转换
    /// </summary>
    public static class ConvertXLSXToXLS
    {
        /// <summary>
        /// xlsx转换为xls格式
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static HSSFWorkbook ConvertWorkbookXSSFToHSSF(XSSFWorkbook source)
        {
            HSSFWorkbook retVal = new HSSFWorkbook();
            // Sheets are copied in source order with the same names; the casts require every
            // source sheet to be an XSSFSheet.
            for (int i = 0; i < source.NumberOfSheets; i++)
            {
                HSSFSheet destination = (HSSFSheet)retVal.CreateSheet(source.GetSheetAt(i).SheetName);
                CopySheets((XSSFSheet)source.GetSheetAt(i), destination, retVal);
            }

            return retVal;
        }


        private static void CopySheets(XSSFSheet source, HSSFSheet destination, HSSFWorkbook retVal)
        {
            int maxColumnNum = 0;
            // A new cache is made for each sheet, so a style used on three sheets yields three
            // .xls styles.
            Dictionary<int, HSSFCellStyle> styleMap = new Dictionary<int, HSSFCellStyle>();
            for (int i = source.FirstRowNum; i <= source.LastRowNum; i++)
            {
  
                XSSFRow srcRow = (XSSFRow)source.GetRow(i);
                // A destination row is created for every index from FirstRowNum to LastRowNum,
                // even where the source row is missing, so gaps become empty rows.
                HSSFRow destRow = (HSSFRow)destination.CreateRow(i);
                if (srcRow != null)
                {
                 
                    CopyRow(source, destination, srcRow, destRow, styleMap, retVal);
                    // LastCellNum is one past the last cell index, so a row with cells in columns
                    // 0 to 4 gives 5.
                    if (srcRow.LastCellNum > maxColumnNum)
                    {
                        maxColumnNum = srcRow.LastCellNum;
                    }
                   
                }
            }


            // With maxColumnNum = 5, the loop copies widths for columns 0 through 5, one more than
            // the last used column.
            for (int i = 0; i <= maxColumnNum; i++)
            {
                destination.SetColumnWidth(i, source.GetColumnWidth(i));
            }
        }

        private static void CopyRow(XSSFSheet srcSheet, HSSFSheet destSheet, XSSFRow srcRow, HSSFRow destRow, Dictionary<int, HSSFCellStyle> styleMap, HSSFWorkbook retVal)
        {
            // This list is rebuilt for every row, so it only stops repeats within one row. A
            // region spanning several rows is found again on each of its rows, and is added only
            // if the destination sheet does not hold it yet.
            List<CellRangeAddress> mergedRegions = new List<CellRangeAddress>();
            // Row height is copied before any cell.
            destRow.Height = srcRow.Height;
            // FirstCellNum is -1 for a row with no cells, so Math.Max keeps the start at 0. The
            // upper bound includes LastCellNum, which is one past the last cell, so the null check
            // skips it.
            for (int j = Math.Max(0, (int)srcRow.FirstCellNum); j <= srcRow.LastCellNum; j++)
            {
                XSSFCell oldCell = (XSSFCell)srcRow.GetCell(j);
                HSSFCell newCell = (HSSFCell)destRow.GetCell(j);
                if (oldCell != null)
                {
                    if (newCell == null)
                    {
                        newCell = (HSSFCell)destRow.CreateCell(j);
                    }
                    CopyCell(oldCell, newCell, styleMap, retVal);
                   

                    // Each copied cell looks up the merged region that contains it, so a region is
                    // reached once for every cell it covers.
                    CellRangeAddress mergedRegion = GetMergedRegion(srcSheet, srcRow.RowNum, (short)oldCell.ColumnIndex);
                    if (mergedRegion != null)
                    {
                        CellRangeAddress newMergedRegion = new CellRangeAddress(mergedRegion.FirstRow, mergedRegion.LastRow, mergedRegion.FirstColumn, mergedRegion.LastColumn);
                        // IsMergedInSheet compares the four bounds, so a region already added from
                        // an earlier cell or row is caught there whatever List.Contains decides
                        // for this freshly built CellRangeAddress.
                        if (IsNewMergedRegion(newMergedRegion, mergedRegions) && !IsMergedInSheet(destSheet, newMergedRegion))
                        {
                            mergedRegions.Add(newMergedRegion);
                            destSheet.AddMergedRegion(newMergedRegion);
                        }

                        //判断是否是表头
                        if (newMergedRegion.FirstColumn == 0 && newMergedRegion.LastColumn == 6
                            && newMergedRegion.FirstRow == newMergedRegion.LastRow
                            )
                        {
                            // A fresh title style is created each time a cell of such a region is
                            // visited. It replaces the style of every cell already in the
                            // destination row, including styles just set by CopyCell, so the last
                            // visited cell's style wins.
                            var titleStyle = retVal.CreateCellStyle() as HSSFCellStyle;
                            titleStyle.VerticalAlignment = VerticalAlignment.Center;
                            titleStyle.Alignment=HorizontalAlignment.Left;
                            titleStyle.FillForegroundColor = HSSFColor.Teal.Index;
                            titleStyle.FillPattern = FillPattern.SolidForeground;

                            // Only cells created so far get the title style; a cell right of
                            // column 6 that is copied later keeps its cached style.
                            for (int index = destRow.FirstCellNum;index <= destRow.LastCellNum; index++) 
                            {
                                if (destRow.GetCell(index) != null) 
                                {
                                    destRow.GetCell(index).CellStyle = titleStyle;
                                }
                            }

                          
                        
                        }
                    }
                }
            }
        }

        private static void CopyCell(XSSFCell oldCell, HSSFCell newCell, Dictionary<int, HSSFCellStyle> styleMap, HSSFWorkbook retVal)
        {

            // With a null styleMap no style is copied, and the new cell's style is left unset.
            if (styleMap != null)
            {
                // The key is the source style index; each source style gets one style of the new
                // workbook, carrying its number format, alignment, borders and font.
                int styleIndex = oldCell.CellStyle.Index;
                HSSFCellStyle newCellStyle = null;
                styleMap.TryGetValue(styleIndex, out newCellStyle);
                if (newCellStyle == null)
                {
                    ICellStyle oldStyle = oldCell.CellStyle;
                    newCellStyle = (HSSFCellStyle)retVal.CreateCellStyle();
                    // GetFormat with a format string returns that format's index in the new
                    // workbook, adding the format if it is not there yet.
                    newCellStyle.DataFormat = retVal.CreateDataFormat().GetFormat(oldStyle.GetDataFormatString());
                    newCellStyle.Alignment = oldStyle.Alignment;
                    newCellStyle.WrapText = oldStyle.WrapText;
                    newCellStyle.BorderTop = oldStyle.BorderTop;
                    newCellStyle.BorderBottom = oldStyle.BorderBottom;
                    newCellStyle.BorderLeft = oldStyle.BorderLeft;
                    newCellStyle.BorderRight = oldStyle.BorderRight;
                    // Only font name, height, bold, italic and underline are carried over; other
                    // font settings and the source fill keep the new workbook's defaults.
                    IFont oldFont = oldStyle.GetFont(oldCell.Sheet.Workbook);
                    IFont newFont = retVal.CreateFont();
                    newFont.FontName = oldFont.FontName;
                    newFont.FontHeight = oldFont.FontHeight;
                    newFont.IsBold = oldFont.IsBold;
                    newFont.IsItalic = oldFont.IsItalic;
                    newFont.Underline = oldFont.Underline;
                    newCellStyle.SetFont(newFont);
                }

              
                // The entry is added only on first use of a source style; later hits reuse the
                // same HSSFCellStyle instance.
                if (!styleMap.Any(p => p.Key == styleIndex))
                {
                    styleMap.Add(styleIndex, newCellStyle);
                }

                //居上
                newCellStyle.VerticalAlignment = VerticalAlignment.Top;
                // Because the cached style object is shared, the top vertical alignment set just
                // above applies to every cell using it and replaces the source's vertical
                // alignment.
                newCell.CellStyle = newCellStyle;

               


            }

            // The value is copied by type. A formula is copied as its text, not as its last
            // computed result, and types outside these cases leave the new cell empty.
            switch (oldCell.CellType)
            {
                case CellType.String:
                    newCell.SetCellValue(oldCell.StringCellValue);
                    break;
                case CellType.Numeric:
                    newCell.SetCellValue(oldCell.NumericCellValue);
                    break;
                case CellType.Blank:
                    newCell.SetCellType(CellType.Blank);
                    break;
                case CellType.Boolean:
                    newCell.SetCellValue(oldCell.BooleanCellValue);
                    break;
                case CellType.Error:
                    newCell.SetCellErrorValue(oldCell.ErrorCellValue);
                    break;
                case CellType.Formula:
                    newCell.SetCellFormula(oldCell.CellFormula);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// 获取单元格所在的合并区域
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="rowNum"></param>
        /// <param name="cellNum"></param>
        /// <returns></returns>
        private static CellRangeAddress GetMergedRegion(XSSFSheet sheet, int rowNum, short cellNum)
        {
            // Scans all merged regions of the source sheet for every cell and returns the first
            // one containing the cell, or null.
            for (int i = 0; i < sheet.NumMergedRegions; i++)
            {
                CellRangeAddress merged = sheet.GetMergedRegion(i);
                if (merged.IsInRange(rowNum, cellNum))
                {
                    return merged;
                }
            }
            return null;
        }

        private static bool IsNewMergedRegion(CellRangeAddress newMergedRegion, List<CellRangeAddress> mergedRegions)
        {
            // Relies on List.Contains, which uses the Equals of CellRangeAddress.
            return !mergedRegions.Contains(newMergedRegion);
        }

        private static bool IsMergedInSheet(HSSFSheet sheet, CellRangeAddress region)
        {
            for (int i = 0; i < sheet.NumMergedRegions; i++)
            {
                CellRangeAddress merged = sheet.GetMergedRegion(i);
                // Regions match only when all four bounds are equal; an overlapping but different
                // region does not count.
                if (merged.FirstRow == region.FirstRow && merged.LastRow == region.LastRow
                    && merged.FirstColumn == region.FirstColumn && merged.LastColumn == region.LastColumn)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
