/*
 * Holds the catalogue of result codes and messages returned to callers. Success carries code 0 and
 * every error a negative code, in bands by area: -1xxx general, -3xxx site login, -4xxx scripted
 * login, -5xxx API calls, -6xxx check login, -7xxx full-digital platform, -9xxx and -900xx check
 * and certify, -10xxx and -20xxx disk download, -600xx control service. Several entries share a
 * code and differ only in message, so telling those cases apart requires comparing Msg as well as
 * Code.
 */
namespace Browser.Utils.Models
{
    /// <summary>
    /// Success is a property, so each read builds a fresh object with code 0 and OK. Every error
    /// member is a static field created once and shared by all callers, and fields not marked
    /// readonly can even be reassigned by any code.
    /// </summary>
    public static class CustomError
    {
        // 统一返回格式，可返回范型
        public static BaseResult Success => new()
        {
            Code = 0,
            Msg = "OK"
        };

        // 错误格式
        // 从-1001开始
        // 依据节点计算

        #region 通用
        /// <summary>
        /// 系统繁忙
        /// </summary>
        public static BaseResult SystemBusy = new()
        {
            Code = -1001,
            Msg = "任务执行中，请稍后再试"
        };

        /// <summary>
        /// 数据解析异常
        /// </summary>
        public static BaseResult Exception = new()
        {
            Code = -1002,
            Msg = "数据解析异常"
        };

        /// <summary>
        /// 缺少参数
        /// </summary>
        public static BaseResult MissingParameter = new()
        {
            Code = -1003,
            Msg = "缺少必选参数"
        };

        /// <summary>
        /// 参数绑定异常
        /// </summary>
        public static BaseResult ParameterBind = new()
        {
            Code = -1004,
            Msg = "参数绑定异常"
        };

        /// <summary>
        /// IE浏览器版本过低
        /// </summary>
        public static BaseResult IE_VersionLow = new()
        {
            Code = -1005,
            Msg = "勾选功能需IE浏览器支持，请更新至IE10及上后，刷新页面后，再重新操作"
        };

        /// <summary>
        /// 系统异常
        /// </summary>
        public static BaseResult Sys_Exception = new()
        {
            Code = -1006,
            Msg = "程序执行异常"
        };

        /// <summary>
        /// 未安装财税浏览器
        /// </summary>
        public static BaseResult Browser_Exception = new()
        {
            Code = -1007,
            Msg = "未安装财税浏览器"
        };

        /// <summary>
        /// 一键跳转登录电子税务局 - 不支持Windows XP系统下使用递归方式查找元素
        /// </summary>
        public static BaseResult Browser_Unsupport_XP_OS_Exception = new()
        {
            Code = -1008,
            Msg = "当前为在Windows XP系统下操作，暂不支持一键跳转电子税务局，带来不便敬请谅解！"
        };

        /// <summary>
        /// 电局异地账号被锁定
        /// </summary>
        public static BaseResult MultiTerminalSingleLogin_Locked = new()
        {
            Code = -1009,
            Msg = "登录失败，其他端已登录使用该账号，当前登录任务取消。"
        };

        /// <summary>
        /// -1099 stands apart from the consecutive -1001 to -1009 run, so a check written for that
        /// run alone misses it.
        /// </summary>
        public static BaseResult NotImplemented = new()
        {
            Code = -1099,
            Msg = "功能未实现"
        };
        #endregion

        #region  电子税务局登录
        /// <summary>
        /// 电子税务局登录异常 
        /// </summary>
        public static BaseResult ThirdParty_ResultError = new()
        {
            Code = -3000,
            Msg = "电子税务局登录异常"
        };

        /// <summary>
        /// Uses -3000 like ThirdParty_ResultError and differs only by a trailing full-width
        /// exclamation mark, so only the message text separates the two.
        /// </summary>
        public static BaseResult ThirdParty_ResultError2= new()
        {
            Code = -3000,
            Msg = "电子税务局登录异常！"
        };

