using Browser.Utils.SysCommon.Processex;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace Browser.Utils.SysCommon.Models
{
    /// <summary>
    /// 本机设备信息（日志上报用）
    /// </summary>
    public class Device
    {
        private string cszsVersion;
        private string cszsIniMsg;
        private string browserVersion;
        private int? localIEVersion;
        private string _cpu;
        private string _mac;
        private string _memory;
        private string _osVersion;
        private string _resolution;
        private string _frameworkVersion;

        private Device()
        {
        }

        private static readonly object LockHelper = new object();
        private static volatile Device instance = null;
        public static Device Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (LockHelper)
                    {
                        if (instance == null)
                            instance = new Device();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 财税助手版本号：上级目录的 ObnelixWindowsClient.exe 的产品版本
        /// </summary>
        public string CszsVersion
        {
            get
            {
                if (string.IsNullOrEmpty(cszsVersion))
                {
                    var file = Path.Combine(ProcessUtil.GetMainExePath(), "ObnelixWindowsClient.exe");
                    cszsVersion = File.Exists(file) ? FileVersionInfo.GetVersionInfo(file).ProductVersion : "";
                }
                return cszsVersion;
            }
        }

        /// <summary>
        /// cszs助手配置信息：上级目录的 System.ini
        /// </summary>
        public string CszsIniMsg
        {
            get
            {
                if (string.IsNullOrEmpty(cszsIniMsg))
                {
                    var file = Path.Combine(ProcessUtil.GetMainExePath(), "System.ini");
                    cszsIniMsg = File.Exists(file) ? File.ReadAllText(file) : "";
                }
                return cszsIniMsg;
            }
        }

        /// <summary>
        /// 浏览器版本：程序目录的 Browser.TaxBrowser.exe 的产品版本
        /// </summary>
        public string BrowserVersion
        {
            get
            {
                if (string.IsNullOrEmpty(browserVersion))
                {
                    var file = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.TaxBrowser.exe");
                    browserVersion = File.Exists(file) ? FileVersionInfo.GetVersionInfo(file).ProductVersion : "";
                }
                return browserVersion;
            }
        }

        /// <summary>
        /// 本机IE主版本号，读不到为0
        /// </summary>
        public int LocalIEVersion
        {
            get
            {
                if (localIEVersion == null)
                {
                    int ver = 0;
                    try
                    {
                        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                        {
                            var v = (key?.GetValue("svcVersion") ?? key?.GetValue("Version"))?.ToString();
                            if (!string.IsNullOrEmpty(v))
                            {
                                int.TryParse(v.Split('.')[0], out ver);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "读取IE版本异常：" + ex.Message);
                    }
                    localIEVersion = ver;
                }
                return localIEVersion.Value;
            }
        }

        /// <summary>
        /// 客户端IP
        /// </summary>
        public string ClientIP { get; set; }

        /// <summary>
        /// 客户端省市区域编码
        /// </summary>
        public string ClientAreaCode { get; set; }

        /// <summary>
        /// 客户端省市区域名称--xx省xx市xx区
        /// </summary>
        public string ClientArea { get; set; }

        public string cpu => _cpu ?? (_cpu = ComputerInformationUtil.GetCpuName());

        public string mac => _mac ?? (_mac = ComputerInformationUtil.GetMacAddress());

        public string memory => _memory ?? (_memory = ComputerInformationUtil.GetTotalPhysicalMemory());

        public string osVersion => _osVersion ?? (_osVersion = ComputerInformationUtil.GetSystemType());

        public string resolution => _resolution ?? (_resolution = ComputerInformationUtil.GetSystemResolution());

        /// <summary>
        /// 已安装的 .NET Framework 4.x 版本
        /// </summary>
        public string frameworkVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_frameworkVersion))
                {
                    _frameworkVersion = "0.0";
                    try
                    {
                        using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                        {
                            if (ndpKey?.GetValue("Release") is int releaseKey)
                            {
                                _frameworkVersion = releaseKey >= 528040 ? "4.8" : releaseKey >= 461808 ? "4.7.2" : releaseKey >= 461308 ? "4.7.1"
                                    : releaseKey >= 460798 ? "4.7" : releaseKey >= 394802 ? "4.6.2" : releaseKey >= 394254 ? "4.6.1"
                                    : releaseKey >= 393295 ? "4.6" : releaseKey >= 379893 ? "4.5.2" : releaseKey >= 378675 ? "4.5.1" : "4.5";
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return _frameworkVersion;
            }
        }
    }
}
