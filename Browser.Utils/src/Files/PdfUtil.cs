/*
 * Provides PDF helpers built on iTextSharp: stamping images onto the first page of an existing
 * PDF, writing text lines onto every page, concatenating PDFs, turning a bitmap into a one-page
 * PDF, and capturing one tab of a window into a PDF. The two stamping methods read the source,
 * write a separate output file, and then delete the source. AddImageToPdf also deletes the image
 * files. CutBackgroundBrowserImageToPdf captures the window into a GDI bitmap and hands it to
 * ImageToPdf. PdfAddImage carries per-image placement for AddImageToPdf, which overwrites its
 * LocationX and LocationY when it computes them.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Browser.Utils.PCApi;
using Browser.Utils.PCApi.Structures;

using System.Windows.Forms;

namespace Browser.Utils.Files
{
    /// <summary>
    /// iTextSharp 是一个著名的 Java PDF 生成库 iText 的 .Net 移植版，使用强大的 PDF 生成功能也仅仅是将 PDF 格式的一个小角落而已，功能上限完全来自 PDF 本身，
    /// 而且随着最近几年 PDF 的不断发展，iText 也变得越来越复杂了。
    /// </summary>
    public class PdfUtil
    {
        /// <summary>
        /// 水印字体文件（默认仿宋）
        /// </summary>
        public static string WatermarkFontPath { get; set; } = @"C:\WINDOWS\Fonts\SIMFANG.TTF";

        /// <summary>
        /// PDF图片添加图片（后期要将PDF图片添加图片独立出来工具包）,如果图片超出了pdf外面，会报错误
        /// </summary>
        /// <param name="oldPath">旧Pdf路径</param>
        /// <param name="newPath">新Pdf路径</param>
        /// <param name="imgs">要添加的图片数组</param>
        /// <returns></returns>
        public static bool AddImageToPdf(string oldPath, string newPath, List<PdfAddImage> imgs)
        {
            // When the source is missing or the list is empty, it returns false before any output
            // file is created.
            if (!File.Exists(oldPath) || imgs.Count <= 0)
            {
                return false;
            }
            try
            {
                //第一，readerFileStream中的原PDF文件
                PdfReader reader = new PdfReader(oldPath);

                //第二，写入新PDF文件
                //注意文件不能被占用
                // iTextSharp.LGPLv2.Core does not close the stream it is given, so it is closed below.
                var newStream = new FileStream(newPath, FileMode.Create, FileAccess.Write, FileShare.None);
                // The stamper copies the source into newStream, and anything drawn on the
                // over-content lies on top of the existing page.
                PdfStamper stamp = new PdfStamper(reader, newStream);

                //pdf中的某一页
                PdfContentByte overContent = stamp.GetOverContent(1);

                //循环添加图片
                foreach (var item in imgs)
                {
                    //插入图片
                    iTextSharp.text.Image img1 = iTextSharp.text.Image.GetInstance(item.ImgUrl);

                    // A LocationX of 0 counts as unset, so the right-edge offsets are used
                    // instead. If OffsetX and OffsetXTimes are both 0, the image stays at x = 0.
                    if (item.LocationX == 0)
                    {
                        if (item.OffsetX != 0)
                        {
                            // The offset is measured back from the right edge of page 1. For
                            // example, width 595 with OffsetX 100 gives LocationX 495 for the
                            // image's left edge.
                            item.LocationX = reader.GetPageSize(1).Width - item.OffsetX;
                        }
                        else if (item.OffsetXTimes != 0)
                        {
                            // This uses the unscaled image width. For example, an 80-wide image
                            // with OffsetXTimes 1.5 on a 595-wide page gives 595 - 120 = 475.
                            item.LocationX = reader.GetPageSize(1).Width - img1.Width * item.OffsetXTimes;
                        }
                    }

                    // Y counts up from the bottom, so OffsetY is taken from the page height. For
                    // example, height 842 with OffsetY 100 puts the image's bottom edge at 742.
                    if (item.LocationY == 0)
                    {
                        if (item.OffsetY != 0)
                        {
                            item.LocationY = reader.GetPageSize(1).Height - item.OffsetY;
                        }
                        else if (item.OffsetYTimes != 0)
                        {
                            item.LocationY = reader.GetPageSize(1).Height - img1.Height * item.OffsetYTimes;
                        }
                    }

                    // SizeTimes defaults to 1, which keeps the native size. Scaling happens after
                    // the offsets, so the offsets above ignore it.
                    img1.ScaleAbsolute(img1.Width * item.SizeTimes, img1.Height * item.SizeTimes);
                    // The position is the image's lower-left corner in page units.
                    img1.SetAbsolutePosition(item.LocationX, item.LocationY);
                    // Every image goes onto page 1 only, whatever the page count.
                    overContent.AddImage(img1);
                }

                //关闭文件流
                stamp.Close();
                // The stamper finishes writing before the stream is closed, so the output is
                // complete on disk.
                newStream.Close();
                //原文件之前和生成的文件关联关系，这里我们就把原文件删除了
                reader.Close();
                // The reader is closed before the source is deleted, so the reader no longer holds
                // the file.
                File.Delete(oldPath);
                //批量删除图片
                imgs.ForEach(x => File.Delete(x.ImgUrl));
                // True means the output was written and the source and every image were deleted.
                // An exception at any step, including a deletion, returns false instead.
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }


        /// <summary>
        /// pdf图片添加水印（后期要独立出来工具包）
        /// </summary>
        /// <param name="pdfPath">旧Pdf</param>
        /// <param name="outPath">新Pdf路径</param>
        /// <param name="addText">要添加的文字</param>
        public static void PdfAddWatermark(string pdfPath, string outPath, string addText)
        {
            // The reader and output stream are opened outside the try, so failures there reach the
            // caller. Failures while drawing are caught below, and cleanup still runs.
            PdfReader pdfReader = new PdfReader(pdfPath);             //创建读PDF格式的对象
            // FileMode.Create truncates any existing file at outPath.
            Stream stm = new FileStream(outPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);//创建一个写文件对象
            PdfStamper pdfStamp = new PdfStamper(pdfReader, stm);     //创建输出对象
            int waterFont = 15;   //水印文字的大小
            int PageNum = pdfReader.NumberOfPages;  //获取所有页数
                                                    //得到页面大小
            iTextSharp.text.Rectangle psize = pdfReader.GetPageSize(1);
            // The size of page 1 is applied to every page when placing text.
            var width = psize.Width;  //页面宽度
            var height = psize.Height;   //页面高度
            try
            {
                PdfContentByte pGr;
                // IDENTITY_H encoding with embedding lets CJK glyphs from the configured font
                // render.
                BaseFont baseFont = BaseFont.CreateFont(WatermarkFontPath,//字体BaseFont.HELVETICA每种baseFont是有局限的，当你想写中文时就会出问题
                        BaseFont.IDENTITY_H, true);//水印字体矢量
                // One graphics state at full opacity is reused for every page.
                PdfGState g = new PdfGState();
                for (int j = 1; j <= PageNum; j++)
                {
                    pGr = pdfStamp.GetOverContent(j);
                    g.FillOpacity = 1f; //透明度
                    pGr.SetGState(g);
                    pGr.BeginText();
                    //写入文字
                    pGr.SetColorFill(iTextSharp.text.BaseColor.Red); //字体颜色
                    pGr.SetFontAndSize(baseFont, waterFont);

                    #region 旋转
                    pGr.SetTextMatrix(200, 200);
                    //用于换行显示水印文字的变量
                    String[] arrText = addText.Split('\n'); //换行符分割的数组。
                    for (int n = 0; n < arrText.Count(); n++)
                    {
                        // Lines start 500 units below the top and step down 20 each. For example,
                        // height 842 gives 342, 322, 302 and so on. On pages 500 or less high,
                        // nothing is written.
                        float y = height - 500 - (n * 20);
                        if (y <= 0f)
                        {
                            break;
                        }
                        // Each line is left-aligned at x = 50 with rotation 0.
                        pGr.ShowTextAligned(0, arrText[n], 50f, y, 0);
                    }
                    pGr.EndText();
                    #endregion 旋转
                }
            }
            catch
            {
            }
            finally
            {
                pdfStamp.Close();
                pdfReader.Close();
                stm.Close();
                // The source is deleted in finally, so it is removed even when drawing failed.
                Browser.Utils.Files.FileUtil.DeleteFile(pdfPath);
            }
        }

        /// <summary>
        /// 合并PDF文件
        /// </summary>
        /// <param name="files">文件列表</param>
        /// <param name="destinationFile">目标文件</param>
        public static bool MergePdfForFiles(List<string> files, string destinationFile)
        {
            try
            {
                // FileMode.Create overwrites an existing destination.
                using (FileStream stream = new FileStream(destinationFile, FileMode.Create))
                {
                    Document document = new Document();
                    PdfCopy copy = new PdfCopy(document, stream);
                    document.Open();
                    // Pages appear in the output in list order, with all pages of each file kept
                    // in their own order.
                    foreach (var file in files)
                    {
                        using (PdfReader reader = new PdfReader(file))
                        {
                            for (int i = 1; i <= reader.NumberOfPages; i++)
                            {
                                PdfImportedPage page = copy.GetImportedPage(reader, i);
                                copy.AddPage(page);
                            }
                        }
                    }
                    // Closing the document writes the PDF trailer before the using closes the
                    // stream.
                    document.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// 通过image转化为pdf
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static bool ImageToPdf(string fileName, System.Drawing.Image image, float widthScale, float heightScale)
        {
            try
            {
                // The page starts at zero size with no margins. The real size is set from the
                // image below.
                Document documaent = new Document(new iTextSharp.text.Rectangle(0, 0), 0, 0, 0, 0);

                // iTextSharp.LGPLv2.Core does not close the stream it is given, so the using closes it.
                using var pdfStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
                iTextSharp.text.pdf.PdfWriter.GetInstance(documaent, pdfStream);

                documaent.Open();

                var convertor = new System.Drawing.ImageConverter();
                // ImageConverter serializes the bitmap to encoded bytes, which iTextSharp then
                // parses as an image.
                var currentImage = iTextSharp.text.Image.GetInstance(new MemoryStream((byte[])convertor.ConvertTo(image, typeof(byte[]))));


                // The page box is the bitmap size times the scales. For example, 1000x800 at 0.75
                // and 0.75 gives 750x600.
                var imgWdth = image.Width * widthScale;
                var imgHeight = image.Height * heightScale;
                // ScaleToFit keeps the aspect ratio. For example, scales 0.5 and 1 on 1000x800
                // give a 500x800 page with the image at 500x400, leaving blank space.
                currentImage.ScaleToFit(imgWdth, imgHeight);

                documaent.SetPageSize(new iTextSharp.text.Rectangle(0, 0, imgWdth, imgHeight));

                // The new page size takes effect on the next page, hence NewPage before Add.
                documaent.NewPage();

                documaent.Add(currentImage);

                documaent.Close();

            }
            catch (Exception ex)
            {
                return false;
            }

            // True only when no step threw.
            return true;
        }

        /// <summary>
        /// 剪切浏览器内容转换为PDF
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="tabKey"></param>
        /// <returns></returns>
        public static bool CutBackgroundBrowserImageToPdf(string fileName, string tabKey, float widthScale, float heightScale)
        {
            bool converRes = false;
            try
            {
                converRes = false;
                //获取窗口句柄
                var formHandle = User32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "后台浏览器界面");
                if (formHandle == IntPtr.Zero)
                    return converRes;
                //将窗口设置为最大化状态
                Form form = Control.FromHandle(formHandle) as Form;
                // FromHandle yields a Form only for a WinForms window of this process. Invoke runs
                // the state change on the window's UI thread.
                if (form != null)
                {
                    form.Invoke(new Action(() => { form.WindowState = FormWindowState.Maximized; }));
                }

                //获取Tanbcontrol的句柄
                formHandle = User32.FindWindowEx(formHandle, IntPtr.Zero, null, null);
                // formHandle now holds the form's first child window, which is used as the
                // TabControl.
                if (formHandle != IntPtr.Zero)//成功返回匹配到的第一个子窗口
                {
                    //找到指定页的窗体
                    TabControl tab = Control.FromHandle(formHandle) as TabControl;
                    if (tab != null)
                    {
                        int index = -1;
                        foreach (TabPage tp in tab.TabPages)
                        {
                            // The match is the first tab whose text exactly equals tabKey.
                            if (tp.Text == tabKey) //指定是要搜索调用人的登录
                            {
                                index = tab.TabPages.IndexOf(tp);
                                break;
                            }
                        }

                        if (index >= 0)
                        {
                            // The tab is selected so that its page is what gets captured.
                            tab.Invoke(new Action(() => { tab.SelectedIndex = index; }));
                            IntPtr sourceDC = User32.GetWindowDC(formHandle);
                            RECT rect = default(RECT);
                            // The window rect includes the non-client area, so the bitmap covers
                            // the whole control.
                            User32.GetWindowRect(formHandle, ref rect);
                            var width = rect.Right - rect.Left;
                            var height = rect.Bottom - rect.Top;
                            IntPtr iBmp = Gdi32.CreateCompatibleBitmap(sourceDC, width, height);
                            IntPtr iBmpDc = Gdi32.CreateCompatibleDC(sourceDC);
                            Gdi32.SelectObject(iBmpDc, iBmp);

                            // PrintWindow with flag 0 renders the control into the memory DC that
                            // holds iBmp.
                            User32.PrintWindow(formHandle, iBmpDc, 0);

                            // FromHbitmap makes a managed copy, so the GDI handles can be released
                            // afterward.
                            using (var bitmap = System.Drawing.Image.FromHbitmap(iBmp))
                            {
                                converRes = PdfUtil.ImageToPdf(fileName, bitmap, widthScale, heightScale);
                            }

                            // The GDI objects are released in reverse order of creation.
                            User32.ReleaseDC(formHandle, sourceDC);
                            Gdi32.DeleteDC(iBmpDc);
                            Gdi32.DeleteObject(iBmp);
                        }
                    }

                }
                else
                {
                    converRes = false;
                }
                // The window is set back to Normal whatever its state was before.
                form.Invoke(new Action(() => { form.WindowState = FormWindowState.Normal; }));
                return converRes;
            }
            catch (Exception ex)
            {

                return false;
            }
        }
    }

    public class PdfAddImage
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImgUrl { get; set; }
        /// <summary>
        /// 图片起始x（具体坐标对应的坐标轴是从左边开始计算），如果不设置，将会使用默认去OffsetX
        /// </summary>
        public float LocationX { get; set; }
        /// <summary>
        /// 图片起始y（具体坐标对应的坐标轴是从下边开始计算），如果不设置，将会使用默认去OffsetY
        /// </summary>
        public float LocationY { get; set; }

        /// <summary>
        /// 定的x偏移值（值越大离右边越近），如果LocationX 存在值，使用LocationX值为准
        /// </summary>
        public float OffsetX { get; set; }
        /// <summary>
        /// 自定的y偏移（值越大离下边越近），如果LocationY 存在值，使用LocationY值为准
        /// </summary>
        public float OffsetY { get; set; }
        /// <summary>
        /// 倍数（按原图的倍数）
        /// </summary>
        public float OffsetXTimes { get; set; }
        /// <summary>
        /// 倍数（按原图的倍数）
        /// </summary>
        public float OffsetYTimes { get; set; }
        /// <summary>
        /// 放大的倍数
        /// </summary>
        public float SizeTimes { get; set; } = 1;



    }
}