        /// <summary>
        /// Also -3000; only the message says that the scripted login path failed.
        /// </summary>
        public static BaseResult ThirdParty_ResultError3 = new()
        {
            Code = -3000,
            Msg = "RPA电子税务局登录异常！"
        };
        /// <summary>
        /// A fourth -3000 entry, whose message ties the failure to invoice download and asks for a
        /// browser upgrade before retrying.
        /// </summary>
        public static BaseResult ThirdParty_ResultError4 = new()
        {
            Code = -3000,
            Msg = "发票下载业务,RPA电子税务局登录出现异常！请更新至IE11后，再重新操作"
        };

        /// <summary>
        /// A fifth -3000 entry, worded like the one above but naming the check-and-certify flow
        /// instead of invoice download.
        /// </summary>
        public static BaseResult ThirdParty_ResultError5 = new()
        {
            Code = -3000,
            Msg = "勾选认证业务,RPA电子税务局登录出现异常！请更新至IE11后，再重新操作"
        };

        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        public static BaseResult LoginSite_AccError = new()
        {
            Code = -3002,
            Msg = "用户名或密码错误"
        };

        /// <summary>
        /// 其他登录错误 
        /// </summary>
        public static BaseResult LoginSite_OtherError = new()
        {
            Code = -3003,
            Msg = "其他登录错误"
        };

        /// <summary>
        /// 实名制密码错误
        /// </summary>
        public static BaseResult LoginSite_SmAccError = new()
        {
            Code = -3004,
            Msg = "实名制密码错误"
        };

        /// <summary>
        /// 验证码错误
        /// </summary>
        public static BaseResult LoginSite_VerificationCodeError = new()
        {
            Code = -3005,
            Msg = "验证码错误"
        };

        /// <summary>
        /// 登录信息错误
        /// </summary>
        public static BaseResult LoginSite_InfoError = new()
        {
            Code = -3006,
            Msg = "登录信息错误"
        };

        /// <summary>
        /// SATP提示错误
        /// </summary>
        public static BaseResult LoginSite_CyroriaError = new()
        {
            Code = -3007,
            Msg = "SATP提示错误"
        };

        /// <summary>
        /// 异常出现
        /// </summary>
        public static BaseResult LoginSite_Exception = new()
        {
            Code = -3009,
            Msg = "异常出现"
        };

        /// <summary>
        /// 已登录状态,其他登录错误
        /// </summary>
        public static BaseResult LoginSite_OtherError2 = new()
        {
            Code = -3010,
            Msg = "已登录状态,其他登录错误"
        };

        /// <summary>
        /// 金财接口登录失败
        /// </summary>
        public static BaseResult LoginSite_JcError = new()
        {
            Code = -3011,
            Msg = "金财接口登录失败"
        };

        /// <summary>
        /// 导航电局登录页失败
        /// </summary>
        public static BaseResult LoginSite_NavError = new()
        {
            Code = -3012,
            Msg = "导航税局登录页失败，请检查网络后重试"
        };

        /// <summary>
        /// -30001 has five digits, so a range test such as -3999 to -3000 misses it, and also
        /// misses LoginSite_Resources_Error at -30005 below.
        /// </summary>
        public static BaseResult LoginSite_AccEmpty = new()
        {
            Code = -30001,
            Msg = "用户信息不能为空"
        };

        /// <summary>
        /// 资源错误
        /// </summary>
        public static BaseResult LoginSite_Resources_Error = new()
        {
            Code = -30005,
            Msg = "资源错误"
        };
        #endregion

        #region RPA登录
        /// <summary>
        /// RPA页面访问超时
        /// </summary>
        public static BaseResult RPA_NavPage_Timeout = new()
        {
            Code = -4001,
            Msg = "RPA导航页面超时，请稍后再试"
        };

        /// <summary>
        /// RPA登录失败
        /// </summary>
        public static BaseResult RPA_LoginError = new()
        {
            Code = -4002,
            Msg = "RPA登录失败，请稍后再试"
        };

        /// <summary>
        /// RPA登录异常
        /// </summary>
        public static BaseResult RPA_LoginException = new()
        {
            Code = -4003,
            Msg = "RPA登录异常，请稍后再试"
        };

