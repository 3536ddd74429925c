using Browser.PrintControl.Frm;
using Browser.PrinterControl.Models;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Browser.PrinterControl.Utils
{
    /// <summary>
    /// 打印元素的绘制，预览图和打印页共用；坐标单位为百分之一英寸（打印页默认单位，预览图按100dpi）
    /// </summary>
    public class PrintHelper
    {
        /// <summary>默认字体</summary>
        public const string DefaultTypeface = "宋体";

        /// <summary>
        /// 已安装的打印机
        /// </summary>
        public List<string> GetInstalledPrinters()
        {
            try
            {
                return PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "获取打印机列表异常：" + ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// 默认打印机
        /// </summary>
        public string GetDefaultPrinter()
        {
            try
            {
                return new PrinterSettings().PrinterName;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 毫米转百分之一英寸
        /// </summary>
        public static int MmToHundredthInch(double mm)
        {
            return (int)Math.Round(mm * 100 / 25.4);
        }

        /// <summary>
        /// 文本元素，显示在Start到End的框内
        /// </summary>
        public static PrintInfo Text(string name, string content, int x1, int y1, int x2, int y2, int size = 9, Align align = Align.Left, FontStyle fontStyle = FontStyle.Regular)
        {
            return new PrintInfo { Name = name, PrtType = PrintType.Text, Content = content ?? "", Start = new Point(x1, y1), End = new Point(x2, y2), Size = size, AlignType = align, FontStyle = fontStyle, Typeface = DefaultTypeface, PrtColor = Color.Black };
        }

        /// <summary>
        /// 表格元素：外框加列线（Column，距左边）和行线（Row，距上边）
        /// </summary>
        public static PrintInfo Table(string name, int x1, int y1, int x2, int y2, float[] column, float[] row, Color color)
        {
            return new PrintInfo { Name = name, PrtType = PrintType.Table, Start = new Point(x1, y1), End = new Point(x2, y2), Column = column, Row = row, PrtColor = color };
        }

        /// <summary>
        /// 缩小字号直到文本在框内放得下
        /// </summary>
        public void FitFont(Graphics g, PrintInfo info)
        {
            if (info.PrtType != PrintType.Text || !info.ChangeFont || string.IsNullOrEmpty(info.Content)) return;
            float width = info.End.X - info.Start.X;
            float height = info.End.Y - info.Start.Y;
            if (width <= 0 || height <= 0) return;
            while (info.Size > 5)
            {
                using (Font font = new Font(info.Typeface ?? DefaultTypeface, info.Size, info.FontStyle))
                {
                    // 测量结果为像素，按百分之一英寸折算
                    SizeF size = g.MeasureString(info.Content, font, (int)(width * g.DpiX / 100));
                    if (size.Height * 100 / g.DpiY <= height && size.Width * 100 / g.DpiX <= width) return;
                }
                info.Size--;
            }
        }

        /// <summary>
        /// 二维码图片
        /// </summary>
        public Bitmap CreateQrCode(string content)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(4);
                // GDI+ reads a bitmap from its stream while it is in use, so the stream stays open.
                return new Bitmap(new MemoryStream(png));
            }
        }

        /// <summary>
        /// 预览图：白底，先画模板再按边距画打印元素
        /// </summary>
        public Bitmap CreateImage(int width, int height, List<PrintInfo> template, List<PrintInfo> list, int left, int top)
        {
            Bitmap bitmap = new Bitmap(width, height);
            bitmap.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.White);
                Draw(g, template, 0, 0);
                Draw(g, list, left, top);
            }
            return bitmap;
        }

        /// <summary>
        /// 按边距文本重算偏移并重画预览图（第一页）
        /// </summary>
        public void Preview(FrmPrint frm, List<PrintInfo> template)
        {
            frm.margin_lr = MmToHundredthInch(ConvertUtil.ConverStringToDouble(frm.txtLeftMarginText));
            frm.margin_tb = MmToHundredthInch(ConvertUtil.ConverStringToDouble(frm.txtTopMarginText));
            List<PrintInfo> list;
            frm.page_printInfo.TryGetValue(0, out list);
            System.Drawing.Image old = frm._mainInvoiceBitmap;
            frm._mainInvoiceBitmap = CreateImage(frm.width_p, frm.height_p, template, list, frm.margin_lr, frm.margin_tb);
            old?.Dispose();
        }

        /// <summary>
        /// 用选中的打印机打印全部页面，失败时提示
        /// </summary>
        public bool Print(FrmPrint frm)
        {
            try
            {
                frm.page = 0;
                frm._printDocument.PrinterSettings.PrinterName = frm.cmbPrintNameText;
                frm._printDocument.DefaultPageSettings.PaperSize = new PaperSize(frm.pagesizeName, frm.width_p, frm.height_p);
                frm._printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                frm._printDocument.Print();
                LogManager.WriteLogEx(LOGLEVEL.INFO, "打印完成：" + frm.cmbPrintNameText + "，共" + frm.page_printInfo.Count + "页");
                return true;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "打印异常：" + ex.Message + ex.StackTrace);
                MessageBox.Show("打印失败：" + ex.Message, "提示");
                return false;
            }
        }

        /// <summary>
        /// 保存当前打印机的边距后打印，打印成功后关闭窗口
        /// </summary>
        public void SaveAndPrint(FrmPrint frm, object sender)
        {
            frm.AddMarginConfig();
            frm.SaveMarginConfig();
            bool printed = Print(frm);
            frm.Savelog(FrmPrintButton.PrintAndSave);
            if (printed)
            {
                (sender as Control)?.FindForm()?.Close();
            }
        }

        /// <summary>
        /// 打印当前页，按边距偏移
        /// </summary>
        public void PrintPage(FrmPrint frm, PrintPageEventArgs e)
        {
            List<PrintInfo> list;
            if (frm.page_printInfo.TryGetValue(frm.page, out list))
            {
                Draw(e.Graphics, list, frm.margin_lr, frm.margin_tb);
            }
            frm.page++;
            frm.hasMorePages = frm.page < frm.page_printInfo.Count;
            e.HasMorePages = frm.hasMorePages;
        }

        /// <summary>
        /// 纸张为版式大小，不留页边距（边距由左、上边距设置）
        /// </summary>
        public void QueryPageSettings(FrmPrint frm, QueryPageSettingsEventArgs e)
        {
            e.PageSettings.PaperSize = new PaperSize(frm.pagesizeName, frm.width_p, frm.height_p);
            e.PageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        /// <summary>
        /// 按偏移画一组打印元素
        /// </summary>
        public void Draw(Graphics g, List<PrintInfo> list, int left, int top)
        {
            if (list == null) return;
            foreach (PrintInfo info in list)
            {
                Rectangle rect = new Rectangle(info.Start.X + left, info.Start.Y + top, info.End.X - info.Start.X, info.End.Y - info.Start.Y);
                Color color = info.PrtColor.IsEmpty ? Color.Black : info.PrtColor;
                switch (info.PrtType)
                {
                    case PrintType.Text:
                        if (string.IsNullOrEmpty(info.Content)) break;
                        using (Font font = new Font(info.Typeface ?? DefaultTypeface, info.Size, info.FontStyle))
                        using (Brush brush = new SolidBrush(color))
                        using (StringFormat format = new StringFormat())
                        {
                            format.Alignment = info.AlignType == Align.Center ? StringAlignment.Center : info.AlignType == Align.Right ? StringAlignment.Far : StringAlignment.Near;
                            format.LineAlignment = StringAlignment.Center;
                            // 文本以路径绘制：字号按磅换算为百分之一英寸，预览图和打印页一致
                            using (GraphicsPath path = new GraphicsPath())
                            {
                                path.AddString(info.Content, font.FontFamily, (int)font.Style, font.SizeInPoints * 100 / 72, rect, format);
                                g.FillPath(brush, path);
                            }
                        }
                        break;
                    case PrintType.Table:
                        using (Pen pen = new Pen(color))
                        {
                            g.DrawRectangle(pen, rect);
                            foreach (float x in info.Column ?? new float[0])
                                g.DrawLine(pen, rect.Left + x, rect.Top, rect.Left + x, rect.Bottom);
                            foreach (float y in info.Row ?? new float[0])
                                g.DrawLine(pen, rect.Left, rect.Top + y, rect.Right, rect.Top + y);
                        }
                        break;
                    case PrintType.Line:
                        using (Pen pen = new Pen(color))
                        {
                            g.DrawLine(pen, info.Start.X + left, info.Start.Y + top, info.End.X + left, info.End.Y + top);
                        }
                        break;
                    case PrintType.QrCode:
                        if (info.Image == null && !string.IsNullOrEmpty(info.Content))
                            info.Image = CreateQrCode(info.Content);
                        if (info.Image != null) g.DrawImage(info.Image, rect);
                        break;
                    case PrintType.Bmp:
                        if (info.Image != null) g.DrawImage(info.Image, rect);
                        break;
                }
            }
        }
    }
}
