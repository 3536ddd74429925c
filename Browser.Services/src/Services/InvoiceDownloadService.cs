using Browser.CYRERIO;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Newtonsoft.Json.Linq;

namespace Browser.Services.Services
{
    /// <summary>
    /// 发票下载服务
    /// </summary>
    public static class InvoiceDownloadService
    {
        private static CyrerioInvoiceDownloader cyrerioInvoiceDownloader;

        /// <summary>
        /// 有盘发票下载实例
        /// </summary>
        public static CyrerioInvoiceDownloader GetCyrerioInvoiceDownloader()
        {
            return cyrerioInvoiceDownloader ?? (cyrerioInvoiceDownloader = new CyrerioInvoiceDownloader());
        }
    }

    /// <summary>
    /// 有盘发票下载：用税盘的税号和证书口令登录勾选平台下载发票
    /// </summary>
    public class CyrerioInvoiceDownloader
    {
        /// <summary>
        /// 下载税盘企业的发票：isJx 为 true 下载进项发票（本企业为购方），否则下载销项发票
        /// </summary>
        public BaseResult TaxControlInvoiceDownload(TaxBox taxBox, bool isJx)
        {
            if (taxBox == null || taxBox.Nsrsbh.IsEmpty())
            {
                return CustomError.CyrerioShCheckError;
            }
            if (taxBox.Pwd.IsEmpty())
            {
                return CustomError.CyrerioKlCheckError;
            }
            JObject login = FpdkgxService.Post("/fpdkgx/login", new { nsrsbh = taxBox.Nsrsbh, mm = taxBox.Pwd }, null);
            if (login == null)
            {
                return CustomError.CyrerioDlError;
            }
            if (!FpdkgxService.Success(login))
            {
                return BaseResult.ErrorResult(CustomError.CyrerioKlMMError.Code, CustomError.CyrerioKlMMError.Msg, login["message"]?.ToString());
            }
            JObject fpxz = FpdkgxService.Post("/fpdkgx/fpxz", new { isJx }, login["data"]["token"]?.ToString());
            if (!FpdkgxService.Success(fpxz))
            {
                return BaseResult.ErrorResult(CustomError.CyrerioFpxzError.Code, CustomError.CyrerioFpxzError.Msg, fpxz?["message"]?.ToString());
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, $"有盘发票下载完成：{taxBox.Nsrsbh}，{(fpxz["data"] as JArray)?.Count}张");
            return BaseResult.SuccessResult(fpxz["data"]);
        }
    }
}
