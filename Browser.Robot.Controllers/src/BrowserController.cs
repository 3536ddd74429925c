/*
 * Runs a local Nancy HTTP service whose routes each start the separate Browser.TaxBrowser process
 * for one task. Each handler binds its arguments, serializes them into a ProcessCallArg with a
 * task name and TypeCode 1, and passes that to OpenBrowser. OpenBrowser does the shared work: it
 * rejects Windows XP, reads a ClosingBrowser flag from an encrypted SQLite database, and waits
 * while running browser processes show no window. It rejects the call if the flag is "True" and
 * otherwise launches the browser with the URL-encoded argument JSON. CORS headers are added after
 * each route of this module runs.
 */
using Browser.CoreModels.Models;
using Browser.Models;
using Browser.Models.Models;
using Browser.Services;
using Browser.Tax;
using Browser.TaxControl;
using Browser.Utils.DB;
using Browser.Utils.Extensions;
using Browser.Utils.HttpHost;
using Browser.Utils.Models;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Processex;
using Browser.ApiMedium.Models;
using Nancy;
using Nancy.Conventions;
using Nancy.Extensions;
using Nancy.Helpers;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using TechnologyLibrary.Encrypt;
using System.Threading;

namespace Browser.Robot.Controllers
{
    /// <summary>
    /// Nancy modules register routes in the constructor. Each task has a POST route that binds the
    /// request body and a GET route that binds the query string. The OpenBrowser route is POST
    /// only.
    /// </summary>
    public class BrowserController : NancyModule
    {
        public BrowserController()
        {
            //打开浏览器
            Post("/Browser/OpenBrowser", m =>
            {
                // Called with no argument, OpenBrowser binds the whole ProcessCallArg from the
                // POST body, so the caller supplies the task name, type code and call JSON
                // directly.
                return OpenBrowser();
            });
            //电子税务局登录
            Post("/Browser/DzswjLogin", m =>
            {
                // The bool tells MyBind where to read arguments: true reads the body, false reads
                // the query string.
                return DzswjLogin(true);
            });
            Get("/Browser/DzswjLogin", m =>
            {
                return DzswjLogin(false);
            });
            //报关单申报退税
            Post("/Browser/ApplyDrawback", m =>
            {
                return ApplyDrawback(true);
            });
            Get("/Browser/ApplyDrawback", m =>
            {
                return ApplyDrawback(false);
            });
            //报关单跳转退税勾选认证
            Post("/Browser/GotoDrawbackFp", m =>
            {
                return GotoDrawbackFp(true);
            });
            Get("/Browser/GotoDrawbackFp", m =>
            {
                return GotoDrawbackFp(false);
            });
            //电子税务局登录跳转勾选平台
            Post("/Browser/DzswjLoginAndJumpGxpt", m =>
            {
                return DzswjLoginAndJumpGxpt(true);
            });
            Get("/Browser/DzswjLoginAndJumpGxpt", m =>
            {
                return DzswjLoginAndJumpGxpt(false);
            });
            //电子税务局登录同步勾选平台数据
            Post("/Browser/DzswjLoginAndFpdkDataSync", m =>
            {
                return DzswjLoginAndFpdkDataSync(true);
            });
            Get("/Browser/DzswjLoginAndFpdkDataSync", m =>
            {
                return DzswjLoginAndFpdkDataSync(false);
            });

            //社保登录
            Post("/Browser/SocialSecurityLogin", m =>
            {
                return SocialSecurityLogin(true);
            });
            Get("/Browser/SocialSecurityLogin", m =>
            {
                return SocialSecurityLogin(false);
            });
            //住房公积金登录
            Post("/Browser/HousingFundLogin", m =>
            {
                return HousingFundLogin(true);
            });
            Get("/Browser/HousingFundLogin", m =>
            {
                return HousingFundLogin(false);
            });
            //企业工商年报登录
            Post("/Browser/EnterpriseBusinessAnnualReportLogin", m =>
            {
                return EnterpriseBusinessAnnualReportLogin(true);
            });
            Get("/Browser/EnterpriseBusinessAnnualReportLogin", m =>
            {
                return EnterpriseBusinessAnnualReportLogin(false);
            });

            // This runs at the end of the After pipeline, so the headers are put on whatever
            // response the route returned. Pages served from other origins can then call this
            // service.
            After.AddItemToEndOfPipeline(ctx => ctx.Response
                .WithHeader("Access-Control-Allow-Origin", "*")
                .WithHeader("Access-Control-Allow-Methods", "POST,GET,OPTIONS")
                .WithHeader("Access-Control-Allow-Headers", "Accept, Origin, Content-type")
                .WithHeader("Access-Control-Allow-Headers", "X-CSRF-TOKEN, menuId, menuName, Content-Type"));
        }

