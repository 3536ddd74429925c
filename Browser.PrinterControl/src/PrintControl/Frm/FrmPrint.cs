/*
 * Base class for the invoice and sales-list print forms. CreateFrmInstance picks the subclass by
 * type, and subclasses override the drawing, print-event and button hooks, which are mostly empty
 * here. Printer name and left/top margins are kept in _printerConfig per printer name and print
 * type, and stored as JSON in configPath. GetMarginConfig loads that list and fills the text
 * fields from the preferred entry; ChangeMarginConfig looks up margins for the chosen printer and
 * reports them through ylAction; AddMarginConfig records the current values as preferred;
 * SaveMarginConfig writes the list back. Every lookup matches on type, so it needs its final value
 * first.
 */
using Browser.PrinterControl.Models;
using Browser.PrinterControl.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Browser.PrintControl.Frm
{
    /// <summary>
    /// Besides choosing the subclass in CreateFrmInstance, this value goes through
    /// ConvertUtil.ConvertInvoiceType to give the type string that printer config entries are
    /// matched and tagged with.
    /// </summary>
    public enum FrmPrintType
    {
        /// <summary>发票打印</summary>
        Invoice,
        /// <summary>销售清单打印</summary>
        DetailedList
    }
    /// <summary>
    /// Savelog sends the member name as text through ToString, so renaming a member changes the
    /// values logged on the server.
    /// </summary>
    public enum FrmPrintButton
    {
        /// <summary>打开打印机</summary>
        OpenPrinter,
        /// <summary>打印</summary>
        Print,
        /// <summary>打印并保存</summary>
        PrintAndSave
    }
    public abstract class FrmPrint
    {
        /// <summary>
        /// 打印图片宽度
        /// </summary>
        public int width_p;
        /// <summary>
        /// 打印图片高度
        /// </summary>
        public int height_p;

        public int margin_lr;

        public int  margin_tb;
        /// <summary>
        /// 起始页面宽度
        /// </summary>
        public int start_width_p;
        public int start_height_p;
        /// <summary>文件路径 用于获取打印配置</summary>
        public string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VELROBEXPrinterControl", "printerConfig");
        /// <summary>组装打印的数组</summary>
        public List<PrintInfo> _printInfo = new List<PrintInfo>();
        /// <summary>组装打印图片绑定数组</summary>
        public Dictionary<int, List<PrintInfo>> page_printInfo = new Dictionary<int, List<PrintInfo>>();
        /// <summary>已安装的打印机列表</summary>
        public List<string> _installedPrinters = new List<string>();
        /// <summary>打印页面大小</summary>
        public string pagesizeName = "FpCustomer";
        /// <summary>用于计算当前打印页面</summary>
        public int page = 0;
        public PrintDocument _printDocument = new PrintDocument();
        public PrintHelper _printHelper = new PrintHelper();
        /// <summary>是否还有页面 发票打印过程中出现超过1页的情况时使用该变量，用于判断是否再次打印</summary>
        public bool hasMorePages;

        /// <summary> 列表 边距</summary>
        public List<PrinterConfig> _printerConfig = new List<PrinterConfig>();
        /// <summary>
        /// 鼠标拖动事件
        /// </summary>
        public Action<string, string, string> ylAction;
        /// <summary>
        /// 无页面
        /// </summary>
        public Graphics blankGraphics { get { return Graphics.FromImage(new Bitmap(width_p, height_p)); } }
        /// <summary>
        /// Savelog reads the fpdm, eZzFpHm and fphm properties from this object by reflection. A
        /// missing property or a null model gives null, but a property that exists with a
        /// non-string type makes the cast throw.
        /// </summary>
        public object model;

        /// <summary>
        /// Each config method compares printer entries against this value after ConvertInvoiceType,
        /// so it must be set before GetMarginConfig, ChangeMarginConfig or AddMarginConfig runs.
        /// </summary>
        public FrmPrintType type;

        /// <summary>
        /// 创建展示框
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static FrmPrint CreateFrmInstance(FrmPrintType type)
        {
            // Any value outside the two defined members returns null, so callers must check the
            // result.
            switch (type)
            {
                case FrmPrintType.Invoice:
                    return new Invoice();
                case FrmPrintType.DetailedList:
                    return new DetailedList();
                default:
                    return null;
            }
        }
        #region 公共属性
        /// <summary>发票打印图片</summary>
        public System.Drawing.Image _mainInvoiceBitmap;
        /// <summary>
        /// This printer name, together with the two margin strings below, is the state that the
        /// config methods read and overwrite. The margins stay as text until AddMarginConfig
        /// converts them.
        /// </summary>
        public string cmbPrintNameText;
        public string txtLeftMarginText;
        public string txtTopMarginText;

        #endregion
        #region 抽象方法

        /// <summary>
        /// 重绘打印图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void PnlInvoiceImg_Paint(object sender, PaintEventArgs e)
        {
            // Nothing is drawn until a subclass assigns the image, so early paints leave the panel
            // blank.
            if (_mainInvoiceBitmap != null)
            {
                // The image is drawn at its own pixel size from the top-left corner, with no
                // scaling to the panel.
                e.Graphics.DrawImage(_mainInvoiceBitmap, 0, 0, _mainInvoiceBitmap.Width, _mainInvoiceBitmap.Height);
            }
        }

        /// <summary>
        /// 重新设置打印开始点
        /// </summary>
        public virtual void ReSetPonit()
        { }

        /// <summary>
        /// 重新计算字体大小和位置
        /// </summary>
        public virtual void ReSetFont(List<PrintInfo> list)
        { }

        /// <summary>
        /// 重设字体文本后重新计算位置
        /// </summary>
        public virtual void ReSetFontPoint(List<PrintInfo> List)
        { }

        public virtual void ReSetFontPoint(List<PrintInfo> List, PrintInfo source)
        { }

        /// <summary>
        /// 重新计算带空格的文本的元素位置
        /// </summary>
        /// <param name="List"></param>
        public virtual List<PrintInfo> ReSetFontSpacePoint(List<PrintInfo> List)
        {
            // The base version returns an empty list rather than null, so callers can enumerate it
            // without a check.
            return new List<PrintInfo>();
        }

        public virtual void btnSaveAndPrint_Click(object sender, EventArgs e)
        {             }

        public virtual void btnPrint_Click(object sender, EventArgs e)
        {               }

        /// <summary>
        /// 设置发票数据
        /// </summary>
        public virtual void SetInvoiceData()
        {           }

        public virtual void Margin_TextChanged(object sender, EventArgs e)
        {           }

        #endregion
        #region 事件

        public virtual void pd_PrintStringPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) { }
        public virtual void pd_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e) { }

        public virtual void pd_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e) { }

        #endregion

        #region 保存配置

        /// <summary>
        /// 保存打印配置
        /// </summary>
        public void SaveMarginConfig()
        {
            try
            {
                // An empty or null list writes nothing, which leaves any earlier file in place.
                string jsonconfig = JsonConvert.SerializeObject(_printerConfig);
                if (_printerConfig != null && _printerConfig.Count() != 0)
                {
                    // configPath names a file, so its parent is the folder that must exist before
                    // writing.
                    DirectoryInfo directoryInfo = Directory.GetParent(configPath);
                    string fullName = directoryInfo.FullName;
                    if (!directoryInfo.Exists)
                    {
                        Directory.CreateDirectory(Directory.GetParent(configPath).FullName);
                    }
                    // The whole file is replaced with the serialized list on each save.
                    File.WriteAllText(configPath, jsonconfig, Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and never rethrown, so callers cannot tell that the
                // save did not happen.
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "保存打印配置异常：" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>获取打印机边距配置</summary>
        public void GetMarginConfig()
        {
            try
            {
                if (File.Exists(configPath))
                {
                    using (Stream stream = new FileStream(configPath, FileMode.Open, FileAccess.ReadWrite))
                    {
                        using (StreamReader streamreader = new StreamReader(stream))
                        {
                            string jsonconfig = streamreader.ReadToEnd();
                            // An empty or unparsable file leaves the current list and text fields
                            // unchanged. A parse error ends up in the catch below.
                            if (!string.IsNullOrEmpty(jsonconfig))
                            {
                                var printerConfig = JsonConvert.DeserializeObject<List<PrinterConfig>>(jsonconfig);
                                if (printerConfig != null && printerConfig.Count() != 0)
                                {
                                    // The loaded list replaces the in-memory one entirely, so
                                    // entries added before this call are dropped.
                                    _printerConfig = printerConfig;
                                    foreach (PrinterConfig config in _printerConfig)
                                    {
                                        // The loop does not stop at the first match. If several
                                        // entries are preferred for this type, the last one in the
                                        // list supplies the printer and margins.
                                        if (config.isPreUse && config.type == ConvertUtil.ConvertInvoiceType(type))
                                        {
                                            cmbPrintNameText = config.Name;
                                            txtLeftMarginText = config.leftMargin;
                                            txtTopMarginText = config.TopMargin;
                                        }

                                    }
                                    LogManager.WriteLogEx(LOGLEVEL.INFO, "获取打印配置信息：" + jsonconfig);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "获取打印配置异常：" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// 修改打印机配置
        /// </summary>
        public void ChangeMarginConfig()
        {
            try
            {
                // A value of -1 means that no entry matches the selected printer for this type.
                int index = -1;
                // Invoice lookups match on printer name with an invoice or empty type, so untyped
                // entries count; other types also need the type to match.
                if (type == FrmPrintType.Invoice)
                {
                    index = _printerConfig.FindIndex(x => x.Name == cmbPrintNameText && (string.IsNullOrEmpty(x.type) || x.type == ConvertUtil.ConvertInvoiceType(type)));
                }
                else
                {
                    index = _printerConfig.FindIndex(x => x.Name == cmbPrintNameText && x.type == ConvertUtil.ConvertInvoiceType(type));
                }
                if (index != -1)
                {
                    txtLeftMarginText = _printerConfig[index].leftMargin;
                    txtTopMarginText = _printerConfig[index].TopMargin;
                }
                else
                {
                    // A printer with no stored entry falls back to zero margins rather than
                    // keeping the previous printer's values.
                    txtLeftMarginText = "0";
                    txtTopMarginText = "0";
                }
                // 回调
                ylAction?.Invoke(cmbPrintNameText, txtLeftMarginText, txtTopMarginText);

            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and ylAction is not called in that case.
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "修改打印配置异常：" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// 添加打印机配置
        /// </summary>
        public void AddMarginConfig()
        {
            // This changes only the in-memory list. SaveMarginConfig must be called afterwards for
            // the change to reach the file.
            try
            {
                // A null field counts as "0". The text goes through
                // ConvertUtil.ConverStringToDouble and back to a string, so the stored form is
                // whatever that value's ToString gives, not the raw input.
                string left = ConvertUtil.ConverStringToDouble(txtLeftMarginText ?? "0").ToString();
                string top = ConvertUtil.ConverStringToDouble(txtTopMarginText ?? "0").ToString();
                int index = -1;
                if (type == FrmPrintType.Invoice)
                {
                    // The preferred flag is cleared on every entry in this type's scope, which for
                    // invoices includes untyped entries. That way only the entry updated or added
                    // below stays preferred, and GetMarginConfig picks it next time.
                    _printerConfig.FindAll(x => string.IsNullOrEmpty(x.type) || !string.IsNullOrEmpty(x.type) && x.type == ConvertUtil.ConvertInvoiceType(type)).ToList().ForEach(x => { x.isPreUse = false; });
                    index = _printerConfig.FindIndex(x => x.Name == cmbPrintNameText && (string.IsNullOrEmpty(x.type) || x.type == ConvertUtil.ConvertInvoiceType(type)));
                }
                else
                {
                    // Other types clear the flag only on entries whose type matches exactly, and
                    // leave untyped entries alone.
                    _printerConfig.FindAll(x => x.type == ConvertUtil.ConvertInvoiceType(type)).ToList().ForEach(x => { x.isPreUse = false; });
                    index = _printerConfig.FindIndex(x => x.Name == cmbPrintNameText && x.type == ConvertUtil.ConvertInvoiceType(type));
                }
                if (index != -1)
                {
                    var printer = _printerConfig[index];
                    printer.leftMargin = left;
                    printer.TopMargin = top;
                    printer.isPreUse = true;
                    // An invoice match may be untyped, so the type is set here and an untyped
                    // entry is taken over as invoice.
                    printer.type = ConvertUtil.ConvertInvoiceType(type);
                }
                else
                {
                    // When no entry matches, a new preferred entry is appended for this printer
                    // and type, so each printer name can hold one entry per type.
                    var config = new PrinterConfig()
                    {
                        Name = cmbPrintNameText,
                        leftMargin = left,
                        TopMargin = top,
                        isPreUse = true,
                        type = ConvertUtil.ConvertInvoiceType(type)
                    };
                    _printerConfig.Add(config);
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "添加打印配置：" + JsonConvert.SerializeObject(config));
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "添加打印配置异常：" + ex.Message + ex.StackTrace);
            }
        }
        #endregion

        #region 统计页面使用
        /// <summary>
        /// 点击打印、保存打印，打开打印机数据接口新增调用
        /// </summary>
        /// <param name="buttonType">0:打开打印机;1:打印;2:打印并保存</param>
        public void Savelog(FrmPrintButton buttonType)
        {
            // This anonymous object is serialized as the server payload, so its property names
            // become JSON keys. Renaming one changes what the server receives.
            var param = new
            {
                leftMargin = txtLeftMarginText,
                topMargin = txtTopMarginText,
                printerName = cmbPrintNameText,
                buttonType = buttonType.ToString(),
                opentype = type.ToString(),
                fpdm = (string)model?.GetType()?.GetProperty("fpdm")?.GetValue(model),
                ezzfphm = (string)model?.GetType()?.GetProperty("eZzFpHm")?.GetValue(model),
                sfqzfphm = (string)model?.GetType()?.GetProperty("fphm")?.GetValue(model)
            };
            //同步执行，保存并打印之后会关闭窗口，异步任务可能未完成
            SapAPI.WriteLogToServer("04010026", JsonConvert.SerializeObject(param));
        }
        #endregion
    }
}
