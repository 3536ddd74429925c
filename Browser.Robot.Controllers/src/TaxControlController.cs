/*
 * Exposes tax-control device operations as POST endpoints in a Nancy module. Most calls are
 * forwarded to the shared TaxControlPanelGroup instance; invoice download goes to a downloader
 * service and invoice extraction goes to InvoiceExtractor. Each handler that needs input binds it
 * from the request body as an int, a bool, a TaxBox or an InvoiceExtractorModel, and most handlers
 * log the request at debug level. The handler returns the BaseResult produced downstream. An
 * exception raised inside a handler is logged with its stack trace and returned as a BaseResult
 * with code -60001 and the exception message, rather than escaping to Nancy.
 */
using Nancy;
using Nancy.Extensions;
using Nancy.ModelBinding;
using System;
using Tax = Browser.TaxControl;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.Extensions;
using Browser.CYRERIO;
using Browser.TaxControl.InvoiceExtract;

namespace Browser.Robot.Controllers
{
    /// <summary>
    /// 税控操作
    /// </summary>
    public class TaxControlController:NancyModule
    {
        /// <summary>
        /// 税盘对象
        /// tax panel object
        /// </summary>
        Tax.TaxControlPanelGroup taxControlPanelGroup = Tax.TaxControlPanelGroup.Instance;


        /// <summary>
        /// Every route is a fixed POST path that uses no route parameters. Any input a handler
        /// needs is read from the request body by Bind inside that handler's try block, so a
        /// malformed body ends in the handler's catch.
        /// </summary>
        public TaxControlController()
        {
            //检查设备
            //check facility
            Post("/TaxControl/CheckDevice", p => CheckDevice());

            //打开设备
            //open device
            Post("/TaxControl/OpenDevice", p => OpenDevice());

            //切换当前税盘
            //switch tax disk
            Post("/TaxControl/SwitchTaxBox", p => SwitchTaxBox());

            //检查全部税控盘
            //check all tax control panels
            Post("/TaxControl/CheckAllTaxBoxState", p => CheckAllTaxBoxState());

            //打开开票软件
            Post("/TaxControl/OpenKPRJ", p => OpenKPRJ());



            //获取当前已连接的税控盘
            //Get the connected tax control panel
            Post("/TaxControl/CurrentTaxBox", p => CurrentTaxBox());

            //发票抄报
            //Invoice return reporting
            Post("/TaxControl/TaxCopying", p => TaxCopying());

            //清卡
            Post("/TaxControl/CleanCard", p => CleanCard());

            //下载发票
            Post("/TaxControl/InvoiceDownload", p => InvoiceDownload());

            //获取发票
            Post("/TaxControl/HXInvoiceExtractor", p => HXInvoiceExtractor());
        }

