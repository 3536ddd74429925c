/*
 * Exposes a local robot host's HTTP endpoints through Nancy: ping routes for liveness, a stop
 * route that shuts down the single host, a route returning serialized installation paths from the
 * registry helper, a User-Agent check, and a desktop robot info lookup. The info lookup reads a
 * robot.info JSON file under a PC_RPA_Robot folder beside the current executable, only while a
 * named provider process is running. It returns that file's Info object only when its IsOnline
 * flag is true; every other outcome is logged and answered with the same -999 error.
 */
using Browser.Robot.HttpHost;
using Browser.Utils;
using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Nancy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;

namespace Browser.Robot.Controllers
{
    public class BaseController : NancyModule
    {
        public BaseController()
        {
            //结束地址
            Post("/FstpRPA/Stop", p =>
            {
                return Stop();
            });

            Get("/FstpRPA/Ping", p =>
            {
                return Ping();
            });

            Post("/FstpRPA/Ping", p =>
            {
                return Ping();
            });

            Post("/FstpRPA/AppsRegistrys", p =>
            {
                return AppsRegistrys();
            });

            Get("/Robot/GetRPAInfo", p =>
            {
                return GetRPAInfo();
            });

            Post("/Robot/GetRPAInfo", p =>
            {
                return GetRPAInfo();
            });

            Get("/Robot/IsInnerApp", p =>
            {
                return IsInnerApp();
            });

            Post("/Robot/IsInnerApp", p =>
            {
                return IsInnerApp();
            });
        }

        public string Ping()
        {
            return BaseResult.Success("Pong");
        }

        public int Stop()
        {
            SingleRPAHost.Stop();
            return 0;
        }

        public string AppsRegistrys()
        {
            return JsonConvert.SerializeObject(Browser.Utils.RegistryUtil.RegistryUtil.FindInstallationPathAll());
        }

        public BaseResult IsInnerApp()
        {
            try
            {
                // With no User-Agent header, FirstOrDefault yields null and the Contains call
                // throws, so the catch below answers -999 rather than -998.
                var userAgent = (Request.Headers["User-Agent"]).FirstOrDefault();
                // This is a substring test, so the token passes wherever it appears in the header.
                if (userAgent.Contains("KG/1.0"))
                {
                    return CustomError.Success;
                }
                else
                {
                    return BaseResult.ErrorResult(-998, "非内部APP访问");
                }
            }
            catch (Exception ex)
            {
                return BaseResult.ErrorResult(-999, "请求发生异常：" + ex.Message);
            }
        }

        public BaseResult GetRPAInfo()
        {
            try
            {
                if (ProcessUtil.Exist("Cysalia.Automation.Provider"))
                {
                    var rpaInfoPath = Path.Combine(ProcessUtil.GetCurExePath(), "PC_RPA_Robot", "robot.info");
                    if (File.Exists(rpaInfoPath))
                    {
                        var rpaInfoStr = File.ReadAllText(rpaInfoPath);
                        if (string.IsNullOrWhiteSpace(rpaInfoStr))
                        {
                            LogManager.Info("桌面机器人信息为空");
                        }
                        else
                        {
                            // Invalid JSON throws here and is logged by the catch below.
                            var r = JObject.Parse(rpaInfoStr);
                            if (r["IsOnline"].ToBool())
                            {
                                // Info is turned back into JSON text and deserialized, so only
                                // groupName and Id reach the caller.
                                return BaseResult.SuccessResult(JsonConvert.DeserializeObject<RpaInfo>(r["Info"].ToString()));
                            }
                            else
                            {
                                LogManager.Info("桌面机器人不在线");
                            }
                        }
                    }
                    else
                    {
                        LogManager.Info("桌面机器人信息不存在");
                    }
                }
                else
                {
                    LogManager.Info("桌面机器人未运行");
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("桌面机器人信息获取异常", ex);
            }
            // Every non-success path, including exceptions, ends here, so callers see one error
            // and only the log tells the causes apart.
            return BaseResult.ErrorResult(-999, "桌面机器人不在线");
        }
    }

    public class RpaInfo
    {
        public string groupName { get; set; }
        public string Id { get; set; }
    }
}
