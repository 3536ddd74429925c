/*
 * Routes customer-archive updates and test-log saves to one of two backends, chosen by the static
 * ApiForCall.Server: BFIP goes to YCApiUtil and any other value goes to SapAPI. The public
 * SaveCszsApiLog can split a batch of invoices into pages of 500. It saves each page through the
 * private two-argument overload and collects one returned id per page.
 */
using Browser.Models.ApiModels;
using Browser.Models.Models;
using Browser.SapApi;
using Browser.Utils;
using Browser.Utils.Models;
using Browser.YCApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Browser.ApiMedium
{
    /// <summary>
    /// 工信部接口
    /// </summary>
    public static class GxptApi
    {
        #region 【表：KH_KH_FWDA  客户服务档案】

        /// <summary>
        /// 【表：KH_KH_FWDA  客户服务档案】更新全电票标志
        /// </summary>
        /// <param name="khxxId">客户Id</param>
        /// <param name="IsQdptyh">全电票标志</param>
        /// <param name="user">操作用户</param>
        /// <returns></returns>
        public static BaseResult UpdateKhfwdaLabelIsQdptyh(this ApiForCall api, string khxxId, string IsQdptyh, SapUser user = null)
        {
            // The backend is chosen from the static ApiForCall.Server, not from a parameter, and
            // user reaches only the SapAPI path.
            if (ApiForCall.Server == ServerType.BFIP)
            {
                var res = YCApiUtil.UpdateQdptbz(khxxId, IsQdptyh);

                // YCApiUtil returns only a bool, so it is wrapped here: false becomes error -1 and
                // true becomes a success carrying an empty string.
                if (!res)
                {
                    return BaseResult.ErrorResult(-1, "更新全电标志失败");
                }
                return BaseResult.SuccessResult("");
            }

            return SapAPI.UpdateKhfwdaLabelIsQdptyh(khxxId, IsQdptyh, user);
        }

        #endregion

        #region 【KH_KH_FWDA  客户服务档案】

        public static BaseResult SaveCszsApiLog(this ApiForCall api, RPATaskRequest request, object data, bool isBatch = false)
        {
            if (isBatch)
            {
                List<string> uuids = new List<string>();
                RPAFPTBResult rPAFPTBResult = data as RPAFPTBResult;
                var arrayData = rPAFPTBResult.invoices.ToArray();
                if (arrayData != null)
                {
                    // Example: 1200 invoices give Ceiling(1200/500.0)=3 pages of 500, 500 and 200,
                    // so uuids gets three entries.
                    var total = rPAFPTBResult.invoices.Count();
                    var pageSize = 500;
                    var pageCount = Math.Ceiling(total / (double)pageSize);
                    for (int i = 0; i < pageCount; i++)
                    {
                        // The same rPAFPTBResult object is reused, with its invoices swapped for
                        // each page before saving; after the loop it holds only the last page.
                        rPAFPTBResult.invoices = arrayData.Skip(i * pageSize).Take(pageSize).ToList();
                        // With two arguments, overload resolution picks the private overload,
                        // which has no isBatch parameter, so this call does not recurse.
                        var res1 = api.SaveCszsApiLog(request, rPAFPTBResult);
                        // A page whose Data is not a string records an empty string, which keeps
                        // one entry per page, in page order.
                        uuids.Add(res1.Data as string != null ? res1.Data as string : "");
                    }
                }
                return BaseResult.SuccessResult(uuids);
            }
            return api.SaveCszsApiLog(request, data);
        }

        /// <summary>
        /// 保存测试中心接口日志
        /// </summary>
        /// <param name="request">任务体</param>
        /// <param name="data">响应体</param>
        /// <returns>返回result.sjUri</returns>
        private static BaseResult SaveCszsApiLog(this ApiForCall api, RPATaskRequest request, object data)
        {
            if (ApiForCall.Server == ServerType.BFIP)
            {
                return YCApiUtil.SaveCszsApiLog(request, data);
            }

            return SapAPI.SaveCszsApiLog(request, data);
        }

        #endregion
    }
}
