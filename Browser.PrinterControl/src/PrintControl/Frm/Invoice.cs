using Browser.PrinterControl.Models;
using Browser.PrinterControl.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;

namespace Browser.PrintControl.Frm
{
    /// <summary>
    /// 增值税发票套打：发票纸（240mm×140mm）已印有表格，只打印请求中的数据；预览时另画表格示意。
    /// 货物超过一张发票的行数时分页打印，每页都带票头和合计。
    /// </summary>
    public class Invoice : FrmPrint
    {
        /// <summary>每张发票的货物行数</summary>
        public const int GoodsRows = 8;

        /// <summary>预览用的发票表格（不打印）</summary>
        public List<PrintInfo> template = new List<PrintInfo>();

        public Invoice()
        {
            type = FrmPrintType.Invoice;
            width_p = PrintHelper.MmToHundredthInch(240);
            height_p = PrintHelper.MmToHundredthInch(140);
            _printDocument.PrintPage += pd_PrintStringPage;
            _printDocument.EndPrint += pd_EndPrint;
            _printDocument.QueryPageSettings += pd_QueryPageSettings;
            SetTemplate();
        }

        /// <summary>
        /// 设置发票数据：票头、购销方、合计等每页相同，货物按页分开
        /// </summary>
        public override void SetInvoiceData()
        {
            PrinterRequest request = model as PrinterRequest ?? new PrinterRequest();
            InvoiceCompanyVO buy = request.buy ?? new InvoiceCompanyVO();
            InvoiceCompanyVO sell = request.sell ?? new InvoiceCompanyVO();
            _printInfo = new List<PrintInfo>
            {
                PrintHelper.Text("type", request.type, 250, 20, 615, 55, 16, Align.Center, FontStyle.Bold),
                PrintHelper.Text("fpdm", request.fpdm, 720, 22, 915, 40),
                PrintHelper.Text("fphm", request.fphm, 720, 42, 915, 60),
                PrintHelper.Text("publishTime", request.publishTime, 720, 62, 915, 80),
                PrintHelper.Text("eZzFpHm", request.eZzFpHm, 720, 82, 915, 100),
                PrintHelper.Text("buy.companyName", buy.companyName, 165, 112, 555, 130),
                PrintHelper.Text("buy.taxPayerNumber", buy.taxPayerNumber, 165, 131, 555, 149),
                PrintHelper.Text("buy.address", buy.address, 165, 150, 555, 168),
                PrintHelper.Text("buy.bankAccount", buy.bankAccount, 165, 169, 555, 187),
                PrintHelper.Text("totalPrice", request.totalPrice, 580, 370, 698, 390, 9, Align.Right),
                PrintHelper.Text("taxPrice", request.taxPrice, 760, 370, 913, 390, 9, Align.Right),
                PrintHelper.Text("totalPriceWithTaxCN", request.totalPriceWithTaxCN, 270, 390, 635, 415),
                PrintHelper.Text("totalPriceWithTax", string.IsNullOrEmpty(request.totalPriceWithTax) ? "" : "¥" + request.totalPriceWithTax, 700, 390, 913, 415),
                PrintHelper.Text("sell.companyName", sell.companyName, 165, 417, 555, 435),
                PrintHelper.Text("sell.taxPayerNumber", sell.taxPayerNumber, 165, 436, 555, 454),
                PrintHelper.Text("sell.address", sell.address, 165, 455, 555, 473),
                PrintHelper.Text("sell.bankAccount", sell.bankAccount, 165, 474, 555, 492),
                PrintHelper.Text("tdyw", request.tdyw, 595, 417, 913, 437, 8),
                PrintHelper.Text("comment", request.comment, 595, 437, 913, 493, 8),
                PrintHelper.Text("skr", request.skr, 90, 500, 245, 520),
                PrintHelper.Text("fhr", request.fhr, 300, 500, 455, 520),
                PrintHelper.Text("kpr", request.kpr, 520, 500, 690, 520)
            };
            // 二维码：优先用传入的图片，否则按地址生成
            if (!string.IsNullOrEmpty(request.sdzpQrcodeBase64) || !string.IsNullOrEmpty(request.sdzpQrcodeUrl))
            {
                Image qrcode = string.IsNullOrEmpty(request.sdzpQrcodeBase64) ? null : ImageUtil.ConvertBase64ToImage(request.sdzpQrcodeBase64);
                _printInfo.Add(new PrintInfo { Name = "qrcode", PrtType = PrintType.QrCode, Content = request.sdzpQrcodeUrl, Image = qrcode == null ? null : new Bitmap(qrcode), Start = new Point(40, 15), End = new Point(115, 90) });
            }
            // 印章图片
            if (!string.IsNullOrEmpty(request.path) && File.Exists(request.path))
            {
                _printInfo.Add(new PrintInfo { Name = "path", PrtType = PrintType.Bmp, Image = new Bitmap(request.path), Start = new Point(720, 420), End = new Point(877, 538) });
            }

            List<InvoiceGoodVO> goods = request.goods ?? new List<InvoiceGoodVO>();
            page_printInfo = new Dictionary<int, List<PrintInfo>>();
            int pages = Math.Max(1, (goods.Count + GoodsRows - 1) / GoodsRows);
            for (int p = 0; p < pages; p++)
            {
                List<PrintInfo> list = new List<PrintInfo>(_printInfo);
                List<InvoiceGoodVO> pageGoods = goods.Skip(p * GoodsRows).Take(GoodsRows).ToList();
                for (int i = 0; i < pageGoods.Count; i++)
                {
                    InvoiceGoodVO good = pageGoods[i];
                    int y = 210 + i * 20;
                    list.Add(PrintHelper.Text("goods.name", good.name, 32, y, 258, y + 20));
                    list.Add(PrintHelper.Text("goods.type", good.type, 262, y, 348, y + 20));
                    list.Add(PrintHelper.Text("goods.unit", good.unit, 350, y, 400, y + 20, 9, Align.Center));
                    list.Add(PrintHelper.Text("goods.count", good.count, 400, y, 478, y + 20, 9, Align.Right));
                    list.Add(PrintHelper.Text("goods.price", good.price, 480, y, 578, y + 20, 9, Align.Right));
                    list.Add(PrintHelper.Text("goods.totalPrice", good.totalPrice, 580, y, 698, y + 20, 9, Align.Right));
                    list.Add(PrintHelper.Text("goods.taxRate", good.taxRate, 700, y, 760, y + 20, 9, Align.Center));
                    list.Add(PrintHelper.Text("goods.taxPrice", good.taxPrice, 760, y, 913, y + 20, 9, Align.Right));
                }
                ReSetFont(list);
                page_printInfo.Add(p, list);
            }
            page = 0;
            _printHelper.Preview(this, template);
        }

