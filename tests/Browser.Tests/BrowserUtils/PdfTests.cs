using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Browser.Utils.Files;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    public class PdfTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pdf_" + Guid.NewGuid().ToString("N"));

        public PdfTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string MakePdf(string name, int pages)
        {
            var path = Path.Combine(dir, name);
            using (var fs = new FileStream(path, FileMode.Create))
            {
                var doc = new Document(PageSize.A4);
                PdfWriter.GetInstance(doc, fs);
                doc.Open();
                for (int i = 0; i < pages; i++)
                {
                    doc.NewPage();
                    doc.Add(new Paragraph(name + " page " + i));
                }
                doc.Close();
            }
            return path;
        }

        private string MakePng(string name)
        {
            var path = Path.Combine(dir, name);
            using (var bmp = new Bitmap(40, 20))
            {
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static int Pages(string path)
        {
            var reader = new PdfReader(path);
            try { return reader.NumberOfPages; } finally { reader.Close(); }
        }

        [Fact]
        public void MergePdfForFiles_JoinsAllPagesInOrder()
        {
            var dest = Path.Combine(dir, "merged.pdf");
            Assert.True(PdfUtil.MergePdfForFiles(new List<string> { MakePdf("a.pdf", 2), MakePdf("b.pdf", 1) }, dest));
            Assert.Equal(3, Pages(dest));
        }

        [Fact]
        public void ImageToPdf_WritesOnePageOfTheScaledImageSize()
        {
            var dest = Path.Combine(dir, "img.pdf");
            using (var bmp = new Bitmap(100, 50))
            {
                Assert.True(PdfUtil.ImageToPdf(dest, bmp, 2f, 2f));
                Assert.False(PdfUtil.ImageToPdf(Path.Combine(dir, "missing", "img.pdf"), bmp, 2f, 2f));
            }
            // The written file is closed, so others may open it at once.
            using (new FileStream(dest, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            var reader = new PdfReader(dest);
            try
            {
                Assert.Equal(1, reader.NumberOfPages);
                Assert.Equal(200f, reader.GetPageSize(1).Width);
                Assert.Equal(100f, reader.GetPageSize(1).Height);
            }
            finally { reader.Close(); }
        }

        [Fact]
        public void AddImageToPdf_StampsImageAndRemovesSources()
        {
            var src = MakePdf("src.pdf", 1);
            var img = MakePng("stamp.png");
            var dest = Path.Combine(dir, "stamped.pdf");

            Assert.True(PdfUtil.AddImageToPdf(src, dest, new List<PdfAddImage> { new PdfAddImage { ImgUrl = img, OffsetX = 100, OffsetY = 100 } }));

            Assert.False(File.Exists(src));
            Assert.False(File.Exists(img));
            var reader = new PdfReader(dest);
            try
            {
                var xobjects = reader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
                Assert.NotNull(xobjects);
                Assert.Contains(" Do", Encoding.ASCII.GetString(reader.GetPageContent(1)));
            }
            finally { reader.Close(); }
        }

        [Fact]
        public void PdfAddWatermark_WritesTextWithTheSetFontOnEveryPage()
        {
            var src = MakePdf("plain.pdf", 2);
            var dest = Path.Combine(dir, "marked.pdf");
            var old = PdfUtil.WatermarkFontPath;
            PdfUtil.WatermarkFontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
            try
            {
                PdfUtil.PdfAddWatermark(src, dest, "仅供内部使用\n第二行");
            }
            finally
            {
                PdfUtil.WatermarkFontPath = old;
            }

            Assert.False(File.Exists(src));
            var reader = new PdfReader(dest);
            try
            {
                for (int page = 1; page <= 2; page++)
                {
                    var content = Encoding.ASCII.GetString(reader.GetPageContent(page));
                    Assert.Contains("Tj", content);
                    Assert.Contains("1 0 0 rg", content);
                }
                Assert.Contains("DejaVuSans", Encoding.ASCII.GetString(File.ReadAllBytes(dest)));
            }
            finally { reader.Close(); }
        }
    }
}
