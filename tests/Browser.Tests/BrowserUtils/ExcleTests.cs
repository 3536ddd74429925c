using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Browser.CoreModels.Entities;
using Browser.Utils.Excle;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    public class ExcleTests : IDisposable
    {
        public class Invoice
        {
            [ExcleColumn(Index = 0)]
            public string Fphm { get; set; }

            [ExcleColumn(Index = 2)]
            public string Je { get; set; }

            [ExcleColumn(Index = 1)]
            public string Kprq { get; set; }
        }

        private readonly string dir = Path.Combine(Path.GetTempPath(), "excle_" + Guid.NewGuid().ToString("N"));

        public ExcleTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Export_ThenGetList_ReadsTheRowsBackByColumnIndex()
        {
            var path = Path.Combine(dir, "out.xlsx");
            var rows = new List<Invoice>
            {
                new Invoice { Fphm = "0001", Kprq = "2024-01-02", Je = "10.5" },
                new Invoice { Fphm = "0002", Kprq = "2024-03-04", Je = "20" },
            };
            // A longer file already at the path is replaced whole.
            File.WriteAllBytes(path, new byte[200000]);
            ExcleUtil.Export(path, rows, new List<string> { "发票号码", "开票日期", "金额" });

            Assert.True(new FileInfo(path).Length < 200000);
            var read = ExcleUtil.GetList<Invoice>(path, 1);
            Assert.Equal(new[] { "0001|2024-01-02|10.5", "0002|2024-03-04|20" }, read.Select(x => x.Fphm + "|" + x.Kprq + "|" + x.Je));
            Assert.Equal("0002", ExcleUtil.GetListWithFile<Invoice>(path, 1).Last().Fphm);
        }

        [Fact]
        public void GetList_DateAndNumberCells_BecomeText()
        {
            var path = Path.Combine(dir, "dates.xlsx");
            var wb = new XSSFWorkbook();
            var row = wb.CreateSheet("s").CreateRow(0);
            row.CreateCell(0).SetCellValue("A1");
            var date = row.CreateCell(1);
            date.SetCellValue(new DateTime(2023, 5, 6));
            var style = wb.CreateCellStyle();
            style.DataFormat = 14;
            date.CellStyle = style;
            row.CreateCell(2).SetCellValue(12.5);
            using (var fs = File.Create(path))
            {
                wb.Write(fs);
            }

            var item = ExcleUtil.GetList<Invoice>(path, 0).Single();
            Assert.Equal("2023-05-06", item.Kprq);
            Assert.Equal("12.5", item.Je);
            Assert.Equal("2023-05-06", ExcleUtil.GetListWithFile<Invoice>(path, 0).Single().Kprq);
        }

        [Fact]
        public void ConvertWorkbookXSSFToHSSF_KeepsSheetsAndCells()
        {
            var path = Path.Combine(dir, "src.xlsx");
            ExcleUtil.Export(path, new List<Invoice> { new Invoice { Fphm = "9", Kprq = "d", Je = "1" } }, new List<string> { "号码", "日期", "金额" }, "发票");

            XSSFWorkbook source;
            using (var fs = File.OpenRead(path))
            {
                source = new XSSFWorkbook(fs);
            }
            source.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(0, 1, 2, 2));
            var dateStyle = source.CreateCellStyle();
            dateStyle.DataFormat = source.CreateDataFormat().GetFormat("yyyy-mm-dd");
            var bold = source.CreateFont();
            bold.IsBold = true;
            dateStyle.SetFont(bold);
            var dateCell = source.CreateSheet("日期").CreateRow(0).CreateCell(0);
            dateCell.SetCellValue(45000);
            dateCell.CellStyle = dateStyle;
            var xls = ConvertXLSXToXLS.ConvertWorkbookXSSFToHSSF(source);
            var xlsPath = Path.Combine(dir, "dst.xls");
            using (var fs = File.Create(xlsPath))
            {
                xls.Write(fs);
            }

            Assert.Equal("发票", xls.GetSheetAt(0).SheetName);
            Assert.Equal("号码", xls.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(1, xls.GetSheetAt(0).NumMergedRegions);
            var dateStyleCopy = xls.GetSheetAt(1).GetRow(0).GetCell(0).CellStyle;
            Assert.Equal("yyyy-mm-dd", dateStyleCopy.GetDataFormatString());
            Assert.True(dateStyleCopy.GetFont(xls).IsBold);
            var read = ExcleUtil.GetList<Invoice>(xlsPath, 1).Single();
            Assert.Equal("9|d|1", read.Fphm + "|" + read.Kprq + "|" + read.Je);
        }
    }
}
