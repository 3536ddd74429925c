using System.Drawing;
using ScreenCaptureTool.Models;
using Xunit;

namespace Browser.Tests.ScreenCaptureTool
{
    [Collection("ScreenCaptureTool")]
    public class UnsafeBitmapTests
    {
        // Rows of the picture before and after a scroll of 5 rows: row y of "after" is row y + 5 of "before".
        static Bitmap Rows(int width, int height, int shift)
        {
            var bitmap = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(255, (y + shift) * 7 % 256, x * 11 % 256, (y + shift) * x % 256));
            return bitmap;
        }

        [Fact]
        public void Equality_ComparesThePixelsOfTheRegions()
        {
            using (var before = Rows(20, 30, 0))
            using (var after = Rows(20, 30, 5))
            {
                using (var strip = new UnsafeBitmap(before, new Rectangle(0, 5, 20, 10), false))
                {
                    using (var same = new UnsafeBitmap(after, new Rectangle(0, 0, 20, 10), false))
                        Assert.True(strip == same);
                    using (var other = new UnsafeBitmap(after, new Rectangle(0, 1, 20, 10), false))
                        Assert.True(strip != other);
                }

                after.SetPixel(19, 9, Color.Black);
                using (var strip = new UnsafeBitmap(before, new Rectangle(0, 5, 20, 10), false))
                using (var changed = new UnsafeBitmap(after, new Rectangle(0, 0, 20, 10), false))
                    Assert.False(strip == changed);
            }
        }
    }
}
