/*
 * Exposes a set of Nancy HTTP routes under /Fpdkgx/ and hands each request to a shared
 * FpdkgxService, returning its BaseResult or string. Most routes are registered for both GET and
 * POST, and the verb decides how parameters are read: Nancy model binding for POST, or JSON text
 * taken from a query-string value for GET. Every handler follows the same order. It claims the
 * single busy flag on SingleRPAHost, takes the static _locker, binds and calls the service, then
 * releases the flag in a finally block. A caller that finds the host busy gets an immediate busy
 * response instead of waiting on the lock.
 */
using Browser.Utils.Models;
using Browser.Services.Services;
using Nancy;
using Nancy.ModelBinding;
using Browser.Services.Models;
using Browser.Utils.SysCommon;
using System;
using Browser.Models.Models;
using Newtonsoft.Json;
using Browser.Robot.HttpHost;

namespace Browser.Robot.Controllers
{
    public class FpdkController : NancyModule
    {
        /// <summary>
        /// Each controller instance creates its own service. Concurrency is controlled by the busy
        /// flag and the static lock, not by this field.
        /// </summary>
        FpdkgxService _service = new FpdkgxService();
        /// <summary>
        /// Static, so every controller instance locks on the same object. This serializes the
        /// service calls made by all handlers in this class.
        /// </summary>
        public static readonly object _locker = new object();

        /// <summary>
        /// The bool passed to each handler is true only for the POST registration, and it tells
        /// MyBind where to read parameters. ArchiveInfo and QueryDpcx use Nancy's Bind for both
        /// verbs. QueryGXToken does not read parameters at all.
        /// </summary>
        public FpdkController() : base()
        {

            Post("/Fpdkgx/FstpRPAState", p => FstpRPAState(true));
            Get("/Fpdkgx/FstpRPAState", p => FstpRPAState(false));

            // Only the DeclareInfo routes wrap the result in Response.AsJson. The other routes
            // hand the returned object straight to Nancy.
            Post("/Fpdkgx/DeclareInfo", p => Response.AsJson(DeclareInfo(true)));
            Get("/Fpdkgx/DeclareInfo", p => Response.AsJson(DeclareInfo(false)));

            Post("/Fpdkgx/Query", p => Query(true));
            Get("/Fpdkgx/Query", p => Query(false));

            Post("/Fpdkgx/DeductInvoices", p => ConfirmSubFp(true));
            Get("/Fpdkgx/DeductInvoices", p => ConfirmSubFp(false));

            Post("/Fpdkgx/GetTaxStatus", p => FpDktj(true));
            Get("/Fpdkgx/GetTaxStatus", p => FpDktj(false));

            Post("/Fpdkgx/FpSqtj", p => FpSqtj(true));
            Get("/Fpdkgx/FpSqtj", p => FpSqtj(false));

            Post("/Fpdkgx/FpTjqx", p => FpTjqx(true));
            Get("/Fpdkgx/FpTjqx", p => FpTjqx(false));

            Post("/Fpdkgx/FpTjqr", p => FpTjqr(true));
            Get("/Fpdkgx/FpTjqr", p => FpTjqr(false));

            Post("/Fpdkgx/FpDownLoadQuery", p => FpDownLoadQuery(true));
            Get("/Fpdkgx/FpDownLoadQuery", p => FpDownLoadQuery(false));

            Post("/Fpdkgx/ArchiveInfo", p => Nsrcx());
            Get("/Fpdkgx/ArchiveInfo", p => Nsrcx());

            Post("/Fpdkgx/QueryDpcx", p => QueryDpcx());
            Get("/Fpdkgx/QueryDpcx", p => QueryDpcx());

            Get("/Fpdkgx/QueryGXToken", p => FpDKCurrentToken(false));
            Post("/Fpdkgx/QueryGXToken", p => FpDKCurrentToken(true));
        }

        private void Cross()
        {
            // Appends to the end of the After pipeline, so the headers are added to whatever
            // response the route has already produced. The wildcard origin lets pages from any
            // origin read the response.
            After.AddItemToEndOfPipeline(ctx =>
            ctx.Response.WithHeader("Access-Control-Allow-Origin", "*")
                .WithHeader("Access-Control-Allow-Methods", "POST,GET,OPTIONS")
                .WithHeader("Access-Control-Allow-Headers", "Accept, Origin, Content-type"));
        }

