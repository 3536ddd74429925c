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
            for (int i = 0; i < source.NumberOfSheets; i++)
            {
                // Sheets are created in source order with the same names, so sheet indexes match
                // between the two workbooks.
                HSSFSheet destination = (HSSFSheet)retVal.CreateSheet(source.GetSheetAt(i).SheetName);
                // The cast assumes every sheet of an XSSFWorkbook is an XSSFSheet.
                CopySheets((XSSFSheet)source.GetSheetAt(i), destination, retVal);
            }

            return retVal;
        }


        private static void CopySheets(XSSFSheet source, HSSFSheet destination, HSSFWorkbook retVal)
        {
            int maxColumnNum = 0;
            // The style map lives for one sheet only, so each sheet starts a fresh mapping.
            Dictionary<int, XSSFCellStyle> styleMap = new Dictionary<int, XSSFCellStyle>();
            for (int i = source.FirstRowNum; i <= source.LastRowNum; i++)
            {
  
                XSSFRow srcRow = (XSSFRow)source.GetRow(i);
                // A destination row is created even where the source row is missing, so row
                // numbers line up and empty rows keep their place.
                HSSFRow destRow = (HSSFRow)destination.CreateRow(i);
                if (srcRow != null)
                {
                 
                    CopyRow(source, destination, srcRow, destRow, styleMap, retVal);
                    if (srcRow.LastCellNum > maxColumnNum)
                    {
                        maxColumnNum = srcRow.LastCellNum;
                    }
                   
                }
            }


            // LastCellNum is one past the last cell, so this loop also copies the width of the
            // column just after the widest row.
            for (int i = 0; i <= maxColumnNum; i++)
            {
                destination.SetColumnWidth(i, source.GetColumnWidth(i));
            }
        }

        private static void CopyRow(XSSFSheet srcSheet, HSSFSheet destSheet, XSSFRow srcRow, HSSFRow destRow, Dictionary<int, XSSFCellStyle> styleMap, HSSFWorkbook retVal)
        {
            // This list is rebuilt for every row, so it only stops repeats within one row. A
            // region spanning several rows is found again on each of its rows, and is added only
            // if the destination sheet does not hold it yet.
            List<CellRangeAddress> mergedRegions = new List<CellRangeAddress>();
            destRow.Height = srcRow.Height;
            // LastCellNum is one past the last cell, so the final j finds no source cell and is
            // skipped by the null check.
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
                   

                    // Each cell scans every merged region of the sheet, so cost grows with cells
                    // times merged regions.
                    CellRangeAddress mergedRegion = GetMergedRegion(srcSheet, srcRow.RowNum, (short)oldCell.ColumnIndex);
                    if (mergedRegion != null)
                    {
                        CellRangeAddress newMergedRegion = new CellRangeAddress(mergedRegion.FirstRow, mergedRegion.LastRow, mergedRegion.FirstColumn, mergedRegion.LastColumn);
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
                            // A new style is created each time a title cell is found. The legacy
                            // format allows only about 4000 cell styles, so many title rows or
                            // wide title rows can hit that limit.
                            var titleStyle = retVal.CreateCellStyle() as HSSFCellStyle;
                            titleStyle.VerticalAlignment = VerticalAlignment.Center;
                            titleStyle.Alignment=HorizontalAlignment.Left;
                            titleStyle.FillForegroundColor = HSSFColor.Teal.Index;
                            titleStyle.FillPattern = FillPattern.SolidForeground;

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

        /// <summary>
        /// Copies the cell value by type. A formula is copied as text, so it must also parse under
        /// the legacy format.
        /// </summary>
        private static void CopyCell(XSSFCell oldCell, HSSFCell newCell, Dictionary<int, XSSFCellStyle> styleMap, HSSFWorkbook retVal)
        {

            if (styleMap != null)
            {
                // The key is the source style index, not a hash; the map is filled but its value
                // is never applied to the new cell.
                int styleIndex = oldCell.CellStyle.Index;
                XSSFCellStyle newCellStyle = null;
                styleMap.TryGetValue(styleIndex, out newCellStyle);
                // The style taken from the new cell is changed in place. For cells that still
                // share the default style, this changes that shared style for all of them.
                HSSFCellStyle hssfcellStyle = (HSSFCellStyle)newCell.CellStyle;
                if (newCellStyle == null)
                {
                    // This adds an unused style to the source workbook for every source style
                    // index the first time it is seen.
                    newCellStyle = (XSSFCellStyle)oldCell.Sheet.Workbook.CreateCellStyle();
                }

              
                if (!styleMap.Any(p => p.Key == styleIndex))
                {
                    styleMap.Add(styleIndex, newCellStyle);
                }

                //居上
                hssfcellStyle.VerticalAlignment = VerticalAlignment.Top;
                newCell.CellStyle = hssfcellStyle;

               


            }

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
            for (int i = 0; i < sheet.NumMergedRegions; i++)
            {
                CellRangeAddress merged = sheet.GetMergedRegion(i);
                // The first region containing the cell is returned; overlapping regions after it
                // are ignored.
                if (merged.IsInRange(rowNum, cellNum))
                {
                    return merged;
                }
            }
            return null;
        }

        private static bool IsNewMergedRegion(CellRangeAddress newMergedRegion, List<CellRangeAddress> mergedRegions)
        {
            // Contains relies on how CellRangeAddress compares for equality; if that is reference
            // equality, this is always true for a freshly built region.
            return !mergedRegions.Contains(newMergedRegion);
        }

        private static bool IsMergedInSheet(HSSFSheet sheet, CellRangeAddress region)
        {
            for (int i = 0; i < sheet.NumMergedRegions; i++)
            {
                CellRangeAddress merged = sheet.GetMergedRegion(i);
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
