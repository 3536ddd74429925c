/*
 * Exposes two HTTP endpoints that check for and start automated tax declaration on the local
 * machine. Both endpoints accept GET, which reads values from the query string, and POST, which
 * binds the request body, and both return a BaseResult instead of throwing. The status endpoint
 * reports, as flags in a response object, whether the CA assistant and declaration applications
 * are installed and whether a USB CA certificate is present. The run endpoint validates its
 * fields, builds a quoted command line with QuoteArgument and launches a separate declaration
 * program without waiting for it to finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Browser.CA;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using Browser.CA.ShangHai;
using Browser.Utils.Processex;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using TechnologyLibrary.Encrypt;
using Browser.Tax;
namespace Browser.Robot.Controllers
{
    /// <summary>
    /// 上海自动申报接口
    /// </summary>
    public class DecController : NancyModule
    {
        /// <summary>
        /// Each route is registered twice so that one handler serves both GET and POST; the boolean
        /// argument only chooses where the request fields are read from.
        /// </summary>
        public DecController()
        {
            Get<BaseResult>("/DecControl/RunDec", p =>
            {
                return Declare();
            });
            Post<BaseResult>("/DecControl/RunDec", p =>
            {
                return Declare(true);
            });
            Get<BaseResult>("/DecControl/PCDecState", p =>
            {
                return PCDecState();
            });
            Post<BaseResult>("/DecControl/PCDecState", p =>
            {
                return PCDecState(true);
            });
        }

        /// <summary>
        /// Builds the status by checking, in turn, the CA assistant, the USB certificate and the
        /// declaration app; any flag not set stays false, and any exception becomes code -60001
        /// with the exception message.
        /// </summary>
        private BaseResult PCDecState(bool ispost = false)
        {
            PCDecStateResponse response;
            PCDecStateRequest request;
            try
            {
                response = new PCDecStateResponse();
                request = new PCDecStateRequest();
                if (ispost)
                {
                    request = this.Bind<PCDecStateRequest>();
                }
                else
                {
                    request = new PCDecStateRequest
                    {
                        AreaCode = this.Request.Query["AreaCode"]
                    };
                }
                // A blank or missing AreaCode ends the request before any registry or device check
                // runs.
                if (String.IsNullOrWhiteSpace(request.AreaCode))
                {
                    return new BaseResult { Code = CustomError.MissingParameter.Code, Msg = "AreaCode不能为空！" };
                }
                //检测CA助手是否有安装
                if (RegistryHelper.CheckInstalled("协卡助手", null))
                {
                    response.IsCAAssistantInstalled = true;
                    CALoadType loadType;
                    // The certificate is read only when a USB device is found and its load type is
                    // USB; otherwise IsCAPluged stays false and a success result is still
                    // returned.
                    if (CAUtility.ExistUSB(out loadType) && loadType == CALoadType.USB)
                    {
                        response.IsCAPluged = true;
                        //读取CA证书信息
                        AllCertInfo allCertInfo = CAUtility.GetCAInfos("usb1", CALoadType.USB);
                        // A null certificate read turns the whole call into an error, discarding
                        // the installation flags already gathered.
                        if (allCertInfo != null)
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "CA信息：" + allCertInfo.ToString().ToSimpleBase64(13));
                            response.CAInfo_Name = allCertInfo.YongHu_TongYongMing;
                            response.CAInfo_SHXYDM = allCertInfo.SHXYDM;
                        }
                        else
                        {
                            LogManager.WriteLogEx(LOGLEVEL.ERROR, "CA信息：" + $"CA信息读取失败！");
                            return new BaseResult { Code = -60001, Msg = "CA信息读取失败!" };
                        }
                    }
                }
                //检查申报应用是否有安装
                if (RegistryHelper.CheckInstalled("eTax@SH 3", null))
                {
                    response.IsDecAppInstalled = true;
                }
                return BaseResult.SuccessResult(response, "OK");
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.ToString());
                return new BaseResult { Code = -60001, Msg = ex.Message };
            }
        }

        /// <summary>
        /// Answers as soon as the child process starts, so a success code means the program was
        /// launched, not that the declaration finished.
        /// </summary>
        private BaseResult Declare(bool ispost = false)
        {
            try
            {
                DecRequest request = new DecRequest();
                if (ispost)
                {
                    request = this.Bind<DecRequest>();
                }
                else
                {
                    request = new DecRequest
                    {
                        UserId = this.Request.Query["UserId"],
                        KhId = this.Request.Query["KhId"],
                        BbCode = this.Request.Query["BbCode"],
                        SbzqCode = this.Request.Query["SbzqCode"],
                        Sbjq = this.Request.Query["Sbjq"]
                    };
                }
                // All five fields are required; if any one is missing, MissingParameter is
                // returned before the executable is looked up.
                if (String.IsNullOrWhiteSpace(request.UserId) || String.IsNullOrWhiteSpace(request.KhId) || String.IsNullOrWhiteSpace(request.Sbjq) || String.IsNullOrWhiteSpace(request.BbCode) || String.IsNullOrWhiteSpace(request.SbzqCode))
                {
                    return new BaseResult { Code = CustomError.MissingParameter.Code, Msg = "UserId、KhId、Sbjq、BbCode、SbzqCode不能为空！" };
                }

                // These four values are read from the query string even on POST and packed into
                // one comma-separated argument, which is passed last to the program.
                var args = string.Join(",", this.Request.Query["LoginAccount"], this.Request.Query["ZjxxId"], this.Request.Query["ZjxxName"], this.Request.Query["ZjAreaCode"]);
                // The relative path is resolved against the current directory and every "\Robot"
                // occurrence is removed, e.g. C:\App\Robot\Declaration\RPAPCDeclaration.exe
                // becomes C:\App\Declaration\RPAPCDeclaration.exe.
                var robotResult = Path.GetFullPath(@"Declaration\RPAPCDeclaration.exe").Replace("\\Robot", "");
                if (File.Exists(robotResult))
                {
                    // Argument order is KhId, BbCode, SbzqCode, Sbjq, UserId, then the packed
                    // values; each is quoted so that spaces or quotes inside a value do not split
                    // it.
                    string execArgs = string.Join(" ", QuoteArgument(request.KhId), QuoteArgument(request.BbCode), QuoteArgument(request.SbzqCode), QuoteArgument(request.Sbjq), QuoteArgument(request.UserId), QuoteArgument((string)args));
                    // Disposing the Process object releases only its handle; the started program
                    // keeps running after this method returns.
                    using (var p = new Process())
                    {
                        p.StartInfo.Arguments = execArgs;
                        p.StartInfo.Verb = "runas";
                        p.StartInfo.FileName = robotResult;
                        p.Start();
                        return CustomError.Success;
                    }
                }
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "/DecControl/RunDec => 没有找到文件" + robotResult);
                return new BaseResult
                {
                    Code = CustomError.Sys_Exception.Code,
                    Msg = "申报执行失败，没有找到自动申报程序"
                };
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
                return new BaseResult { Code = -60001, Msg = ex.Message };
            }
        }

        /// <summary>
        /// 对命令行参数中的空白和引号进行转义
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Values with no space, tab or double quote are returned unchanged, and null becomes
            // an empty string.
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
            {
                return value ?? string.Empty;
            }
            // Follows the usual Windows command-line quoting rules: backslashes are counted and
            // doubled only when they come before a quote or the closing quote. For example, a "b"\
            // becomes "a \"b\"\\" with the outer quotes added.
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Backslashes before a quote are doubled and one more is added so that the
                    // quote itself is escaped.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote is not read as escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Serialized into the success result; the boolean flags default to false, and the two CA
        /// strings are set only when a certificate is read.
        /// </summary>
        class PCDecStateResponse
        {
            /// <summary>
            /// 是否安装了申报应用
            /// </summary>
            public bool IsDecAppInstalled { set; get; }
            /// <summary>
            /// 是否安装了CA助手
            /// </summary>
            public bool IsCAAssistantInstalled { set; get; }
            /// <summary>
            /// CA是否插入
            /// </summary>
            public bool IsCAPluged { set; get; }
            /// <summary>
            /// CA持有人名称
            /// </summary>
            public string CAInfo_Name { get; set; }
            /// <summary>
            /// CA统一社会信用代码
            /// </summary>
            public string CAInfo_SHXYDM { get; set; }
        }
        class PCDecStateRequest
        {
            public string AreaCode { get; set; }
        }
        /// <summary>
        /// Filled by body binding on POST, or on GET from query keys with the same names.
        /// </summary>
        class DecRequest
        {
            public string UserId { get; set; }
            public string KhId { get; set; }
            public string BbCode { get; set; }
            public string Sbjq { get; set; }
            public string SbzqCode { get; set; }
        }
    }
}