        /// <summary>
        /// 脚本执行失败
        /// </summary>
        public static BaseResult Script_Error = new()
        {
            Code = -4004,
            Msg = "RPA脚本执行失败，请稍后再试"
        };

        /// <summary>
        /// 脚本执行无数据
        /// </summary>
        public static BaseResult Script_ResultError = new()
        {
            Code = -4005,
            Msg = "RPA数据获取失败，请稍后再试"
        };
        #endregion

        #region API
        /// <summary>
        /// 回写数据异常
        /// </summary>
        public static BaseResult SAPAPI_BackResult = new()
        {
            Code = -5001,
            Msg = "SATPAPI回写数据失败"
        };

        /// <summary>
        /// SAPAPI调用异常
        /// </summary>
        public static BaseResult SAPAPI_Exception = new()
        {
            Code = -5002,
            Msg = "SATPAPI调用异常"
        };

        /// <summary>
        /// SAPAPI调用失败
        /// </summary>
        public static BaseResult SAPAPI_Fail = new()
        {
            Code = -5003,
            Msg = "SATPAPI调用失败"
        };

        /// <summary>
        /// 回写数据异常
        /// </summary>
        public static BaseResult OPENAPI_BackResult = new()
        {
            Code = -5004,
            Msg = "OPENAPI回写数据失败"
        };

        /// <summary>
        /// OPENAPI调用异常
        /// </summary>
        public static BaseResult OPENAPI_Exception = new()
        {
            Code = -5005,
            Msg = "OPENAPI调用异常"
        };

        /// <summary>
        /// OPENAPI调用失败
        /// </summary>
        public static BaseResult OPENAPI_Fail = new()
        {
            Code = -5006,
            Msg = "OPENAPI调用失败"
        };
        #endregion

        #region 勾选登录
        /// <summary>
        /// 表示税号没在税盘注册
        /// </summary>
        public static readonly BaseResult GTS_UnRegister = new()
        {
            Code = -6001,
            Msg = "该客户暂不支持自动登录，请手工填写信息后登录"
        };

        /// <summary>
        /// 旧逻辑中的免验证登录失败
        /// </summary>
        public static readonly BaseResult GTS_LoginFailed_Old = new()
        {
            Code = -6002,
            Msg = "免验证登录失败，请稍后重试"
        };

        /// <summary>
        /// 验证码类型/操作员密码登录失败
        /// </summary>
        public static readonly BaseResult GTS_LoginFailed = new()
        {
            Code = -6002,
            Msg = "登录失败，请手工填写信息后登录"
        };

        /// <summary>
        /// -6003 covers a customer who is uncertified or has started no task this month; the
        /// message asks for information collection first.
        /// </summary>
        public static readonly BaseResult GTS_UnAuthorized = new()
        {
            Code = -6003,
            Msg = "该客户未认证或本月未在财税业务平台发起过任务，请发起税务信息采集后再次登录",
        };

        /// <summary>
        /// -6004 asks for an information-collection task before retrying. GTS_LoginFailed and
        /// GTS_LoginFailed_Old above both use -6002, so only their messages differ.
        /// </summary>
        public static readonly BaseResult GTS_NoTaskDone = new()
        {
            Code = -6004,
            Msg = "登录失败，请发起税务信息采集后再操作（如未认证，请先认证）",
        };

        #endregion

        #region 全电登录
        /// <summary>
        /// -7001 opens the full-digital band. Its message matches SK_Exception, but that entry's
        /// code -60001 still tells them apart.
        /// </summary>
        public static readonly BaseResult QD_Exception = new()
        {
            Code = -7001,
            Msg = "未知异常"
        };

        /// <summary>
        /// -7002 reports a failed query on the full-digital platform.
        /// </summary>
        public static readonly BaseResult QD_QueryFail = new()
        {
            Code = -7002,
            Msg = "查询失败",
        };

