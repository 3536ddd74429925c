using Browser.CoreModels.Models;
using Browser.Utils;
using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.NamePipe;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Browser.BrowserUI.Helpers.Http
{
    /// <summary>
    /// 浏览器进程的命名管道服务：本地服务由转发进程（NamePipeHttpHelper.HttpThreadRun）承载，
    /// 它把 /Web/Browser/*、/Tax/* 的请求经管道“MainServerName_session”送到这里，按 RequestType 交给同名的方法执行
    /// </summary>
    public static class NamePipeServerHelper
    {
        /// <summary>
        /// 管道名前缀（转发进程的 NamePipeHttpHelper.MainServerName 取同一值）
        /// </summary>
        public const string MainServerName = "Browser.TaxBrowser";

        /// <summary>
        /// 以转发模式启动本程序的参数
        /// </summary>
        public const string HttpServerArg = "HttpServer";

        private static NamedPipeListenServer listenServer;

        /// <summary>
        /// 启动本进程的管道服务，并向本地服务登记（本地服务未启动时以转发模式启动本程序）
        /// </summary>
        public static void Run(string url, int port, string session, IBrowserAction action)
        {
            listenServer = new NamedPipeListenServer(MainServerName + "_" + session, message => Dispatch(action, message));
            var server = listenServer;
            new Thread(() =>
            {
                try
                {
                    server.Run();
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, "浏览器命名管道服务已停止：" + e.Message);
                }
            }) { IsBackground = true, Name = "NamePipeServer " + session }.Start();

            if (ConnectPipe(url, port, session))
            {
                return;
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, "本地服务未启动，以转发模式启动：" + url + ":" + port);
            ProcessUtil.StartProcess(ProcessUtil.GetCurExeFileFullName(), HttpServerArg, true);
            if (!FuncExcuteHelper.WaitBool(() =>
                {
                    Thread.Sleep(200);
                    return ConnectPipe(url, port, session);
                }, 30000))
            {
                throw new Exception("本地服务连接失败：" + url + ":" + port);
            }
        }

        /// <summary>
        /// 停止本进程的管道服务
        /// </summary>
        public static void Stop()
        {
            listenServer?.Stop();
            listenServer = null;
        }

        /// <summary>
        /// 向本地服务登记本进程的 session（/Tax/ConnectPipe）
        /// </summary>
        public static bool ConnectPipe(string url, int port, string session)
        {
            try
            {
                using (var client = new WebClientHeir(5000))
                {
                    return client.UploadString($"{url}:{port}/Tax/ConnectPipe", session) == "OK";
                }
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "ConnectPipe失败：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 处理一条管道请求：Connect 回复 OK；其他按 RequestType 调用 action 的同名公开方法，
        /// RequestContent 反序列化为其参数，返回值序列化为回复
        /// </summary>
        public static string Dispatch(IBrowserAction action, string message)
        {
            string requestType = "";
            try
            {
                var request = JsonConvert.DeserializeObject<NamePipeRequest>(message);
                requestType = request.RequestType;
                if (requestType == "Connect")
                {
                    return "OK";
                }

                var method = action.GetType().GetMethod(requestType ?? "", BindingFlags.Public | BindingFlags.Instance);
                if (method == null || method.GetParameters().Length > 1)
                {
                    LogManager.WriteLogEx(LOGLEVEL.WARN, "浏览器未处理的管道请求：" + requestType);
                    return BaseResult.ErrorResult(CustomError.NotImplemented.Code, CustomError.NotImplemented.Msg + "：" + requestType).ToJson();
                }
                var args = method.GetParameters().Select(p => JsonConvert.DeserializeObject(request.RequestContent ?? "", p.ParameterType)).ToArray();
                return JsonConvert.SerializeObject(method.Invoke(action, args));
            }
            catch (Exception e)
            {
                var ex = e is TargetInvocationException ? e.InnerException : e;
                LogManager.WriteLogEx(LOGLEVEL.ERROR, requestType + "-管道请求处理异常：" + ex.Message + ex.StackTrace);
                return BaseResult.Exception(ex).ToJson();
            }
        }
    }
}
