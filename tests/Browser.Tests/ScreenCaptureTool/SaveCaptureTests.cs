using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using ScreenCaptureTool;
using Xunit;

namespace Browser.Tests.ScreenCaptureTool
{
    [Collection("ScreenCaptureTool")]
    public class SaveCaptureTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sct-" + Guid.NewGuid().ToString("N"), "截图");

        public SaveCaptureTests()
        {
            LogManager.ProcessIsLog = false;
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(dir), true);
        }

        static Bitmap White(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap)) { g.Clear(Color.White); }
            return bitmap;
        }

        string Save(CallParms parms, Bitmap image)
        {
            parms.UsedCustomSavePath = true;
            parms.CustomSavePath = dir;
            bool done = false;
            FrmCapture.SaveCapture(parms, image, () => done = true);
            Assert.True(done);
            return Assert.Single(Directory.GetFiles(dir));
        }

        [Theory]
        [InlineData("发票", false, @"^发票\.png$")]
        [InlineData("发票", true, @"^发票_\d{14}\.png$")]
        [InlineData(null, false, @"^\d{14}\.png$")]
        public void FileName_ComesFromCaptureNameAndTime(string name, bool withTime, string pattern)
        {
            using (var image = White(40, 30))
            {
                string file = Save(new CallParms { CaptureName = name, TimeCaptureName = withTime }, image);
                Assert.Matches(new Regex(pattern), Path.GetFileName(file));
            }
        }

        // -1 left/top third, 0 middle, 1 right/bottom third of the picture.
        [Theory]
        [InlineData("MARK", false, WaterMarkLocation.BottomRight, 1, 1)]
        [InlineData("MARK", false, WaterMarkLocation.BottomLeft, -1, 1)]
        [InlineData("MARK", false, WaterMarkLocation.TopLeft, -1, -1)]
        [InlineData("MARK", false, WaterMarkLocation.TopRight, 1, -1)]
        [InlineData("MARK", false, WaterMarkLocation.Center, 0, 0)]
        [InlineData(null, true, WaterMarkLocation.TopLeft, -1, -1)]
        public void WaterMark_IsDrawnAtMarkLocation(string text, bool time, WaterMarkLocation location, int column, int row)
        {
            using (var image = White(600, 300))
            {
                string file = Save(new CallParms { WaterMark = text, TimeWaterMark = time, MarkLocation = location }, image);
                using (var saved = new Bitmap(file))
                {
                    int minX = int.MaxValue, maxX = -1, minY = int.MaxValue, maxY = -1;
                    for (int y = 0; y < saved.Height; y++)
                        for (int x = 0; x < saved.Width; x++)
                            if (saved.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                            {
                                minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                                minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                            }
                    Assert.True(maxX >= 0, "no watermark pixels");
                    Assert.Equal(column, Third((minX + maxX) / 2, saved.Width));
                    Assert.Equal(row, Third((minY + maxY) / 2, saved.Height));
                }
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(image.Width / 2, image.Height / 2).ToArgb());
            }
        }

        static int Third(int value, int size)
        {
            return value < size / 3 ? -1 : value >= size * 2 / 3 ? 1 : 0;
        }

        [Fact]
        public void NoMarkAsked_SavesThePictureUnchanged()
        {
            using (var image = White(60, 40))
            {
                image.SetPixel(5, 5, Color.Red);
                string file = Save(new CallParms { CaptureName = "a" }, image);
                using (var saved = new Bitmap(file))
                {
                    for (int y = 0; y < saved.Height; y++)
                        for (int x = 0; x < saved.Width; x++)
                            Assert.Equal(image.GetPixel(x, y).ToArgb(), saved.GetPixel(x, y).ToArgb());
                }
            }
        }
    }
}
