using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Browser.PrinterControl.Utils
{
    public class ImageUtil
    {
        /// <summary>
        /// Bitmap is uncompressed, so the Base64 output is large. Pass a format to the overload to
        /// get something smaller.
        /// </summary>
        public static string ImageToBase64(Image img)
        {
            return ImageToBase64(img, ImageFormat.Bmp);
        }

        public static string ImageToBase64(Image img, ImageFormat ifm)
        {
            // A null image gives an empty string, not an exception.
            if (img == null) { return ""; }
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, ifm);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static Image ConvertBase64ToImage(string base64String)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(base64String);
                MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length);
                ms.Write(bytes, 0, bytes.Length);
                // The stream is left open. GDI+ images loaded from a stream generally need that
                // stream to stay alive while the image is used.
                Image img = Image.FromStream(ms, true);
                return img;
            }
            catch (Exception)
            {
                // Bad Base64 or unreadable image data returns null.
                return null;
            }
        }

        /// <summary>
        /// Adds a white strip under the image and writes one line of text in it. With h = 0 the
        /// strip is one font height plus 5 px, e.g. a 100 px image with a 21 px font gives a 126 px
        /// canvas.
        /// </summary>
        public static Image DrawStringToImageBottom(Image firstImg, string word, int h = 0)
        {
            try
            {
                Bitmap bitmap = new Bitmap(firstImg);

                Font fontNumberM = new Font("微软雅黑", 12);
                if (h == 0)
                {
                    h = firstImg.Height + fontNumberM.Height + 5; // 加了5个站位的像素
                }
                int w = firstImg.Width;
                // A given h smaller than the image is raised to the image height, so the source is
                // never cropped.
                int hT = h > firstImg.Height ? h : firstImg.Height;
                //重新定义画布高度
                Bitmap newpic = new Bitmap(w, hT);
                Graphics graph = Graphics.FromImage(newpic);
                graph.FillRectangle(Brushes.White, new Rectangle(0, 0, w, hT));
                graph.DrawImage(bitmap, 0, 0, firstImg.Width, firstImg.Height);
                //绘制文字
                SolidBrush sbrush = new SolidBrush(Color.Black);
                // The text baseline sits 2 px above the bottom edge of the canvas.
                graph.DrawString(word, fontNumberM, sbrush, new PointF(0, hT - fontNumberM.Height - 2));//设置文字坐标

                //释放

                bitmap.Dispose();
                return newpic;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "合成图片和文字水印失败 ：" + ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Writes text over the bottom-left corner of the image without changing its size. It first
        /// blanks a w by w white box starting h pixels above the bottom.
        /// </summary>
        public static Image MergeImage(Image firstImg, string word, int w = 80, int h = 22)
        {
            try
            {
                Bitmap bitmap = new Bitmap(firstImg);
                int newpicWidth = firstImg.Width;
                int newpicHeight = firstImg.Height;

                Bitmap newpic = new Bitmap(newpicWidth, newpicHeight);

                Graphics graph = Graphics.FromImage(newpic);
                graph.FillRectangle(Brushes.White, new Rectangle(0, 0, newpicWidth, newpicHeight));
                graph.DrawImage(bitmap, 0, 0, firstImg.Width, firstImg.Height);
                graph.FillRectangle(Brushes.White, new Rectangle(0, firstImg.Height - h, w, w));


                Font fontNumberM = new Font("微软雅黑", 12);
                SolidBrush sbrush = new SolidBrush(Color.Black);
                graph.DrawString(word, fontNumberM, sbrush, new PointF(0, newpicHeight - h));//设置文字坐标

                //释放

                bitmap.Dispose();


                return newpic;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "合成图片和文字水印失败 ：" + ex.Message + ex.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// Extends the canvas by yh pixels and writes the text h pixels above the new bottom. w is
        /// not used in drawing.
        /// </summary>
        public static Image MergeImage(Image firstImg, string word, int w, int h, int yh)
        {
            try
            {
                Bitmap bitmap = new Bitmap(firstImg);
                int newpicWidth = firstImg.Width;
                int newpicHeight = firstImg.Height + yh;

                Bitmap newpic = new Bitmap(newpicWidth, newpicHeight);

                Graphics graph = Graphics.FromImage(newpic);
                graph.FillRectangle(Brushes.White, new Rectangle(0, 0, newpicWidth, newpicHeight));
                graph.DrawImage(bitmap, 0, 0, firstImg.Width, firstImg.Height);


                Font fontNumberM = new Font("微软雅黑", 12);
                SolidBrush sbrush = new SolidBrush(Color.Black);
                graph.DrawString(word, fontNumberM, sbrush, new PointF(0, newpicHeight - h));//设置文字坐标

                //释放

                bitmap.Dispose();


                return newpic;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "合成图片和文字水印失败 ：" + ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// The canvas keeps the source size. The red text is placed ww pixels in from the right and
        /// wh pixels up from the bottom.
        /// </summary>
        public static Image MergeImage(Bitmap bitmap, string word, int w = 80, int h = 22, int ww = 0, int wh = 0)
        {
            try
            {
                int newpicWidth = bitmap.Width;
                int newpicHeight = bitmap.Height;

                Bitmap newpic = new Bitmap(newpicWidth, newpicHeight);

                Graphics graph = Graphics.FromImage(newpic);
                graph.FillRectangle(Brushes.White, new Rectangle(0, 0, newpicWidth, newpicHeight));
                graph.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                graph.FillRectangle(Brushes.White, new Rectangle(0, bitmap.Height - h, w, w));


                Font fontNumberM = new Font("微软雅黑", 25);
                SolidBrush sbrush = new SolidBrush(Color.Red);
                graph.DrawString(word, fontNumberM, sbrush, new PointF(newpicWidth - ww, newpicHeight - (wh)));//设置文字坐标

                //释放

                bitmap.Dispose();


                return newpic;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "合成图片和文字水印失败 ：" + ex.Message + ex.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// Both images are scaled to the given size. The second is drawn at left/top at that same
        /// size, so any part outside the canvas is clipped.
        /// </summary>
        public static Image MergeImage(Image firstImg, Image twiceImg, Size size, int left, int top)
        {
            Bitmap firstBitMap = new Bitmap(firstImg, size);
            Bitmap twiceBitMap = new Bitmap(twiceImg, size);
            int newpicWidth = firstBitMap.Width;
            int newpicHeight = firstBitMap.Height;

            Bitmap newpic = new Bitmap(newpicWidth, newpicHeight);

            Graphics graph = Graphics.FromImage(newpic);
            // Filling with a transparent brush changes nothing. The new bitmap already starts
            // fully transparent.
            graph.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, newpicWidth, newpicHeight));
            graph.DrawImage(firstBitMap, 0, 0, firstBitMap.Width, firstBitMap.Height);
            graph.DrawImage(twiceBitMap, left, top, firstBitMap.Width, firstBitMap.Height);
            //释放
            firstBitMap.Dispose();
            twiceBitMap.Dispose();

            return newpic;
        }
        /// <summary>
        /// The canvas is as large as the bigger of the two in each direction. Any part of the
        /// second image that is offset past that size is clipped.
        /// </summary>
        public static Image MergeImage(Bitmap firstImg, Bitmap twiceImg, int left, int top)
        {
            Bitmap firstBitMap = firstImg;
            Bitmap twiceBitMap = twiceImg;
            int newpicWidth = firstBitMap.Width > twiceBitMap.Width ? firstBitMap.Width : twiceBitMap.Width;
            int newpicHeight = firstBitMap.Height > twiceBitMap.Height ? firstBitMap.Height : twiceBitMap.Height;

            Bitmap newpic = new Bitmap(newpicWidth, newpicHeight);

            Graphics graph = Graphics.FromImage(newpic);
            graph.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, newpicWidth, newpicHeight));
            graph.DrawImage(firstBitMap, 0, 0, firstBitMap.Width, firstBitMap.Height);
            graph.DrawImage(twiceBitMap, left, top, twiceBitMap.Width, twiceBitMap.Height);
            //释放
            firstBitMap.Dispose();
            twiceBitMap.Dispose();

            return newpic;
        }

        /// <summary>
        /// Stacks the second image below the first. The width follows the first image only, so a
        /// wider second image is cropped on the right.
        /// </summary>
        public static Image MergeImageWithSecondImageDown(Image firstImg, Image secondImg)
        {
            Bitmap bitmap = new Bitmap(firstImg);
            Bitmap bitmap2 = new Bitmap(secondImg);
            int newpicWidth = firstImg.Width;
            int newpicHeight = firstImg.Height + secondImg.Height;

            Bitmap newpic = new Bitmap(newpicWidth, newpicHeight);

            Graphics graph = Graphics.FromImage(newpic);
            graph.FillRectangle(Brushes.White, new Rectangle(0, 0, newpicWidth, newpicHeight));
            graph.DrawImage(bitmap, 0, 0, firstImg.Width, firstImg.Height);
            graph.DrawImage(bitmap2, 0, firstImg.Height, secondImg.Width, secondImg.Height);
            //释放

            bitmap.Dispose();
            bitmap2.Dispose();

            return newpic;
        }

        /// <summary>
        /// Scales by the smaller of the two ratios to keep the aspect ratio. For example, 400x200
        /// into 100x100 gives the ratios 0.25 and 0.5, so the result is 100x50. The result can be
        /// smaller than the target in one dimension.
        /// </summary>
        private static Image resizeImage(Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
            {
                nPercent = nPercentH;
            }
            else
            {
                nPercent = nPercentW;
            }

            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;
        }

        /// <summary>
        /// Captures a screen rectangle in screen coordinates and saves it as JPEG, overwriting any
        /// file at the path.
        /// </summary>
        public static void SaveBitmap(string path, int left, int top, int width, int height)
        {
            using (Bitmap bit = new Bitmap(width, height))
            {
                using (Graphics graph = Graphics.FromImage(bit))
                {
                    graph.CopyFromScreen(new Point(left, top), Point.Empty, new Size(width, height));
                }
                bit.Save(path, ImageFormat.Jpeg);
            }
        }
        /// <summary>
        /// Fits the source into a fixed-size canvas while keeping its aspect ratio, and centres it.
        /// Smaller images are never enlarged. The uncovered margins stay transparent.
        /// </summary>
        public static Bitmap ZoomPicture(Bitmap SourceImage, int TargetWidth, int TargetHeight)
        {
            try
            {
                ImageFormat sImageFormat = SourceImage.RawFormat;
                int sW = 0, sH = 0;
                //按比例缩放
                Bitmap tmpBmp = new Bitmap(TargetWidth, TargetHeight);
                Graphics g = Graphics.FromImage(tmpBmp);

                if (SourceImage.Width > TargetWidth && SourceImage.Height <= TargetHeight)//宽度比目的图片宽  
                {
                    sW = TargetWidth;
                    // Integer arithmetic truncates, e.g. a 300x200 source into a 150-wide target
                    // gives 150x100.
                    sH = (sW * SourceImage.Height) / SourceImage.Width;
                }
                else if (SourceImage.Width <= TargetWidth && SourceImage.Height > TargetHeight)//高度比目的图片高  
                {
                    sH = TargetHeight;
                    sW = (sH * SourceImage.Width) / SourceImage.Height;
                }
                else if (SourceImage.Width <= TargetWidth && SourceImage.Height <= TargetHeight)//长宽比目的图片长宽都小  
                {
                    sH = SourceImage.Height;
                    sW = SourceImage.Width;

                }
                else//长宽比目的图片的长宽都大  
                {
                    // When both dimensions are too large, fit the width first and then, if the
                    // height still overflows, fit the height instead.
                    sW = TargetWidth;//先调宽度
                    sH = (sW * SourceImage.Height) / SourceImage.Width;

                    if (sH > TargetHeight)//再调高度  
                    {
                        sH = TargetHeight;
                        sW = (sH * SourceImage.Width) / SourceImage.Height;
                    }
                }

                g.DrawImage(SourceImage, (TargetWidth - sW) / 2, (TargetHeight - sH) / 2, sW, sH);
                // The source bitmap is disposed here, so the caller must not use it afterwards.
                SourceImage.Dispose();
                return tmpBmp;
            }
            catch
            {
            }
            // Any failure returns null.
            return null;
        }
    }
}