        /// <summary>
        /// -7003 reports a navigation timeout on the full-digital platform, kept separate from the
        /// -4001 timeout of the scripted login.
        /// </summary>
        public static readonly BaseResult QD_NavPage_Timeout = new()
        {
            Code = -7003,
            Msg = "全电平台导航页面超时，请稍后再试",
        };

        /// <summary>
        /// -7004: the 1000-invoice limit exists only in the message text; nothing in this class
        /// counts invoices.
        /// </summary>
        public static readonly BaseResult QD_QueryFailOver = new()
        {
            Code = -7004,
            Msg = "查询发票超过1000条，系统暂不支持，请通过excel导入等其他方式同步数据",
        };

        /// <summary>
        /// -7005 is also used by QDKP_Exception below, so only Msg separates a navigation timeout
        /// from a program error.
        /// </summary>
        public static readonly BaseResult QDKP_NavPage_Timeout = new()
        {
            Code = -7005,
            Msg = "全电开票平台导航页面超时，请稍后再试",
        };

        /// <summary>
        /// 全电开票程序异常
        /// </summary>
        public static readonly BaseResult QDKP_Exception = new()
        {
            Code = -7005,
            Msg = "全电开票程序异常",
        };

        /// <summary>
        /// 无权操作税务数字账户
        /// </summary>
        public static readonly BaseResult QD_NoQdkh = new()
        {
            Code = -7006,
            Msg = "无权操作税务数字账户",
        };

        /// <summary>
        /// 发票量超5000条，导出失败
        /// </summary>
        public static readonly BaseResult QD_QueryFailOver1 = new()
        {
            Code = -7007,
            Msg = "发票量超5000条，导出失败",
        };
        #endregion

        #region 电子税务局登录
        /// <summary>
        /// 表示该区域不支持电局发票下载
        /// </summary>
        public static BaseResult DjXz_WpTaskError = new()
        {
            Code = -8001,
            Msg = "非无盘区域，电局发票下载任务结束。"
        };
        #endregion

        #region 登录
        /// <summary>
        /// 表示账号与企业不绑定
        /// </summary>
        public static BaseResult ETax_NoHasQYError = new()
        {
            Code = -9001,
            Msg = "登录失败，电子税局账号未绑定企业。"
        };

        /// <summary>
        /// -9901 sits in the login region but numerically joins the -99xx entries of the
        /// check-and-certify region that follows.
        /// </summary>
        public static BaseResult ETax_NoBindQYError = new()
        {
            Code = -9901,
            Msg = "非实名帐号登录方式已停止使用，请通过实名个人账号进行登录，谢谢！"
        };
        #endregion

        #region 勾选与认证
        // 勾选服务(-9000)
        /// <summary>
        /// 证书口令与最近一次错误口令相同
        /// </summary>
        public static BaseResult GX_CertErrorNotUpdate = new()
        {
            Code = -9902,
            Msg = "当前证书口令和最近一次错误口令相同，本次任务不执行",
        };
        /// <summary>
        /// 证书口令未维护
        /// </summary>
        public static BaseResult SAP_CertIsEmpty = new()
        {
            Code = -9903,
            Msg = "证书口令未在SATP维护",
        };

        /// <summary>
        /// -9904 for a failed certificate passphrase check. It sits between -9903, a passphrase
        /// that was never maintained, and -9905, an account not bound to the company.
        /// </summary>
        public static BaseResult SAP_CertError = new()
        {
            Code = -9904,
            Msg = "证书口令验证失败",
        };

        /// <summary>
        /// 账号未与企业绑定
        /// </summary>
        public static BaseResult ETax_NoBindTheQYError = new()
        {
            Code = -9905,
            Msg = "您当前账号未与该企业绑定，请先进行企业授权申请绑定",
        };

        /// <summary>
        /// -9906: the taxpayer qualification code came back empty, and the message directs the user
        /// to the tax authority.
        /// </summary>
        public static BaseResult ETax_NsrZGEmpty = new()
        {
            Code = -9906,
            Msg = "系统获取到您的纳税人资格代码为空，请联系主管税务机关在征管系统进行核实或维护相关档案信息！",
        };