        /// <summary>
        /// Reads a request object of type T. POST uses Nancy model binding. GET deserializes the
        /// second query-string value (index 1) as JSON, so ?x=1&amp;req={...} yields the req value.
        /// Any failure is rethrown as a new Exception with the inner exception kept, which the
        /// calling handlers catch and turn into an error result.
        /// </summary>
        public T MyBind<T>(bool isPost)
        {
            try
            {
                if (isPost)
                {
                    return this.Bind<T>();
                }
                else
                {
                    // If the query has fewer than two values, getQueryValue returns an empty
                    // string, and that empty string is what gets deserialized.
                    return JsonConvert.DeserializeObject<T>(getQueryValue(this.Request, 1));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("参数绑定异常", ex);
            }
        }

        /// <summary>
        /// Walks the query values in the order the query dictionary enumerates them and returns the
        /// one at the zero-based index. The parameter name is ignored, so only position matters.
        /// Any index that is never reached, such as one past the end or a negative one, gives an
        /// empty string.
        /// </summary>
        public string getQueryValue(Request request, int index)
        {
            int i = 0;
            foreach (var item in request.Query.Values)
            {
                if (i == index)
                {
                    return item;
                }
                i++;
            }

            return "";
        }

        /// <summary>
        /// RPA助手最新状态
        /// </summary>
        public BaseResult FstpRPAState(bool isPost = false)
        {
            // IsCYRERIO is set before the busy check, so it is true in both the busy and the
            // normal response.
            FstpRPAStateModel result = new FstpRPAStateModel();
            result.IsCYRERIO = true;
            string msg = "助手最新准备状态查询接口";
            // Unlike the other handlers, a busy host here is not an error. It returns success with
            // IsRPA false, so a caller can poll the state without getting a failure.
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                result.IsRPA = false;
                return BaseResult.SuccessResult(result, "");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    result.IsRPA = true;
                    int iversion = IEVersion.GetMajorVersion();
                    // Example: a major version of 11 gives IsIE true, and a major version of 8
                    // gives false.
                    result.IsIE = iversion >= 9 ? true : false;
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "返回=>" + JsonConvert.SerializeObject(result));
                    return BaseResult.SuccessResult(result, "");
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    // Any exception here, for instance from the version lookup, is reported as
                    // ParameterBind, even though this handler binds no parameters.
                    return CustomError.ParameterBind;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 企业申报信息查询接口
        /// </summary>
        public BaseResult DeclareInfo(bool isPost = false)
        {
            string msg = "企业申报信息查询接口";
            // TrySetBusy runs before the lock and the try block. When it fails, the method returns
            // without calling UnBusy, leaving the flag to the call that owns it.
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    var requst = MyBind<RPATaskRequest>(isPost);
                    //企业申报信息查询
                    requst.taskType = QrgyCxType.SBXX.ToString();
                    return _service.Qrgycx(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    // Binding failures and service exceptions are both logged and reported as
                    // ParameterBind.
                    return CustomError.ParameterBind;
                }
                finally
                {
                    // Runs inside the lock on every path out of the try block, so the busy flag is
                    // cleared before the lock is released.
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 查询勾选发票接口
        /// </summary>
        public BaseResult Query(bool isPost = false)
        {
            string msg = "发票抵扣勾选查询";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // Unlike DeclareInfo, no taskType is forced here. The bound request goes to
                    // Fptb as the client sent it.
                    var requst = MyBind<RPAFPTBRequest>(isPost);
                    return _service.Fptb(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.ParameterBind;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 发票抵扣勾选
        /// </summary>
        public BaseResult ConfirmSubFp(bool isPost = false)
        {
            string msg = "发票抵扣勾选";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // Served by the DeductInvoices routes. The bound RPAFPRZRequest is passed to
                    // the service unchanged.
                    var requst = MyBind<RPAFPRZRequest>(isPost);
                    return _service.ConfirmSubFp(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.ParameterBind;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 查询统计（实际上是查询确认统计状态）
        /// </summary>
        public BaseResult FpDktj(bool isPost = false)
        {
            string msg = "查询税号最新统计，确认状态";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    var requst = MyBind<RPATaskRequest>(isPost);
                    // Served by the GetTaxStatus routes. taskType is always replaced with DKTJCX,
                    // whatever the client sent.
                    requst.taskType = KPSTJType.DKTJCX.ToString();
                    return _service.FpDktjQuery(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.ParameterBind;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 发票抵扣统计申请
        /// </summary>
        public BaseResult FpSqtj(bool isPost = false)
        {
            string msg = "申请统计接口";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // No taskType is assigned here, so the value the client supplies reaches
                    // FpSqtj unchanged. FpTjqx binds the same type but forces CXTJ.
                    var requst = MyBind<RPATJSQResult>(isPost);
                    return _service.FpSqtj(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.ParameterBind;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 发票抵扣统计撤销
        /// </summary>
        public BaseResult FpTjqx(bool isPost = false)
        {
            string msg = "撤销统计接口";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    var requst = MyBind<RPATJSQResult>(isPost);
                    // Forces CXTJ, so this route always asks the service for the CXTJ task even
                    // though it binds the same type as FpSqtj.
                    requst.taskType = KPSTJType.CXTJ.ToString();
                    return _service.FpTjqx(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.ParameterBind;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 发票抵扣统计确认
        /// </summary>
        public BaseResult FpTjqr(bool isPost = false)
        {
            string msg = "发票统计确认";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    var requst = MyBind<RPATJqrRequest>(isPost);
                    return _service.FpTjqr(requst);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    // This handler reports exceptions as Sys_Exception rather than ParameterBind,
                    // including binding failures from MyBind.
                    return CustomError.Sys_Exception;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 获取当前勾选平台的Token
        /// </summary>
        public BaseResult FpDKCurrentToken(bool isPost = false)
        {
            string msg = "查询勾选平台的当前token";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // Nothing is bound from the request, and the isPost argument is not used. The
                    // service is always called with false, so GET and POST behave the same.
                    return _service.FpDKCurrentToken(false);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.Sys_Exception;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 企业档案信息查询
        /// </summary>
        public string Nsrcx()
        {

            string msg = "企业档案信息接入";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                // Returns a string, matching the string return type of this handler and of
                // _service.Nsrcx.
                return BaseResult.Error(CustomError.SystemBusy, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // Nancy's Bind is used directly for both GET and POST routes. There is no
                    // catch block, so a binding or service exception propagates to Nancy after the
                    // finally block has cleared the busy flag.
                    var requst = this.Bind<FpdkUserInfo>();
                    return _service.Nsrcx(requst);

                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 发票单票查询接口
        /// </summary>
        public BaseResult QueryDpcx()
        {
            string msg = "进项发票单票查询";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                // Uses the ErrorResult overload that takes the CustomError object itself, instead
                // of its Code and Msg fields.
                return BaseResult.ErrorResult(CustomError.SystemBusy, $"{ msg}正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // Bound with Nancy's Bind for both verbs. The service is called with true as
                    // its second argument.
                    var requst = this.Bind<DpcxQueryModel>();
                    return _service.DpQuery(requst, true);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, msg + "=>" + ex.Message + ex.StackTrace);
                    return CustomError.Sys_Exception;
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }

        /// <summary>
        /// 进销项发票下载查询
        /// </summary>
        public BaseResult FpDownLoadQuery(bool isPost = false)
        {
            string msg = "进销项发票下载查询";
            if (!SingleRPAHost.TrySetBusy(msg))
            {
                return BaseResult.ErrorResult(CustomError.SystemBusy, msg + "正在执行");
            }
            lock (FpdkController._locker)
            {
                try
                {
                    // The bound request is not passed on. Once binding completes, the handler
                    // returns success with null data. With no catch block, a binding exception
                    // propagates out after UnBusy runs.
                    var request = MyBind<RPAFpDowndRequest>(isPost);
                    return BaseResult.SuccessResult(null, "");
                }
                finally
                {
                    SingleRPAHost.UnBusy(msg);
                }
            }
        }
    }
}