        /// <summary>
        /// 打开浏览器
        /// </summary>
        public BaseResult OpenBrowser(ProcessCallArg request = null)
        {
            var taskName = "打开财税浏览器";
            try
            {
                // The OS name is lowercased and searched for "windows xp", so any casing or
                // edition suffix still matches.
                if (Browser.Utils.SysCommon.Processex.ComputerInformationUtil.GetSystemType().ToLower().Contains("windows xp"))
                    return CustomError.Browser_Unsupport_XP_OS_Exception;

                // CreateDB returns the database file's path. The connection string then points at
                // that path, with a password made by hashing an entry of a shared library table.
                var sqliteHelper = new Sqlite3();
                string tempPath = sqliteHelper.CreateDB("browserDB.db");
                sqliteHelper._ConnectString = "data source=" + tempPath + ";version=3;password=" + EncryptUtil.MD5Encrypt16(TechnologyLibrary.GlobalMembers.String4Binary[6], new UTF8Encoding());
                // The table is created when it is missing, so the flag query below does not fail
                // on a fresh database.
                sqliteHelper.Excute(@"CREATE TABLE IF NOT EXISTS BrowserFlags(FlagName TEXT, FlagVal TEXT, FlagRemark TEXT);");
                // The flag is read once, before the wait below, and the busy check later uses this
                // snapshot.
                var tempFlagCurrent = sqliteHelper.QuerySqlString<BrowserKeyValues>(@"select * from BrowserFlags where FlagName = 'ClosingBrowser'");

                // WaitBool polls this lambda with 5000 as its limit; returning true ends the wait.
                // If no browser process exists, it returns true. If any process has at least one
                // window, or its handle list is null, it returns true. If every process has zero
                // windows, it returns false and polling continues; such a process is one that is
                // starting or closing.
                Browser.Utils.FuncExcuteHelper.WaitBool(() =>
                {
                    // The 100 ms pause before each check spaces out the process and window scans.
                    Thread.Sleep(100);
                    Process[] tempBrowserProcess = Process.GetProcessesByName("Browser.TaxBrowser");
                    if (tempBrowserProcess != null && tempBrowserProcess.Count() > 0)
                    {
                        for (int i = 0; i < tempBrowserProcess.Count(); i++)
                        {
                            var tempProcessHandleLst = Browser.Utils.PCApi.WindowHelper.EnumerateProcessWindowHandles(tempBrowserProcess[i].Id);
                            // The first process that has windows is enough to stop waiting, so the
                            // remaining processes are not checked.
                            if (tempProcessHandleLst == null || tempProcessHandleLst.Count() != 0)
                            {
                                return true;
                            }
                        }
                        LogManager.WriteLogEx(LOGLEVEL.INFO, "进程还未完全关闭，稍后再试");
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }, 5000);

                // The flag value is compared with true.ToString(), which is "True". Only that
                // exact text blocks the launch; a missing row or any other value lets it proceed.
                if (tempFlagCurrent != null && tempFlagCurrent.Count > 0)
                {
                    if (tempFlagCurrent.FirstOrDefault().KeyVal == true.ToString())
                    {
                        LogManager.WriteLogEx(LOGLEVEL.INFO, "进程还未完全关闭，稍后再试");
                        return BaseResult.ErrorResult(CustomError.SystemBusy.Code, "请勿频繁操作，稍后再试");
                    }
                }

                // Task methods pass their own ProcessCallArg, so the argument is null only on the
                // direct OpenBrowser route.
                if (request == null)
                    request = MyBind<ProcessCallArg>(true);

                var argJson = JsonConvert.SerializeObject(request);
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, argJson);
                // UrlEncode escapes the JSON's spaces, quotes and braces, so it travels as one
                // string. RunBrowser returning anything other than 0 counts as a failed launch.
                if (BrowserExecutor.RunBrowser("Browser.TaxBrowser", HttpUtility.UrlEncode(argJson)) != 0)
                    return CustomError.Browser_Exception;
                return CustomError.Success;
            }
            catch (Exception ex)
            {
                // Any exception here, including database and binding errors, is reported to the
                // caller as ParameterBind.
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.ParameterBind;
            }
        }

        #region 通用服务