        #region 税控设备操作 + BaseResult CheckDevice()
        private BaseResult CheckDevice()
        {
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "检查设备是否在线=>");
                // Takes no input and returns the panel group's result unchanged.
                return taxControlPanelGroup.CheckDevice();
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message+ex.StackTrace);
                // Every handler in this module uses -60001 for caught exceptions, so the code
                // alone does not show which operation failed; the message and the logged stack
                // trace carry the detail.
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 税控设备操作 + BaseResult OpenDevice()
        /// <summary>
        /// 打开设备
        /// </summary>
        /// <returns></returns>
        private BaseResult OpenDevice()
        {
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "打开设备=>");
                // The panel group's OpenMyDevice does the work, and its result is passed through
                // without any change.
                return taxControlPanelGroup.OpenMyDevice();
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 切换当前税盘 + BaseResult SwitchTaxBox()
        /// <summary>
        /// 切换当前税盘
        /// </summary>
        /// <returns></returns>
        public BaseResult SwitchTaxBox()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<int>();
                // The bound int is logged before the switch call, so the requested value is
                // recorded even when the switch throws.
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "切换税盘=>" + postData.ToString());

                // The bound int is handed straight to the panel group, which decides what the
                // value selects and whether it is valid.
                return taxControlPanelGroup.SwitchTaxBox(postData);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 检测全部税盘的状态 + BaseResult CheckAllTaxBoxState()
        /// <summary>
        /// 检测全部税盘的状态
        /// </summary>
        /// <returns></returns>
        private BaseResult CheckAllTaxBoxState()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<bool>();

                // The bound flag is passed through unchanged. Unlike the other input-taking
                // handlers, this one writes no debug log of its request.
                return taxControlPanelGroup.CheckAllTaxBoxState(postData);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion


        #region 返回当前已经连接的税盘 + BaseResult CurrentTaxBox()
        /// <summary>
        /// 返回当前已经连接的税盘
        /// </summary>
        /// <returns></returns>
        private BaseResult CurrentTaxBox()
        {
            try
            {
                var result = taxControlPanelGroup.CurrentTaxBox();
                // The result is serialized after the call, so the log shows exactly what is
                // returned to the caller.
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "获取当前已连接的税盘=>" + result.ToJson());
                return result;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 打开开票软件 + BaseResult OpenKPRJ()
        /// <summary>
        /// 打开开票软件
        /// </summary>
        /// <returns></returns>
        private BaseResult OpenKPRJ()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<TaxBox>();
                // The bound TaxBox is serialized to JSON for the log before the panel group is
                // called, so the request is recorded even if opening the software fails.
                LogManager.WriteLogEx(LOGLEVEL.DEBUG,"打开开票软件=>" + postData.ToJson());

                return taxControlPanelGroup.OpenKPRJ(postData);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion


        #region 抄报 + BaseResult TaxCopying()
        /// <summary>
        /// 抄税
        /// </summary>
        /// <returns></returns>
        private BaseResult TaxCopying()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<TaxBox>();
                // The request is logged first, then the same TaxBox is passed to the panel group's
                // TaxCopying.
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "抄税=>" + postData.ToJson());

                return taxControlPanelGroup.TaxCopying(postData);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 清卡 + BaseResult CleanCard()
        /// <summary>
        /// 清卡
        /// </summary>
        /// <returns></returns>
        private BaseResult CleanCard()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<TaxBox>();
                // As in the other TaxBox handlers, the body is logged first and then passed
                // unchanged to the panel group.
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "清卡=>" + postData.ToJson());

                return taxControlPanelGroup.CleanCard(postData);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 获取抄税清卡信息 + BaseResult GetCSQKInfo()
        /// <summary>
        /// 获取抄税清卡信息
        /// </summary>
        /// <returns></returns>
        private BaseResult GetCSQKInfo()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<TaxBox>();

                // The bound TaxBox goes directly to the panel group with no debug log.
                return taxControlPanelGroup.GetCSQKInfo(postData);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion


        

        #region 开票 取发票
        /// <summary>
        /// 有盘发票下载
        /// </summary>
        /// <returns></returns>
        private BaseResult InvoiceDownload()
        {
            try
            {
                //获取前端传递来的值
                var postData = this.Bind<TaxBox>();
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "下载发票=>" + postData.ToJson());

                // The downloader is fetched from a static accessor on each request rather than
                // held in a field, and the accessor can return null.
                Services.Services.CyrerioInvoiceDownloader service = Services.Services.InvoiceDownloadService.GetCyrerioInvoiceDownloader();
                if(service == null)
                {
                    // A missing downloader is reported with the same -60001 code as an exception,
                    // using a fixed message in place of an exception message. When the downloader
                    // exists, the bound TaxBox is passed to it with false as the second argument.
                    return new BaseResult() { Code = -60001, Msg = "有盘发票下载实例未创建，无法下载" };
                }

                //执行下载
                return service.TaxControlInvoiceDownload(postData, false);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion

        #region 发票提取
        /// <summary>
        /// 发票提取
        /// </summary>
        /// <returns></returns>
        private BaseResult HXInvoiceExtractor()
        {
            try
            {
                // Binding happens inside the call argument, so a failed bind is caught by the
                // catch below. Nothing is logged before extraction.
                return InvoiceExtractor.HXInvoiceExtractor(this.Bind<InvoiceExtractorModel>());
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult() { Code = -60001, Msg = ex.Message };
            }
        }
        #endregion
    }
}
