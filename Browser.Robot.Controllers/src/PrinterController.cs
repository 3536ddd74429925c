/*
 * Nancy module that launches the external Browser.PrinterControl executable with a JSON-encoded
 * print request. Both endpoints follow the same path. Each one claims the SingleRPAHost busy flag
 * and takes a static lock. It then kills any running control process, binds and validates the
 * request, and hands a ProcessCallArg to OpenPrinter, which starts the executable. GET requests
 * are bound from uploaded files plus the query string, and POST requests are bound from the body.
 * An After-pipeline hook adds CORS headers to responses.
 */
using Browser.CoreModels.Models;
using Browser.Models.Models;
using Browser.Robot.HttpHost;
using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Browser.Robot.Controllers
{
    public class PrinterController : NancyModule
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of the module and calls that start the
        /// printer process run one at a time.
        /// </summary>
        public static readonly object _locker = new object();
        /// <summary>
        /// Resolves Printer\&lt;current user&gt;\temp under the executable's directory, creating
        /// the temp folder on demand. It returns an empty string when the Printer folder is absent
        /// or any step throws.
        /// </summary>
        public string DownLoadPath
        {
            get
            {
                try
                {
                    string userName = Environment.UserName;

                    string rootPath = ProcessUtil.GetCurExePath();
                    string dicPath = Path.Combine(rootPath, "Printer");
                    if (!Directory.Exists(dicPath))
                    {
                        dicPath = "";
                    }
                    else
                    {
                        dicPath = Path.Combine(rootPath, "Printer",  userName, "temp");
                        if (!Directory.Exists(dicPath))
                        {
                            Directory.CreateDirectory(dicPath);
                        }
                    }
                    return dicPath;
                }
                catch (Exception)
                { 
                    return "";
                }
            }
        }

        public PrinterController()
        {
            // GET passes false so MyBind reads uploaded files and query parameters; POST passes
            // true so Nancy binds the request body.
            Get<BaseResult>("/Robot/OpenPrinterControl", p => { return OpenPrinterControl(false); });
            Post<BaseResult>("/Robot/OpenPrinterControl", p => { return OpenPrinterControl(true); });

            Get<BaseResult>("/Robot/OpenQdPrinterControl", p =>  { return OpenQdPrinterControl(false); });
            Post<BaseResult>("/Robot/OpenQdPrinterControl", p => { return OpenQdPrinterControl(true); });
            Cross();
        }

        /// <summary>
        /// 跨域
        /// </summary>
        private void Cross()
        {
            // Appended to the end of the After pipeline, so the headers are added once the route
            // handler has produced its response.
            this.After.AddItemToEndOfPipeline(ctx =>
            {
                ctx.Response
                    .WithHeader("Access-Control-Allow-Origin", "*")
                    .WithHeader("Access-Control-Allow-Methods", "POST,GET,OPTIONS")
                    .WithHeader("Access-Control-Allow-Headers", "Accept, Origin, Content-type")
                    .WithHeader("Access-Control-Allow-Headers", "X-CSRF-TOKEN, menuId, menuName, Content-Type");
            });
        }

        /// <summary>
        /// 打开打印控件
        /// </summary>
        /// <returns></returns>
        public BaseResult OpenPrinterControl(bool isPost = false)
        {
            string name = "打开打印控件";
            // The busy flag is checked before the lock, so a concurrent call returns SystemBusy at
            // once instead of waiting. When the claim fails, nothing was claimed and UnBusy is not
            // called.
            if (!SingleRPAHost.TrySetBusy(name)) return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, name + "正在执行");
            lock (_locker)
            {
                try
                {
                    // Removes a control left running by an earlier request, then waits 1.5 seconds
                    // for it to exit before a new one is started.
                    if (ProcessUtil.Exist("Browser.PrinterControl"))
                    {
                        ProcessUtil.Kill("Browser.PrinterControl");
                        Thread.Sleep(1500);
                    }
                    PrinterRequest printerRequest = MyBind<PrinterRequest>(true);
                    // This return runs inside the try, so the finally block still releases the
                    // busy flag.
                    if (printerRequest.Invalid()) return BaseResult.ErrorResult(-9999, "缺少必要参数", null);
                    // TypeCode PrinterType.印章打印 tells the launched process which kind of print job
                    // CallJson describes.
                    return OpenPrinter(new ProcessCallArg
                    {
                        TaskName = name,
                        TypeCode = (int)PrinterType.印章打印,
                        CallJson = JsonConvert.SerializeObject(printerRequest)
                    });
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.DEBUG, name + "=>" + ex.Message + ex.StackTrace);
                    return BaseResult.ErrorResult(-9999, ex.Message, null);
                }
                finally
                {
                    SingleRPAHost.UnBusy(name);
                }
            }
        }

        /// <summary>
        /// 打开清单打印控件
        /// </summary>
        /// <param name="isPost"></param>
        /// <returns></returns>
        public BaseResult OpenQdPrinterControl(bool isPost = false)
        {
            string name = "打开清单打印控件";
            // Same busy, lock, kill, bind and launch sequence as OpenPrinterControl, but with
            // PrinterQdRequest and a different TypeCode.
            if (!SingleRPAHost.TrySetBusy(name)) return BaseResult.ErrorResult(CustomError.SystemBusy.Code, CustomError.SystemBusy.Msg, name + "正在执行");
            lock (_locker)
            {
                try
                {
                    if (ProcessUtil.Exist("Browser.PrinterControl"))
                    {
                        ProcessUtil.Kill("Browser.PrinterControl");
                        Thread.Sleep(1500);
                    }
                    PrinterQdRequest printerRequest = MyBind<PrinterQdRequest>(true);
                    if (printerRequest.Invalid()) return BaseResult.ErrorResult(-9999, "缺少必要参数", null);
                    return OpenPrinter(new ProcessCallArg
                    {
                        TaskName = name,
                        TypeCode = (int)PrinterType.报文清单打印,
                        CallJson = JsonConvert.SerializeObject(printerRequest)
                    });
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.DEBUG, name + "=>" + ex.Message + ex.StackTrace);
                    return BaseResult.ErrorResult(-9999, ex.Message, null);
                }
                finally
                {
                    SingleRPAHost.UnBusy(name);
                }
            }
        }

        /// <summary>
        /// Binds a request of type T. For POST it uses Nancy's body binding. Otherwise it builds a
        /// string dictionary and round-trips it through JSON, so T's property names must match the
        /// keys. Any failure is logged and default(T) is returned.
        /// </summary>
        public T MyBind<T>(bool isPost)
        {
            T ResultT;
            try
            {
                if (isPost)
                {
                    return this.Bind<T>();
                }

                Dictionary<string, string> dict = new Dictionary<string, string>();
                // Every uploaded file is written to this single path, and FileMode.Create
                // truncates it each time, so with several uploads only the last file's bytes
                // remain.
                string filePath = Path.Combine(DownLoadPath, "printer.bmp");
                foreach (HttpFile file in this.Request.Files)
                {
                    using (Stream fs = file.Value)
                    {
                        using (Stream fw = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                        {
                            long writeLen = 0L;
                            byte[] buff = new byte[1024];
                            // Copies the upload in 1024-byte chunks until Read returns 0.
                            int len = fs.Read(buff, 0, buff.Length);
                            while (len > 0)
                            {
                                writeLen = len + writeLen;
                                fw.Write(buff, 0, len);
                                len = fs.Read(buff, 0, buff.Length);
                            }
                        }
                    }
                }

                // The path is set even when no file was uploaded. A query parameter named "path"
                // replaces it in the loop below, because query values overwrite existing keys.
                dict["path"] = filePath;
                foreach (var query in this.Request.Query)
                {
                    if (dict.ContainsKey(query))
                    {
                        dict[query] = Request.Query[query];
                    }
                    else
                    {
                        dict.Add(query, Request.Query[query]);
                    }
                }
                // For example, query ?copies=2 with one upload gives
                // {"path":"...\printer.bmp","copies":"2"}, which is then deserialized into T.
                return JsonConvert.DeserializeObject<T>(dict.ToJson());
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "参数绑定异常：" + ex.Message + ex.StackTrace);
                ResultT = default(T);
            }
            return ResultT;
        }
         
        /// <summary>
        /// 打开打印控件
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public BaseResult OpenPrinter(ProcessCallArg request = null)
        {
            string name = "打开打印控件";
            try
            {
                string exeName = "Browser.PrinterControl";
                System.Threading.Thread.Sleep(10);

                string exePath = Path.Combine(ProcessUtil.GetCurExePath(), "Printer", exeName + ".exe");
                if (!File.Exists(exePath))
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, $"OpenPrinter =>{exePath}不存在");
                    return BaseResult.ErrorResult(-9999, "打开打印控件失败", null);
                }
                // The request is serialized here and then serialized again in the StartProcess
                // call. The argument passed is therefore a quoted JSON string whose content is the
                // request JSON, for example "{\"TaskName\":...}".
                var _arg = JsonConvert.SerializeObject(request);
                LogManager.WriteLogEx(LOGLEVEL.INFO, _arg);
                // Only a return value of 0 from StartProcess counts as a successful launch.
                if (0 != ProcessUtil.StartProcess(exePath, JsonConvert.SerializeObject(_arg), false, false, false))
                {
                    return BaseResult.ErrorResult(-9999, "打开打印控件失败", null);
                }
                return CustomError.Success;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, name + "=>" + ex.Message + ex.StackTrace);
                // Any exception while locating, serializing or starting the process is reported as
                // CustomError.ParameterBind.
                return CustomError.ParameterBind;
            }
        }

    }
}
