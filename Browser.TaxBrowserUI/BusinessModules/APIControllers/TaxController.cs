/*
 * Nancy module under /Tax that turns HTTP calls into named-pipe requests to browser processes
 * through NamePipeHttpHelper. Each handler binds its argument with MyBind, from the body for POST
 * or from a JSON query-string value for GET, wraps the payload in a NamePipeRequest whose
 * RequestType matches the route, and sends it either to the server named by CallId via
 * CheckThenQuery or to the first responding server via QueryByAny. ConnectPipe must reach a server
 * before QueryByAny can see it, because only Query and CheckThenQuery add names to the pool.
 * Static flags shared by every module instance make some overlapping calls of the same kind get
 * logged and dropped instead of waiting. Most handlers return "" whatever the pipe answers;
 * PushQdkpData, synchronous ProcessCall and the two login routes return the reply.
 */
using Browser.CoreModels.Models;
using Browser.Utils.Extensions;
using Browser.Utils.Json;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using System;
using System.IO;
using Browser.HttpServer.NamePipes;
using Browser.Models.Models;
using System.Threading.Tasks;

namespace Browser.TaxBrowserUI.BusinessModules.APIControllers
{
    /// <summary>
    /// 增值税管理系统对外功能接口
    /// </summary>
    public class TaxController : NancyModule
    {
        /// <summary>
        /// Each flag is set before its handler's work and cleared in finally, so a second call
        /// arriving meanwhile is logged and returns "" without contacting any pipe.
        /// </summary>
        private static bool pushingFpdk;
        private static bool pushingQdpt;
        private static bool pushingQdkp;
        private static bool syncingSbqcData;

        public TaxController()
            : base("/Tax")
        {
            // The raw body is read as text, not bound, so it takes no JSON.
            Post("/ConnectPipe", p => ConnectPipe());

            // The bool tells MyBind where to read the argument: true for the request body, false
            // for the query string.
            Post("/PushFpdkData", p => PushFpdkData(true));
            Get("/PushFpdkData", p => PushFpdkData(false));

            Post("/PushQdptData", p => PushQdptData(true));
            Get("/PushQdptData", p => PushQdptData(false));

            Post("/PushQdkpData", p => PushQdkpData(true));
            Get("/PushQdkpData", p => PushQdkpData(false));

            Post("/ProcessCall", p => ProcessCall(true));
            Get("/ProcessCall", p => ProcessCall(false));

            Post("/AddSbqcData", p => AddSbqcData(true));
            Get("/AddSbqcData", p => AddSbqcData(false));

            Post("/SbqcSyncData", p => SbqcSyncData(true));
            Get("/SbqcSyncData", p => SbqcSyncData(false));

            // Both login routes always bind from the body and answer with the server's BaseResult
            // re-serialized as JSON.
            Post("/LoginTaxByFlows", p => LoginTaxByFlows().ToJson());
            Post("/LoginDzswjWebSite", p => LoginDzswjWebSite().ToJson());
        }

        public BaseResult LoginTaxByFlows()
        {
            ProcessCallArg arg = this.MyBind<ProcessCallArg>(true);
            // CallId selects the pipe server and CallJson is forwarded unchanged as the request
            // content.
            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(arg.CallId, new NamePipeRequest { RequestType = "LoginTaxByFlows", RequestContent = arg.CallJson }.ToJson()));
        }

