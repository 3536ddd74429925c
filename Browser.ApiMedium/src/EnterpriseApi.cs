using Browser.Models.ApiModels;
using Browser.Utils.Models;
using Browser.SapApi;
using Newtonsoft.Json.Linq;
using Browser.Utils.Extensions;
using Browser.Models.Models;
using Browser.YCApi;
using Newtonsoft.Json;
using Browser.OpenApi;

namespace Browser.ApiMedium
{
    /// <summary>
    /// 对外接口
    /// </summary>
    public static class EnterpriseApi
    {
        #region 【表：KH_DSF_SJ_SFZH_BAK  代收费账户】

        /// <summary>
        /// 【表：KH_DSF_SJ_SFZH_BAK  代收费账户】保存用户代收费明细
        /// </summary>
        /// <param name="khKhxxId"></param>
        /// <param name="khDsfXtzh"></param>
        /// <param name="fpdkAreaType"></param>
        /// <returns></returns>
        public static bool Savedsfzh(this ApiForCall api, string khKhxxId, KhDsfXtzh khDsfXtzh, FpdkAreaType fpdkAreaType, ServerType serverType = ServerType.CYRORIA)
        {
            // Only BFIP is forwarded. Every other server type, including the CYRORIA default,
            // returns false without making any call, so callers must pass BFIP explicitly to save
            // anything.
            if (serverType == ServerType.BFIP)
            {
                return YCApiUtil.Savedsfzh(khKhxxId, khDsfXtzh, fpdkAreaType);
            }

            // Here false means this server type is not handled, which callers cannot tell apart
            // from a failed save on BFIP.
            return false;
        }

        #endregion

        #region ApiCookie

        /// <summary>
        /// 查询ApiCookie
        /// </summary>
        /// <param name="uniqueNo"></param>
        /// <returns></returns>
        public static string ApiCookieFind(this ApiForCall api, string uniqueNo, ServerType serverType = ServerType.CYRORIA)
        {
            // The OPEN service returns a JSON object and only its "cookies" field is handed back.
            // A null response or a missing field yields null rather than throwing.
            if (serverType == ServerType.OPEN)
            {
                var json = OpenApiManager.FindDzswjCookies(uniqueNo);
                return json?["cookies"]?.ToStr();
            }

            // Every non-OPEN server type, including the default, reads from SAP, which returns the
            // cookie string directly.
            return SapAPI.FindDzswjCookies(uniqueNo);
        }

        /// <summary>
        /// 保存ApiCookie
        /// </summary>
        /// <param name="uniqueNo">唯一号</param>
        /// <param name="cookies">cookies字符串</param>
        /// <param name="areaCode">地区编码</param>
        /// <param name="xhzt">1：内部设备 2：外部设备</param>
        /// <param name="khid">客户Id</param>
        /// <param name="dlzt">登录状态</param>
        public static void ApiCookieSave(this ApiForCall api, string uniqueNo, string cookies, string areaCode, string xhzt, string khid,
            string dlzt, ServerType serverType = ServerType.CYRORIA)
        {
            // The two backends take different arguments. OPEN uses areaCode plus a fixed 30 and
            // ignores khid and dlzt. SAP uses khid and dlzt and ignores areaCode. xhzt goes to
            // both.
            if (serverType == ServerType.OPEN)
            {
                OpenApiManager.SaveDzswjCookies(uniqueNo, cookies, areaCode, xhzt, 30);
                // Return early so the cookies are not also written to SAP.
                return;
            }

            SapAPI.SaveDzswjCookies(uniqueNo, cookies, khid, dlzt, xhzt);
        }

        #endregion

        #region 阶段二登录
        /// <summary>
        /// 查询阶段2登录状态缓存
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public static BaseResult GetLoginStatusCache(this ApiForCall api, string areaCode, string uuid, string khId = null, ServerType serverType = ServerType.CYRORIA)
        {
            // serverType is accepted but not read, so the cache is always read from SAP. khId may
            // be null and is passed on unchanged.
            return SapAPI.GetLoginStatusCache(areaCode, uuid, khId);
        }

        /// <summary>
        /// 设置阶段2登录状态缓存
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="cookieStr"></param>
        /// <param name="localStorageStr"></param>
        /// <returns></returns>
        public static BaseResult SetLoginStatusCache(this ApiForCall api, string areaCode, string uuid, string cookieStr, string localStorageStr,
            ServerType serverType = ServerType.CYRORIA)
        {
            // As on the read side, serverType is ignored and the write always goes to SAP.
            return SapAPI.SetLoginStatusCache(areaCode, uuid, cookieStr, localStorageStr);
        }