        /// <summary>
        /// 重新计算字体大小（放不下的文本缩小字号）
        /// </summary>
        public override void ReSetFont(List<PrintInfo> list)
        {
            using (Graphics g = blankGraphics)
            {
                list.ForEach(x => _printHelper.FitFont(g, x));
            }
        }

        public override void Margin_TextChanged(object sender, EventArgs e)
        {
            _printHelper.Preview(this, template);
        }

        public override void btnPrint_Click(object sender, EventArgs e)
        {
            _printHelper.Print(this);
            Savelog(FrmPrintButton.Print);
        }

        public override void btnSaveAndPrint_Click(object sender, EventArgs e)
        {
            _printHelper.SaveAndPrint(this, sender);
        }

        public override void pd_PrintStringPage(object sender, PrintPageEventArgs e)
        {
            _printHelper.PrintPage(this, e);
        }

        public override void pd_EndPrint(object sender, PrintEventArgs e)
        {
            page = 0;
        }

        public override void pd_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            _printHelper.QueryPageSettings(this, e);
        }

        /// <summary>
        /// 预览用的发票表格和栏目名称
        /// </summary>
        private void SetTemplate()
        {
            Color gray = Color.Gray;
            template.Add(PrintHelper.Table("buy", 30, 110, 915, 190, new float[] { 35, 530, 560 }, null, gray));
            template.Add(PrintHelper.Table("goods", 30, 190, 915, 390, new float[] { 230, 320, 370, 450, 550, 670, 730 }, new float[] { 20, 180 }, gray));
            template.Add(PrintHelper.Table("total", 30, 390, 915, 415, new float[] { 230 }, null, gray));
            template.Add(PrintHelper.Table("sell", 30, 415, 915, 495, new float[] { 35, 530, 560 }, null, gray));
            string[] labels =
            {
                "发票代码：", "620,22,720,40", "发票号码：", "620,42,720,60", "开票日期：", "620,62,720,80", "电子发票号码：", "620,82,720,100",
                "购买方", "30,110,65,190", "名　　称：", "68,112,165,130", "纳税人识别号：", "68,131,165,149", "地址、电话：", "68,150,165,168", "开户行及账号：", "68,169,165,187", "密码区", "560,110,590,190",
                "货物或应税劳务、服务名称", "30,190,260,210", "规格型号", "260,190,350,210", "单位", "350,190,400,210", "数量", "400,190,480,210",
                "单价", "480,190,580,210", "金额", "580,190,700,210", "税率", "700,190,760,210", "税额", "760,190,915,210", "合　　计", "30,370,260,390",
                "价税合计（大写）", "30,390,260,415", "（小写）", "640,390,700,415",
                "销售方", "30,415,65,495", "名　　称：", "68,417,165,435", "纳税人识别号：", "68,436,165,454", "地址、电话：", "68,455,165,473", "开户行及账号：", "68,474,165,492", "备注", "560,415,590,495",
                "收款人：", "30,500,90,520", "复核：", "250,500,300,520", "开票人：", "460,500,520,520", "销售方：（章）", "700,500,800,520"
            };
            for (int i = 0; i < labels.Length; i += 2)
            {
                int[] r = labels[i + 1].Split(',').Select(int.Parse).ToArray();
                PrintInfo label = PrintHelper.Text("label", labels[i], r[0], r[1], r[2], r[3], 8, Align.Center);
                label.PrtColor = gray;
                template.Add(label);
            }
            using (Graphics g = blankGraphics)
            {
                template.ForEach(x => _printHelper.FitFont(g, x));
            }
        }
    }
}
