using Browser.PrintControl.Frm;
using Browser.PrinterControl.Models;
using Browser.PrinterControl.Utils;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Browser.PrintControl
{
    /// <summary>
    /// 打印设置窗口：选打印机、设左/上边距、预览，打印或保存边距后打印；版式由 FrmPrint 的发票/清单实现
    /// </summary>
    public partial class FrmPrintSetting : Form
    {
        private readonly FrmPrint frmPrint;

        public FrmPrintSetting(ProcessCallArg processCallArg)
        {
            InitializeComponent();
            frmPrint = CreateFrmPrint(processCallArg);
            Text = frmPrint.type == FrmPrintType.Invoice ? "发票打印" : "销售清单打印";
            pnlInvoiceImg.Size = new Size(frmPrint.width_p, frmPrint.height_p);
            pnlInvoiceImg.Paint += frmPrint.PnlInvoiceImg_Paint;
            LoadPrinters();
            frmPrint.ylAction = (name, left, top) =>
            {
                txtLeftMargin.Text = left;
                txtTopMargin.Text = top;
            };
            cmbPrintName.SelectedIndexChanged += CmbPrintName_SelectedIndexChanged;
            txtLeftMargin.TextChanged += Margin_TextChanged;
            txtTopMargin.TextChanged += Margin_TextChanged;
            btnOpenPrinter.Click += BtnOpenPrinter_Click;
            btnPrint.Click += frmPrint.btnPrint_Click;
            btnSaveAndPrint.Click += frmPrint.btnSaveAndPrint_Click;
        }

        /// <summary>
        /// 按调用参数创建打印版式：TypeCode 与 FrmPrintType 同值（0 发票，1 销售清单），CallJson 为对应的打印请求
        /// </summary>
        public static FrmPrint CreateFrmPrint(ProcessCallArg processCallArg)
        {
            FrmPrintType type = (FrmPrintType)(processCallArg?.TypeCode ?? 0);
            FrmPrint frm = FrmPrint.CreateFrmInstance(type);
            if (frm == null)
            {
                throw new ArgumentException("不支持的打印类型：" + processCallArg.TypeCode);
            }
            string callJson = processCallArg?.CallJson;
            if (!string.IsNullOrEmpty(callJson))
            {
                frm.model = type == FrmPrintType.Invoice ? (object)JsonConvert.DeserializeObject<PrinterRequest>(callJson) : JsonConvert.DeserializeObject<PrinterQdRequest>(callJson);
            }
            frm.SetInvoiceData();
            return frm;
        }

        /// <summary>
        /// 打印机列表：选上次使用的打印机和边距，没有则选默认打印机
        /// </summary>
        private void LoadPrinters()
        {
            frmPrint.GetMarginConfig();
            string saved = frmPrint.cmbPrintNameText;
            frmPrint._installedPrinters = frmPrint._printHelper.GetInstalledPrinters();
            cmbPrintName.Items.AddRange(frmPrint._installedPrinters.ToArray());
            if (frmPrint._installedPrinters.Count == 0)
            {
                lblTip.Text = "未检测到已安装的打印机，请先安装打印机";
                btnPrint.Enabled = false;
                btnSaveAndPrint.Enabled = false;
                LogManager.WriteLogEx(LOGLEVEL.INFO, "未检测到已安装的打印机");
            }
            else
            {
                string printer = frmPrint._installedPrinters.Contains(saved) ? saved : frmPrint._printHelper.GetDefaultPrinter();
                cmbPrintName.SelectedItem = frmPrint._installedPrinters.Contains(printer) ? printer : frmPrint._installedPrinters[0];
                frmPrint.cmbPrintNameText = (string)cmbPrintName.SelectedItem;
                if (frmPrint.cmbPrintNameText != saved)
                {
                    frmPrint.ChangeMarginConfig();
                }
            }
            txtLeftMargin.Text = frmPrint.txtLeftMarginText ?? "0";
            txtTopMargin.Text = frmPrint.txtTopMarginText ?? "0";
            Margin_TextChanged(this, EventArgs.Empty);
        }

        private void CmbPrintName_SelectedIndexChanged(object sender, EventArgs e)
        {
            frmPrint.cmbPrintNameText = (string)cmbPrintName.SelectedItem;
            frmPrint.ChangeMarginConfig();
        }

        private void Margin_TextChanged(object sender, EventArgs e)
        {
            frmPrint.txtLeftMarginText = txtLeftMargin.Text;
            frmPrint.txtTopMarginText = txtTopMargin.Text;
            frmPrint.Margin_TextChanged(sender, e);
            pnlInvoiceImg.Invalidate();
        }

        /// <summary>
        /// 打印机按钮：打开打印对话框选打印机
        /// </summary>
        private void BtnOpenPrinter_Click(object sender, EventArgs e)
        {
            frmPrint._printDocument.PrinterSettings.PrinterName = frmPrint.cmbPrintNameText;
            using (PrintDialog dialog = new PrintDialog { Document = frmPrint._printDocument, UseEXDialog = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK && cmbPrintName.Items.Contains(dialog.PrinterSettings.PrinterName))
                {
                    cmbPrintName.SelectedItem = dialog.PrinterSettings.PrinterName;
                }
            }
            frmPrint.Savelog(FrmPrintButton.OpenPrinter);
        }
    }
}
