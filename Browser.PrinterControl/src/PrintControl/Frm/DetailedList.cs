using Browser.PrinterControl.Models;
using Browser.PrinterControl.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace Browser.PrintControl.Frm
{
    /// <summary>
    /// 销售货物或者提供应税劳务清单：A4白纸，表格和数据一起打印；每页25行货物，小计、折扣、总计和备注在最后一页
    /// </summary>
    public class DetailedList : FrmPrint
    {
        /// <summary>每页的货物行数</summary>
        public const int GoodsRows = 25;

        public DetailedList()
        {
            type = FrmPrintType.DetailedList;
            pagesizeName = "A4";
            width_p = PrintHelper.MmToHundredthInch(210);
            height_p = PrintHelper.MmToHundredthInch(297);
            _printDocument.PrintPage += pd_PrintStringPage;
            _printDocument.EndPrint += pd_EndPrint;
            _printDocument.QueryPageSettings += pd_QueryPageSettings;
        }

        /// <summary>
        /// 设置清单数据
        /// </summary>
        public override void SetInvoiceData()
        {
            PrinterQdRequest request = model as PrinterQdRequest ?? new PrinterQdRequest();
            List<InvoiceGoodVO> goods = request.goods ?? new List<InvoiceGoodVO>();
            int pages = Math.Max(1, (goods.Count + GoodsRows - 1) / GoodsRows);
            _printInfo = new List<PrintInfo>
            {
                PrintHelper.Text("title", "销售货物或者提供应税劳务清单", 60, 40, 767, 80, 16, Align.Center, FontStyle.Bold),
                PrintHelper.Text("label", "购买方名称：", 60, 100, 170, 122),
                PrintHelper.Text("buyerName", request.buyerName, 170, 100, 767, 122),
                PrintHelper.Text("label", "销售方名称：", 60, 124, 170, 146),
                PrintHelper.Text("sellerName", request.sellerName, 170, 124, 767, 146),
                PrintHelper.Text("label", "所属增值税发票代码：", 60, 148, 210, 170),
                PrintHelper.Text("fpdm", request.fpdm, 210, 148, 350, 170),
                PrintHelper.Text("label", "号码：", 350, 148, 400, 170),
                PrintHelper.Text("fphm", request.fphm, 400, 148, 560, 170),
                PrintHelper.Table("goods", 60, 175, 767, 821, new float[] { 40, 230, 310, 350, 420, 500, 590, 630 },
                    new float[] { 30 }.Concat(Enumerable.Range(1, GoodsRows + 2).Select(i => 30f + i * 22)).ToArray(), Color.Black),
                PrintHelper.Table("remark", 60, 821, 767, 891, new float[] { 40 }, null, Color.Black),
                PrintHelper.Text("label", "备注", 60, 821, 100, 891, 9, Align.Center),
                PrintHelper.Text("label", "销售方（章）：", 60, 905, 400, 930),
                PrintHelper.Text("label", "填开日期：", 450, 905, 530, 930),
                PrintHelper.Text("publishTime", request.publishTime, 530, 905, 767, 930)
            };
            string[] heads = { "序号", "货物（劳务）名称", "规格型号", "单位", "数量", "单价", "金额", "税率", "税额" };
            int[] xs = { 60, 100, 290, 370, 410, 480, 560, 650, 690, 767 };
            for (int i = 0; i < heads.Length; i++)
            {
                _printInfo.Add(PrintHelper.Text("label", heads[i], xs[i], 175, xs[i + 1], 205, 9, Align.Center));
            }
            string[] sums = { "小计", "折扣", "总计" };
            for (int i = 0; i < sums.Length; i++)
            {
                _printInfo.Add(PrintHelper.Text("label", sums[i], 100, 755 + i * 22, 290, 777 + i * 22, 9, Align.Center));
            }

            page_printInfo = new Dictionary<int, List<PrintInfo>>();
            for (int p = 0; p < pages; p++)
            {
                List<PrintInfo> list = new List<PrintInfo>(_printInfo);
                list.Add(PrintHelper.Text("pageNo", "共" + pages + "页 第" + (p + 1) + "页", 560, 148, 767, 170, 9, Align.Right));
                List<InvoiceGoodVO> pageGoods = goods.Skip(p * GoodsRows).Take(GoodsRows).ToList();
                for (int i = 0; i < pageGoods.Count; i++)
                {
                    InvoiceGoodVO good = pageGoods[i];
                    int y = 205 + i * 22;
                    list.Add(PrintHelper.Text("goods.no", (p * GoodsRows + i + 1).ToString(), 60, y, 100, y + 22, 9, Align.Center));
                    list.Add(PrintHelper.Text("goods.name", good.name, 102, y, 288, y + 22));
                    list.Add(PrintHelper.Text("goods.type", good.type, 292, y, 368, y + 22));
                    list.Add(PrintHelper.Text("goods.unit", good.unit, 370, y, 410, y + 22, 9, Align.Center));
                    list.Add(PrintHelper.Text("goods.count", good.count, 410, y, 478, y + 22, 9, Align.Right));
                    list.Add(PrintHelper.Text("goods.price", good.price, 480, y, 558, y + 22, 9, Align.Right));
                    list.Add(PrintHelper.Text("goods.totalPrice", good.totalPrice, 560, y, 648, y + 22, 9, Align.Right));
                    list.Add(PrintHelper.Text("goods.taxRate", good.taxRate, 650, y, 690, y + 22, 9, Align.Center));
                    list.Add(PrintHelper.Text("goods.taxPrice", good.taxPrice, 690, y, 765, y + 22, 9, Align.Right));
                }
                if (p == pages - 1)
                {
                    list.Add(PrintHelper.Text("xjTotalPrice", request.xjTotalPrice, 560, 755, 648, 777, 9, Align.Right));
                    list.Add(PrintHelper.Text("xjTaxPrice", request.xjTaxPrice, 690, 755, 765, 777, 9, Align.Right));
                    list.Add(PrintHelper.Text("zkTotalPrice", request.zkTotalPrice, 560, 777, 648, 799, 9, Align.Right));
                    list.Add(PrintHelper.Text("zkTaxPrice", request.zkTaxPrice, 690, 777, 765, 799, 9, Align.Right));
                    list.Add(PrintHelper.Text("totalPrice", request.totalPrice, 560, 799, 648, 821, 9, Align.Right));
                    list.Add(PrintHelper.Text("taxPrice", request.taxPrice, 690, 799, 765, 821, 9, Align.Right));
                    list.Add(PrintHelper.Text("comment", request.comment, 102, 823, 765, 889));
                }
                ReSetFont(list);
                page_printInfo.Add(p, list);
            }
            page = 0;
            _printHelper.Preview(this, null);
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
            _printHelper.Preview(this, null);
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
    }
}