        /// <summary>
        /// 验证短信登录
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="area"></param>
        /// <param name="appType"></param>
        /// <returns></returns>
        public static BaseResult CheckSmsLogin(this ApiForCall api, string phone, string area = "", string appType = "",
            ServerType serverType = ServerType.CYRORIA)
        {
            // OPEN goes to the open platform. Every other server type, including the default, goes
            // to SAP with the same three arguments.
            if (serverType == ServerType.OPEN)
            {
                return OpenApiManager.CheckSmsLogin(phone, area, appType);
            }

            return SapAPI.CheckSmsLogin(phone, area, appType);
        }

        /// <summary>
        /// 获取登录短信
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="area"></param>
        /// <param name="appType"></param>
        /// <param name="searchTime"></param>
        /// <returns></returns>
        public static BaseResult GetSjVcode(this ApiForCall api, string phone, string searchTime, string area = "", string appType = "",
            ServerType serverType = ServerType.CYRORIA)
        {
            // searchTime comes before the optional area and appType in both calls. The routing
            // rule is the same as in CheckSmsLogin.
            if (serverType == ServerType.OPEN)
            {
                return OpenApiManager.GetSjVcode(phone, searchTime, area, appType);
            }

            return SapAPI.GetSjVcode(phone, searchTime, area, appType);
        }

        #endregion

        #region 【KH_CZSZWWDLZH】阶段2登录 扫码登录
        /// <summary>
        /// 是否配置云手机
        /// </summary>
        /// <param name="khKhxxId">客户Id</param>
        /// <returns></returns>
        public static BaseResult HasConfigCloudPhone(this ApiForCall api, string khKhxxId, ServerType serverType = ServerType.CYRORIA)
        {
            // serverType is ignored here and in the cloud-phone calls that follow, and they always
            // go to SAP.
            return SapAPI.HasConfigCloudPhone(khKhxxId);
        }

        /// <summary>
        /// 判断客户ID是否有云手机登录渠道
        /// </summary>
        /// <param name="api"></param>
        /// <param name="khKhxxId"></param>
        /// <param name="type">1：浏览器插件</param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static BaseResult HasConfigCloudPhonePermission(this ApiForCall api, string khKhxxId, string type = "1",
            ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.HasConfigCloudPhonePermission(khKhxxId, type);
        }