        /// <summary>
        /// 身份认证失败
        /// </summary>
        public static BaseResult ETax_SfrzErr = new()
        {
            Code = -9907,
            Msg = "【税务数字证书系统】返回信息为：身份认证失败",
        };

        /// <summary>
        /// 表示税控盘登录失败
        /// </summary>
        public static BaseResult ETax_CyrerioLoginErr = new()
        {
            Code = -9908,
            Msg = "税控盘登录失败",
        };


        /// <summary>
        /// 无可操作的发票数据
        /// </summary>
        public static BaseResult GX_NoOptionFpData = new()
        {
            Code = -9002,
            Msg = "无可操作的发票数据",
        };

        /// <summary>
        /// -9003 means no record met the conditions. The short codes in this region are declared
        /// out of numeric order: -9002, -9003, -9004, -9009, -9006, -9005, -9007, -9008.
        /// </summary>
        public static BaseResult GX_NoData = new()
        {
            Code = -9003,
            Msg = "没有符合条件的记录",
        };

        /// <summary>
        /// -9004: the period's check statistics are complete and checking stays locked until those
        /// statistics are revoked.
        /// </summary>
        public static BaseResult GX_YGXTJ = new()
        {
            Code = -9004,
            Msg = "您已完成当期勾选发票的统计，当期发票勾选已被锁定；若您需在当期继续勾选发票，请前往“抵扣勾选统计”功能进行“撤销统计”。",
        };

        /// <summary>
        /// -9009 means the task is still under review.
        /// </summary>
        public static BaseResult GX_SWSHZ = new()
        {
            Code = -9009,
            Msg = "任务正在审核中",
        };

        /// <summary>
        /// -9006 for a failed request to the tax site.
        /// </summary>
        public static BaseResult GX_RequestError = new()
        {
            Code = -9006,
            Msg = "电子税务局请求失败",
        };

        /// <summary>
        /// -9005: statistics have been requested and the report should be queried later.
        /// </summary>
        public static BaseResult GX_YSQTJBB = new()
        {
            Code = -9005,
            Msg = "已申请报表统计，请稍后查询统计报表！",
        };

        // 勾选统计撤销
        public static BaseResult GX_Already_TjOrQr = new()
        {
            Code = -9007,
            Msg = "已经统计过或者确认过，无需重复操作",
        };

        /// <summary>
        /// -9008: statistics were already revoked, so a repeated revoke is refused.
        /// </summary>
        public static BaseResult GX_Already_CX = new()
        {
            Code = -9008,
            Msg = "已经撤销统计，无需重复操作",
        };

        // 勾选统计确认
        public static BaseResult GX_NoSetPwd = new()
        {
            Code = -90009,
            Msg = "您还未设置勾选统计确认密码，请先前往勾选平台，设置签名密码为123456后再重试】",
        };

        /// <summary>
        /// -90010. From GX_NoSetPwd at -90009 the codes grow to five digits and keep counting
        /// upward through -90028, across the regions that follow.
        /// </summary>
        public static BaseResult GX_PwdError = new()
        {
            Code = -90010,
            Msg = "【勾选统计确认密码错误，请先前往勾选平台，设置签名密码为123456后再重试】",
        };

        /// <summary>
        /// -90011: confirmation was attempted before any statistics request was made.
        /// </summary>
        public static BaseResult GX_UnTjSq = new()
        {
            Code = -90011,
            Msg = "尚未申请统计，请先申请统计再确认统计",
        };

        /// <summary>
        /// -90012: no statistics data was found, so statistics cannot be requested.
        /// </summary>
        public static BaseResult GX_Notjsjstr = new()
        {
            Code = -90012,
            Msg = "未查询到统计数据，无法申请统计",
        };

        /// <summary>
        /// -90013 for a failure of the first confirmation request.
        /// </summary>
        public static BaseResult GX_TjqrStep1 = new()
        {
            Code = -90013,
            Msg = "勾选确认请求失败",
        };

