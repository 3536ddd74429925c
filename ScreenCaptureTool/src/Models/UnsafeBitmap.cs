using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ScreenCaptureTool.Models
{
    /// <summary>
    /// 锁定位图的一块区域直接读像素；== 比较两块区域的像素是否完全相同（长截图拼接时找相同的行）
    /// </summary>
    public class UnsafeBitmap : IDisposable
    {
        readonly Bitmap bitmap;
        readonly BitmapData data;

        /// <param name="writable">false 只读锁定，true 读写锁定</param>
        public UnsafeBitmap(Bitmap bitmap, Rectangle region, bool writable)
        {
            this.bitmap = bitmap;
            data = bitmap.LockBits(region, writable ? ImageLockMode.ReadWrite : ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        }

        public void Dispose()
        {
            bitmap.UnlockBits(data);
        }

        public static unsafe bool operator ==(UnsafeBitmap a, UnsafeBitmap b)
        {
            if (ReferenceEquals(a, b)) { return true; }
            if (a is null || b is null) { return false; }
            if (a.data.Width != b.data.Width || a.data.Height != b.data.Height) { return false; }
            for (int y = 0; y < a.data.Height; y++)
            {
                int* rowA = (int*)((byte*)a.data.Scan0 + y * a.data.Stride);
                int* rowB = (int*)((byte*)b.data.Scan0 + y * b.data.Stride);
                for (int x = 0; x < a.data.Width; x++)
                {
                    if (rowA[x] != rowB[x]) { return false; }
                }
            }
            return true;
        }

        public static bool operator !=(UnsafeBitmap a, UnsafeBitmap b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is UnsafeBitmap other && this == other;
        }

        public override int GetHashCode()
        {
            return data.Width ^ data.Height;
        }
    }
}