        public BaseResult LoginDzswjWebSite()
        {
            ProcessCallArg arg = this.MyBind<ProcessCallArg>(true);
            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(arg.CallId, new NamePipeRequest { RequestType = "LoginDzswjWebSite", RequestContent = arg.CallJson }.ToJson()));
        }

        /// <summary>
        /// The body is a server id; sending Connect through Query adds that pipe name to
        /// ClientPool, which is what lets QueryByAny reach it later. Returns "OK" even for an empty
        /// body or a failed connect.
        /// </summary>
        private string ConnectPipe()
        {
            string session = "";
            using (StreamReader streamReader = new StreamReader(Request.Body))
            {
                session = streamReader.ReadToEnd();
            }

            if (!session.IsEmpty())
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "ConnectPipe：" + session);
                NamePipeHttpHelper.Query(session, new NamePipeRequest { RequestType = "Connect" }.ToJson());
            }
            return "OK";
        }

        #region 发票勾选管理

        //同类型数据上一批请求未完成的时候，本次请求废弃，否则问题太多 -- Start

        /// <summary>
        /// 发票勾选管理-推送税局系统检查异常原因
        /// </summary>
        /// <returns></returns>
        public string PushFpdkData(bool isPost = false)
        {
            if (!pushingFpdk)
            {
                // Setting the flag before try lets finally clear it even when binding or the pipe
                // call throws.
                pushingFpdk = true;
                string taskName = "财税浏览器勾选平台统计确认同步数据";
                try
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName);

                    ProcessCallArg arg = this.MyBind<ProcessCallArg>(isPost);
                    // The reply is discarded; callers always get "".
                    NamePipeHttpHelper.CheckThenQuery(arg.CallId, new NamePipeRequest { RequestType = "PushFpdkData", RequestContent = arg.CallJson }.ToJson());
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName + "=>" + e.Message + e.StackTrace);
                }
                finally
                {
                    pushingFpdk = false;
                }
            }
            else
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "上个勾选同步请求尚未完成，本次操作废弃！");
            }

            return "";
        }

        /// <summary>
        /// 发票勾选管理-推送税局系统检查异常原因
        /// </summary>
        /// <returns></returns>
        public string PushQdptData(bool isPost = false)
        {
            if (!pushingQdpt)
            {
                pushingQdpt = true;
                string taskName = "财税浏览器全电平台统计确认同步数据";
                try
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName);

                    ProcessCallArg arg = this.MyBind<ProcessCallArg>(isPost);
                    NamePipeHttpHelper.CheckThenQuery(arg.CallId, new NamePipeRequest { RequestType = "PushQdptData", RequestContent = arg.CallJson }.ToJson());
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName + "=>" + e.Message + e.StackTrace);
                }
                finally
                {
                    pushingQdpt = false;
                }
            }
            else
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "上个勾选同步请求尚未完成，本次操作废弃！");
            }

            return "";
        }

        /// <summary>
        /// 全电开票RPA
        /// </summary>
        /// <returns></returns>
        public string PushQdkpData(bool isPost = false)
        {
            if (!pushingQdkp)
            {
                pushingQdkp = true;
                string taskName = "财税浏览器全电开票";
                try
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName);

                    // The bound request is serialized into CallJson of a new ProcessCallArg;
                    // TaskName and TypeCode are set only on this local object, since only CallJson
                    // goes into the pipe request.
                    RPAQdkpRequest arg = this.MyBind<RPAQdkpRequest>(isPost);
                    ProcessCallArg req = new ProcessCallArg
                    {
                        TaskName = taskName,
                        TypeCode = 1,
                        CallJson = JsonConvert.SerializeObject(arg)
                    };
                    LogManager.WriteLogEx(LOGLEVEL.DEBUG, "PushQdkpData：" + req.CallJson);
                    // No CallId is used: whichever registered browser first returns a non-empty
                    // reply handles the job, and finally still clears pushingQdkp before this
                    // value is returned.
                    return NamePipeHttpHelper.QueryByAny(new NamePipeRequest { RequestType = "PushQdkpData", RequestContent = req.CallJson }.ToJson());
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName + "=>" + e.Message + e.StackTrace);
                }
                finally
                {
                    pushingQdkp = false;
                }
            }
            else
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "上个全电开票请求尚未完成，本次操作废弃！");
            }

            return "";
        }

        /// <summary>
        /// 外部进程调用财税浏览器
        /// </summary>
        /// <returns></returns>
        public string ProcessCall(bool isPost = false)
        {
            string taskName = "外部进程调用财税浏览器";
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, taskName);
                ProcessCallArg arg = this.MyBind<ProcessCallArg>(isPost);
                taskName += "-" + arg.TaskName;
                // Unlike the other handlers, the whole argument, not only CallJson, becomes the
                // request content.
                string res = JsonHelper.SerializeObjct(arg);
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "ProcessCall：" + res);
                //异步
                if (arg.IsAsync)
                {
                    // With IsAsync the pipe call runs on a pool thread and its reply is discarded;
                    // the caller gets "" at once.
                    Task.Run(() => NamePipeHttpHelper.QueryByAny(new NamePipeRequest { RequestType = "ProcessCall", RequestContent = res }.ToJson()));
                }
                //同步
                else
                {
                    // Synchronous calls return the first non-empty reply from any server, or "".
                    return NamePipeHttpHelper.QueryByAny(new NamePipeRequest { RequestType = "ProcessCall", RequestContent = res }.ToJson());
                }
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, taskName + "=>" + e.Message + e.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// 添加【申报清册】数据
        /// </summary>
        /// <returns></returns>
        public string AddSbqcData(bool isPost = false)
        {
            string taskName = "财税浏览器申报清册数据添加";
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, taskName);

                ProcessCallArg arg = this.MyBind<ProcessCallArg>(isPost);
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "AddSbqcData：" + arg.CallJson);
                NamePipeHttpHelper.CheckThenQuery(arg.CallId, new NamePipeRequest { RequestType = "AddSbqcData", RequestContent = arg.CallJson }.ToJson());
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, taskName + "=>" + e.Message + e.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// 【申报清册】数据同步
        /// </summary>
        /// <returns></returns>
        public string SbqcSyncData(bool isPost = false)
        {
            if (!syncingSbqcData)
            {
                syncingSbqcData = true;
                string taskName = "财税浏览器申报清册同步数据";
                try
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName);

                    ProcessCallArg arg = this.MyBind<ProcessCallArg>(isPost);
                    LogManager.WriteLogEx(LOGLEVEL.DEBUG, "SbqcSyncData：" + arg.CallJson);
                    // Only one sync runs at a time; the pipe reply is discarded.
                    NamePipeHttpHelper.CheckThenQuery(arg.CallId, new NamePipeRequest { RequestType = "SbqcSyncData", RequestContent = arg.CallJson }.ToJson());
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, taskName + "=>" + e.Message + e.StackTrace);
                }
                finally
                {
                    syncingSbqcData = false;
                }
            }
            else
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "上个申报清册同步请求尚未完成，本次操作废弃！");
            }

            return "";
        }

        //同类型数据上一批请求未完成的时候，本次请求废弃，否则问题太多 -- End

        #endregion

        /// <summary>
        /// 参数绑定
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="isPost"></param>
        /// <returns></returns>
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
                    string content = "";
                    // For GET, only the first query-string value is parsed, whatever its key:
                    // ?q={"CallId":"7"} yields CallId "7". With no query string, content stays "".
                    foreach (var item in Request.Query.Values)
                    {
                        content = item ?? "";
                        break;
                    }
                    return JsonConvert.DeserializeObject<T>(content);
                }
            }
            catch (System.Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "参数绑定异常：" + e.Message + e.StackTrace);
                return default(T);
            }
        }
    }
}