        /// <summary>
        /// -90014 carries almost the same text as GX_PwdError; only the code marks it as the later
        /// confirmation step.
        /// </summary>
        public static BaseResult GX_TjqrStep2 = new()
        {
            Code = -90014,
            Msg = "【勾选统计确认密码失败，请先前往勾选平台，设置签名密码为123456后再重试】",
        };

        /// <summary>
        /// -90015 for a file server error while downloading invoices.
        /// </summary>
        public static BaseResult GX_FPDownload_ServerErr = new()
        {
            Code = -90015,
            Msg = "【文件服务器异常，请稍后重试！】",
        };

        /// <summary>
        /// -90016: an invoice download was already applied for within the last 30 days.
        /// </summary>
        public static BaseResult GX_FPDownload_Repeat = new()
        {
            Code = -90016,
            Msg = "【发票下载30天内不能重复申请！】",
        };

        /// <summary>
        /// -90017: statistics are only preliminary because the filing period has not started.
        /// </summary>
        public static BaseResult GX_Ytj = new()
        {
            Code = -90017,
            Msg = "【统计完成（预统计，未到申报期），请下月1日后再试】",
        };
        #endregion

        #region 有盘下载
        /// <summary>
        /// 有盘下载税务安全客户端未安装
        /// </summary>
        public static BaseResult FP_SWZSClient_UnInstall = new()
        {
            Code = -90018,
            Msg = "税务安全证书应用客户端未安装或者未运行",
        };

        /// <summary>
        /// 存在未查到的发票
        /// </summary>
        public static BaseResult Gx__NoFindFp = new()
        {
            Code = -90019,
            Msg = "存在未查到的发票:",
        };

        /// <summary>
        /// 勾选发票压缩包有损坏
        /// </summary>
        public static BaseResult GX_ErrorFpPack = new()
        {
            Code = -90020,
            Msg = "勾选平台发票下载压缩包有损坏",
        };
        /// <summary>
        /// 表示该终端区域不可以登录
        /// </summary>
        public static BaseResult DZSWJ_NoSupport_Login = new()
        {
            Code = -90021,
            Msg = "暂不支持此区域的电子税局登录",
        };

        /// <summary>
        /// 金额与明细不一致
        /// </summary>
        public static BaseResult GX_ErrorFpJeError = new()
        {
            Code = -90022,
            Msg = "勾选平台发票下载汇总金额与明细不一致",
        };

        /// <summary>
        /// 程序异常
        /// </summary>
        public static BaseResult GX_Exception = new()
        {
            Code = -90023,
            Msg = "程序异常",
        };


        /// <summary>
        /// 有盘下载驱动检查失败
        /// </summary>
        public static BaseResult CyrerioQdCheckError = new()
        {
            Code = -10001,
            Msg = "有盘下载驱动检查失败",
        };

        /// <summary>
        /// 有盘下载税控盘检查失败
        /// </summary>
        public static BaseResult CyrerioCheckError = new()
        {
            Code = -10002,
            Msg = "有盘下载税控盘检查失败",
        };

        /// <summary>
        /// 有盘下载税号检查失败
        /// </summary>
        public static BaseResult CyrerioShCheckError = new()
        {
            Code = -10003,
            Msg = "有盘下载税号检查失败",
        };

        /// <summary>
        /// 有盘下载口令检查失败
        /// </summary>
        public static BaseResult CyrerioKlCheckError = new()
        {
            Code = -10004,
            Msg = "有盘下载口令检查失败",
        };

        /// <summary>
        /// 有盘下载平台登录失败
        /// </summary>
        public static BaseResult CyrerioDlError = new()
        {
            Code = -10004,
            Msg = "有盘下载平台登录失败",
        };

        /// <summary>
        /// 有盘下载任务提交失败
        /// </summary>
        public static BaseResult CyrerioRwtjError = new()
        {
            Code = -10005,
            Msg = "有盘下载任务提交失败",
        };

        /// <summary>
        /// 有盘下载审核检查失败
        /// </summary>
        public static BaseResult CyrerioShhCheckError = new()
        {
            Code = -10006,
            Msg = "有盘下载审核检查失败",
        };