        /// <summary>
        /// 判断客户ID是否有云手机登录渠道
        /// </summary>
        /// <param name="api"></param>
        /// <param name="khKhxxId"></param>
        /// <param name="xtlx">1：蚂上办</param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static BaseResult HasConfigCloudPhonePermissionNew(this ApiForCall api, string khKhxxId, string xtlx,
            ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.HasConfigCloudPhonePermissionNew(khKhxxId, xtlx);
        }

        /// <summary>
        /// 查询对应系统的登录方式
        /// </summary>
        /// <param name="khKhxxId"></param>
        /// <param name="xtlx"></param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static BaseResult QueryDllxByXtlxCode(this ApiForCall api, string khKhxxId, string xtlx,
            ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.QueryDllxByXtlxCode(khKhxxId, xtlx);
        }

        /// <summary>
        /// 根据账号获取扫码登录参数
        /// </summary>
        /// <param name="accountNo">账号</param>
        /// <returns></returns>
        public static BaseResult FindSmsScanInfoByAccountNo(this ApiForCall api, string accountNo, ServerType serverType = ServerType.CYRORIA)
        {
            // The SAP result is wrapped as a success whatever it contains, so an unknown account
            // does not show up as an error status. Callers have to check the data.
            return BaseResult.SuccessResult(SapAPI.FindSmsScanInfoByAccountNo(accountNo));
        }

        /// <summary>
        /// 根据账号获取扫码登录参数
        /// </summary>
        /// <param name="accountNo">账号</param>
        /// <param name="dlfs">登录方式</param>
        /// <returns></returns>
        public static BaseResult FindSmsScanInfoByAccountNoNew(this ApiForCall api, string accountNo, string dlfs, ServerType serverType = ServerType.CYRORIA)
        {
            // This uses the same wrapping as above. The outcome is always a success result, and
            // the dlfs-specific lookup result sits in its data.
            return BaseResult.SuccessResult(SapAPI.FindSmsScanInfoByAccountNoNew(accountNo, dlfs));
        }

        /// <summary>
        /// 更新扫码状态
        /// </summary>
        /// <param name="accountNo">账号</param>
        /// <param name="result">扫码结果 </param>
        /// <returns></returns>
        public static BaseResult UpdateYzStatusByDlfs(this ApiForCall api, string accountNo, string dlfs, string status, string result,
            ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.UpdateYzStatusByDlfs(accountNo, dlfs, status, result);
        }


        /// <summary>
        /// 获取快瑞赛支持的业务类型
        /// </summary>
        /// <param name="area">地区</param>
        /// <returns></returns>
        public static BaseResult GetKrsSupportOps(this ApiForCall api, string area, ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.GetKrsSupportOps(area);
        }


        /// <summary>
        /// 获取云手机任务相关信息
        /// </summary>
        /// <param name="taskId">任务Id</param>
        /// <returns></returns>
        public static BaseResult Querytaskstatus(this ApiForCall api, string taskId, ServerType serverType = ServerType.CYRORIA)
        {
            // Task status is also wrapped as a success, so an unknown or failed task must be
            // detected from the returned data.
            return BaseResult.SuccessResult(SapAPI.Querytaskstatus(taskId));
        }

        /// <summary>
        /// 生成云手机扫码任务
        /// </summary>
        /// <param name="khKhxxId">客户ID</param>
        /// <param name="accountNo">扫码要求操作名称加账号</param>
        /// <returns></returns>
        public static BaseResult GenerateLoginScanTask(this ApiForCall api, string khKhxxId, string accountNo,
            ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.GenerateLoginScanTask(khKhxxId, accountNo);
        }

        /// <summary>
        /// 生成云手机扫码任务
        /// </summary>
        /// <param name="khKhxxId">客户ID</param>
        /// <param name="accountNo">扫码要求操作名称加账号</param>
        /// <returns></returns>
        public static BaseResult GenerateLoginScanTaskNew(this ApiForCall api, string khKhxxId, string accountNo, string dlfs,
            ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.GenerateLoginScanTaskNew(khKhxxId, accountNo, dlfs);
        }

        /// <summary>
        /// 创建实名认证任务
        /// </summary>
        /// <param name="khKhxxId">客户Id</param>
        /// <param name="multiChannelLoginUuid">四川接口返回的认证Id</param>
        /// <param name="xtlxCode">系统类型编码</param>
        /// <param name="dllx">登录类型</param>
        /// <returns></returns>
        public static BaseResult GenerateTpassTask(this ApiForCall api, string khKhxxId, string multiChannelLoginUuid, string xtlxCode, string dllx = null,
            ServerType serverType = ServerType.CYRORIA)
        {
            // dllx defaults to null and is forwarded as is.
            return SapAPI.GenerateTpassTask(khKhxxId, multiChannelLoginUuid, xtlxCode, dllx);
        }

        /// <summary>
        /// 停止任务
        /// </summary>
        /// <param name="sbTaskId">任务Id</param>
        /// <returns></returns>
        public static BaseResult StopTaskBysbTaskId(this ApiForCall api, string sbTaskId, ServerType serverType = ServerType.CYRORIA)
        {
            return SapAPI.StopTaskBysbTaskId(sbTaskId);
        }
        #region 四川实名认证方式2

        /// <summary>
        /// 更新实名认证二维码信息
        /// </summary>
        /// <param name="accountNo"></param>
        /// <param name="ewmId"></param>
        /// <returns></returns>
        public static BaseResult UpdateEwmInfo(this ApiForCall api, string accountNo, string ewmId, ServerType serverType = ServerType.CYRORIA)
        {
            // The SAP call reports only true or false. False becomes the SAPAPI_Fail code with a
            // fixed cloud-phone scan-login failure message, and true becomes the shared success
            // result.
            var b = SapAPI.UpdateEwmInfo(accountNo, ewmId);
            if (!b)
            {
                return BaseResult.ErrorResult(CustomError.SAPAPI_Fail.Code, "云手机扫码登录失败");
            }
            return CustomError.Success;
        }

        /// <summary>
        /// 更新实名认证二维码信息
        /// </summary>
        /// <param name="accountNo"></param>
        /// <param name="ewmId"></param>
        /// <param name="dlfs"></param>
        /// <returns></returns>
        public static BaseResult UpdateEwmInfoNew(this ApiForCall api, string accountNo, string ewmId, string dlfs, ServerType serverType = ServerType.CYRORIA)
        {
            // This uses the same mapping as UpdateEwmInfo, with dlfs passed through.
            var b = SapAPI.UpdateEwmInfoNew(accountNo, ewmId, dlfs);
            if (!b)
            {
                return BaseResult.ErrorResult(CustomError.SAPAPI_Fail.Code, "云手机扫码登录失败");
            }
            return CustomError.Success;
        }


        #endregion
        #region 新开放查询
        /// <summary>
        /// 一键登录-取cookieV2新增账号类型“01”-法人账号、02”-财务负责人账号、“03”-办税员账号
        /// </summary>
        /// <param name="api"></param>
        /// <param name="reqid">请求id固定末尾为随机15位:公司简称+请求业务系统编码+日期时间跨系统唯一</param>
        /// <param name="nsrsbh">纳税人识别号，公司的nsrsbh</param>
        /// <param name="mobile">办税人员手机号，该账号由股东/办税员/财务负责人维护工商管理局</param>
        /// <param name="password">服务密码</param>
        /// <param name="dqbm">地区编码</param>
        /// <param name="qhnsrsbh">切换方纳税人识别号14位，与nsrsbh不同则表示是企信切换，可实现企信内切换全渠道</param>
        /// <param name="jump_url_type">跳转链接类型：1-个人代开 3-双联 13-第三方平台</param>
        /// <param name="step_name"> 是  创设成功后默认001；001登录，002操作</param>
        /// <param name="related_type">关联账户登录方式类型 01”-法人账号、02”-财务负责人账号、03”-办税员账号</param>
        /// <param name="reloginflag">重登标志，如果设置为Y,强制重新获取cookie信息</param>
        /// <param name="get_jump_url">是否获取跳转链接，Y/N，注意该值取Y时-jump_url_type设置为"3",反之不设置</param>
        /// <returns></returns>
        public static BaseResult OnekeyCertLogin(this ApiForCall api, string reqid, string nsrsbh, string mobile, string password, string dqbm, string qhnsrsbh,
            string jump_url_type, string step_name = null, string related_type = null, string reloginflag = null, string get_jump_url = null, string relatedTypeChange = null, ServerType serverType = ServerType.OPEN)
        {
            // These open-platform calls default serverType to OPEN but never read it, so they
            // always go to OpenApiManager. relatedTypeChange is forwarded last, after
            // get_jump_url, even though it is not listed in the parameter docs.
            return OpenApiManager.OnekeyCertLogin(reqid, nsrsbh, mobile, password, dqbm, qhnsrsbh,
            jump_url_type, step_name, related_type, reloginflag, get_jump_url, relatedTypeChange);
        }

        /// <summary>
        /// 删除搜藏的办税员与公司对应cookie缓存信息
        /// </summary>
        /// <param name="api"></param>
        /// <param name="reqid"></param>
        /// <param name="nsrsbh"></param>
        /// <param name="mobile">办税人员手机号，该账号由股东/办税员/财务负责人维护工商管理局</param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static BaseResult DeleteShareCookie(this ApiForCall api, string reqid, string nsrsbh, string mobile, ServerType serverType = ServerType.OPEN)
        {
            // Only reqid, nsrsbh and mobile identify the cached cookie to delete, and serverType
            // is ignored.
            return OpenApiManager.DeleteShareCookie(reqid, nsrsbh, mobile);
        }

        /// <summary>
        /// 尝试一键登录(吉林专用）       
        /// </summary>
        /// <param name="api"></param>
        /// <param name="reqid">请求唯一编码：30位，公司简称+请求业务系统编码+日期时间跨系统唯一</param>
        /// <param name="nsrsbh"></param>
        /// <param name="mobile">办税人员手机号，该账号由股东/办税员/财务负责人维护工商管理局</param>
        /// <param name="password">服务密码</param>
        /// <param name="dqbm">地区编码</param>
        /// <param name="sms_code">短效码，没有值则不传</param>
        /// <param name="related_type">关联账户登录方式类型</param>
        /// <param name="cookie_type"> cookie类型0：吉登录cookie，注意只在吉林接口使用</param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static BaseResult TryQuickLogin(this ApiForCall api, string reqid, string nsrsbh, string mobile, string password, string dqbm,
            string sms_code = null, string related_type = null, string cookie_type = "0", ServerType serverType = ServerType.OPEN)
        {
            // cookie_type defaults to "0". sms_code and related_type are forwarded as null when
            // omitted.
            return OpenApiManager.TryQuickLogin(reqid, nsrsbh, mobile, password, dqbm, sms_code, related_type, cookie_type);
        }

        /// <summary>
        /// 一键登录(吉林专用）
        /// </summary>
        /// <param name="api"></param>
        /// <param name="reqid">请求唯一编码：30位，公司简称+请求业务系统编码+日期时间跨系统唯一</param>
        /// <param name="nsrsbh"></param>
        /// <param name="mobile">办税人员手机号，该账号由股东/办税员/财务负责人维护工商管理局</param>
        /// <param name="password">服务密码</param>
        /// <param name="dqbm">地区编码</param>
        /// <param name="sms_code">短效码，没有值则不传</param>
        /// <param name="related_type">关联账户登录方式类型</param>
        /// <param name="cookie_type"> cookie类型0：吉登录cookie，注意只在吉林接口使用</param>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public static BaseResult QuickLogin(this ApiForCall api, string reqid, string nsrsbh, string mobile, string password, string dqbm,
            string sms_code = null, string related_type = null, string cookie_type = "0", ServerType serverType = ServerType.OPEN)
        {
            // This takes the same arguments and defaults as TryQuickLogin but calls
            // OpenApiManager.QuickLogin instead.
            return OpenApiManager.QuickLogin(reqid, nsrsbh, mobile, password, dqbm, sms_code, related_type, cookie_type);
        }
        #endregion

        #endregion



    }
}