        /// <summary>
        /// 电子税务局登录
        /// </summary>
        public BaseResult DzswjLogin(bool isPost = false)
        {
            var taskName = "登录电子税务局";
            try
            {
                // MyBind returns default(T) when binding fails, so request can be null.
                // JsonConvert then writes "null" into CallJson, and the launch still goes ahead.
                var request = MyBind<FpdkLoginModel>(isPost);

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                // OpenBrowser catches its own exceptions, so this handler only sees failures from
                // binding or serialization.
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        /// <summary>
        /// 报关单申报退税
        /// </summary>
        public BaseResult ApplyDrawback(bool isPost = false)
        {
            var taskName = "报关单申报退税";
            try
            {
                // The body must be a JSON array of declaration IDs, bound with Nancy's Bind
                // whichever route was used. An empty array is rejected with -30001 before any
                // database or process work.
                var request = this.Bind<List<string>>();
                if (request.Count <= 0)
                {
                    LogManager.Error("报关单ID列表不能为空");
                    return BaseResult.ErrorResult(-30001, "报关单ID列表不能为空");
                }

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        /// <summary>
        /// 报关单跳转退税勾选认证
        /// </summary>
        public BaseResult GotoDrawbackFp(bool isPost = false)
        {
            var taskName = "报关单跳转退税勾选认证";
            try
            {
                // The customer ID Khxxid is required. An empty or whitespace value is rejected
                // with -30001, and the browser is not opened.
                var request = this.Bind<FpdkLoginModel>();
                if (string.IsNullOrWhiteSpace(request.Khxxid))
                {
                    LogManager.Error("客户ID不能为空");
                    return BaseResult.ErrorResult(-30001, "客户ID不能为空");
                }

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.Error(taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        /// <summary>
        /// 财报自动申报
        /// </summary>
        public BaseResult AutoSbCwbb(bool isPost = false)
        {
            var taskName = "财报自动申报";
            try
            {
                // Uses the same FpdkLoginModel binding and launch path as DzswjLogin, differing
                // only in the task name passed to the browser.
                var request = MyBind<FpdkLoginModel>(isPost);

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        /// <summary>
        /// 电子税务局登录跳转勾选平台
        /// </summary>
        public BaseResult DzswjLoginAndJumpGxpt(bool isPost = false)
        {
            var taskName = "登录电子税务局跳转勾选平台";
            try
            {
                // The task name is the only difference from DzswjLogin. It is how the launched
                // browser can tell which tax-bureau task to carry out.
                var request = MyBind<FpdkLoginModel>(isPost);

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        /// <summary>
        /// 电子税务局登录同步勾选平台数据
        /// </summary>
        public BaseResult DzswjLoginAndFpdkDataSync(bool isPost = false)
        {
            var taskName = "登录电子税务局同步勾选平台数据";
            try
            {
                // Arguments are bound exactly as for the other tax-bureau tasks, and only the task
                // name differs.
                var request = MyBind<FpdkLoginModel>(isPost);


                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        #endregion

        #region 社保免填单服务

        /// <summary>
        /// 社保登录
        /// </summary>
        public BaseResult SocialSecurityLogin(bool isPost = false)
        {
            var taskName = "社保登录";
            try
            {
                // The social-security, housing-fund and annual-report handlers bind LoginModel
                // instead of FpdkLoginModel. Otherwise they follow the same launch path.
                var request = MyBind<LoginModel>(isPost);

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }

        #endregion

        #region 住房公积金免填单服务

        /// <summary>
        /// 住房公积金登录
        /// </summary>
        public BaseResult HousingFundLogin(bool isPost = false)
        {
            var taskName = "住房公积金登录";
            try
            {
                // Binding failures leave request null; it is serialized as "null" and passed on,
                // not rejected.
                var request = MyBind<LoginModel>(isPost);

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }
        #endregion

        #region 企业工商年报免填单服务

        /// <summary>
        /// 企业工商年报登录
        /// </summary>
        public BaseResult EnterpriseBusinessAnnualReportLogin(bool isPost = false)
        {
            var taskName = "企业工商年报登录";
            try
            {
                // Same flow as the other LoginModel tasks, with the annual-report task name.
                var request = MyBind<LoginModel>(isPost);

                return OpenBrowser(new ProcessCallArg()
                {
                    TaskName = taskName,
                    TypeCode = 1,
                    CallJson = JsonConvert.SerializeObject(request)
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, taskName + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }
        #endregion


        private class PCRPAUdateRequest
        {
            public string Requester { get; set; }
        }


        /// <summary>
        /// 绑定请求参数：POST 取请求体，GET 取查询字符串
        /// </summary>
        public T MyBind<T>(bool isPost)
        {
            try
            {
                // POST uses Nancy's model binder on the body. GET builds a JSON object from the
                // query string and lets Json.NET map it onto T.
                if (isPost)
                    return this.Bind<T>();

                // Query keys are copied into a string dictionary, and a key already present is
                // overwritten rather than added twice. For example, "?Khxxid=12&Nsrsbh=abc"
                // becomes {"Khxxid":"12","Nsrsbh":"abc"}. Every value is a string, and Json.NET
                // converts numeric strings such as "12" when the target property is numeric.
                var kv = new Dictionary<string, string>();
                foreach (var item in Request.Query)
                {
                    if (kv.ContainsKey(item))
                    {
                        kv[item] = Request.Query[item];
                    }
                    else
                    {
                        kv.Add(item, Request.Query[item]);
                    }
                }

                return JsonConvert.DeserializeObject<T>(kv.ToJson());
            }
            catch (Exception ex)
            {
                // Any binding failure is logged at INFO level and turned into default(T), which is
                // null for the model classes. Callers receive that null, not an exception.
                LogManager.WriteLogEx(LOGLEVEL.INFO, "参数绑定异常：" + ex.Message + ex.StackTrace);
                return default(T);
            }
        }
    }

}