        /// <summary>
        /// 有盘下载发票下载失败
        /// </summary>
        public static BaseResult CyrerioFpxzError = new()
        {
            Code = -10007,
            Msg = "有盘下载发票下载失败",
        };

        /// <summary>
        /// 有盘下载口令密码登录失败
        /// </summary>
        public static BaseResult CyrerioKlMMError = new()
        {
            Code = -10008,
            Msg = "有盘下载口令密码登录失败",
        };

        /// <summary>
        /// 有盘下载账重新下载失败
        /// </summary>
        public static BaseResult CyrerioCxxzError = new()
        {
            Code = -20001,
            Msg = "有盘下载重新下载失败",
        };

        /// <summary>
        /// 有盘下载其他异常错误
        /// </summary>
        public static BaseResult CyrerioOtherError = new()
        {
            Code = -20002,
            Msg = "有盘下载其他异常错误",
        };

        //--------------------发票进度查看--------------

        public static BaseResult Fp_Ysj = new()
        {
            Code = -90024,
            Msg = "发票已申请",
        };

        /// <summary>
        /// Progress entries -90024 to -90027 read applied, reviewed, downloaded and download error
        /// in that order; this is the reviewed state.
        /// </summary>
        public static BaseResult Fp_Ysh = new()
        {
            Code = -90025,
            Msg = "发票已审核",
        };

        /// <summary>
        /// -90026, the downloaded state.
        /// </summary>
        public static BaseResult Fp_Yxz = new()
        {
            Code = -90026,
            Msg = "发票已下载",
        };


        /// <summary>
        /// -90027, the only progress entry that reports a failure rather than a stage reached.
        /// </summary>
        public static BaseResult Fp_Yyc = new()
        {
            Code = -90027,
            Msg = "发票下载异常",
        };

        /// <summary>
        /// 当前税局客户名称不一致
        /// </summary>
        public static BaseResult Gx_JckhmcError = new()
        {
            Code = -90028,
            Msg = "当前税局客户名称不一致",
        };
        #endregion

        #region 控件服务
        /// <summary>
        /// Starts the control-service band -60001 to -60008. Unlike most members above, these
        /// fields are readonly and cannot be reassigned.
        /// </summary>
        public static readonly BaseResult SK_Exception = new()
        {
            Code = -60001,
            Msg = "未知异常"
        };

        /// <summary>
        /// -60002: the tax device is not connected.
        /// </summary>
        public static readonly BaseResult SK_DeviceClose = new()
        {
            Code = -60002,
            Msg = "税控设备未连接",
        };

        /// <summary>
        /// -60003: the tax software is installed but not running, which is distinct from -60004
        /// below.
        /// </summary>
        public static readonly BaseResult SK_SoftClose = new()
        {
            Code = -60003,
            Msg = "税控软件未启动"
        };

        /// <summary>
        /// -60004: the tax software is not installed at all.
        /// </summary>
        public static readonly BaseResult SK_SoftNoInstall = new()
        {
            Code = -60004,
            Msg = "税控软件未安装",
        };

        /// <summary>
        /// -60005: no tax disk is inserted in the current port.
        /// </summary>
        public static readonly BaseResult SK_NoCyrerio = new()
        {
            Code = -60005,
            Msg = "当前端口未插入税盘",
        };

        /// <summary>
        /// -60006: the invoicing software took too long to start, as opposed to -60007, where
        /// start-up itself fails.
        /// </summary>
        public static readonly BaseResult SK_ProcessStartTimeout = new()
        {
            Code = -60006,
            Msg = "开票软件启动超时",
        };

        /// <summary>
        /// -60007 for a start-up of the tax software that failed.
        /// </summary>
        public static readonly BaseResult SK_SoftStartErr = new()
        {
            Code = -60007,
            Msg = "税控软件启动失败",
        };

        /// <summary>
        /// -60008 plays the role of SystemBusy at -1001, but for tax-control tasks already running.
        /// </summary>
        public static readonly BaseResult SK_Busy = new()
        {
            Code = -60008,
            Msg = "税控任务正在执行中，请稍后再试",
        };
        #endregion
    }
}
