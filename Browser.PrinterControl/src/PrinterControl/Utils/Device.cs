/*
 * Collects facts about the local machine and the installed client programs into one shared object,
 * which SapAPI serializes as the device part of each log upload. Each value is fetched on first
 * read and stored in a private field for later reads. Sources are the file version resources of
 * programs next to the running exe, a text file, the 32-bit registry view, or
 * ComputerInformationUtil. A getter whose field is still null or empty fetches again, so a lookup
 * that found nothing is retried on the next read. SetVersion can fill two of the version fields
 * ahead of time so that their file lookups are skipped.
 */
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Processex;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;



namespace Browser.PrinterControl.Utils
{

    /// <summary>
    /// Newtonsoft serializes only the public instance properties of this object. Serializing it
    /// therefore runs every lazy getter, which may touch the disk, the registry or hardware queries
    /// during a log upload. The static GUID is not part of that output; WriteLogToServer uses it as
    /// the seq of records it builds.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// "cszsVersion" : "3.0.0.2",      // 财税助手版本号
        /// </summary>
        private String cszsVersion;

        /// <summary>
        /// "cszsIniMsg": "",      // cszs助手配置信息
        /// </summary>
        private String cszsIniMsg;

        /// <summary>
        /// "browserVersion" : "",      // 浏览器版本
        /// </summary>
        private String browserVersion;

        /// <summary>
        /// "robotVersion" : "",        // 机器人版本
        /// </summary>
        private String robotVersion;

        /// <summary>
        /// "browser" : "FireFox",         // 浏览器
        /// </summary>
        private String _browser;

        /// <summary>
        /// "cpu" : "i7",        // CPU型号
        /// </summary>
        private String _cpu;

        /// <summary>
        /// "deviceId" : "445678D5688S99", // 设备唯一ID
        /// </summary>
        private String _deviceId;

        /// <summary>
        /// "mac" : "00-FF-41-D0-F3-17",       // mac地址
        /// </summary>
        private String _mac;

        /// <summary>
        /// "memory" : "8G",         // 内存
        /// </summary>
        private String _memory;

        /// <summary>
        /// "osVersion" : "WIN 10.0",         // 操作系统版本
        /// </summary>
        private String _osVersion;

        /// <summary>
        /// "resolution" : "1024*768",         // 分辨率
        /// </summary>
        private String _resolution;

        /// <summary>
        /// "frameworkVersion" : "4.7", // FrameWork版本
        /// </summary>
        private String _frameworkVersion;

        /// <summary>
        /// 设备ID，和此PC通信时使用
        /// </summary>
        public static string GUID { get; set; } = Guid.NewGuid().ToString().Replace("-","");

        /// <summary>
        /// Private, so that Instance is the only way to obtain a Device.
        /// </summary>
        private Device()
        {
        }

        private static readonly object LockHelper = new object();
        /// <summary>
        /// Marked volatile so that a thread reading it outside the lock sees either null or a fully
        /// constructed object, never a half-built one.
        /// </summary>
        private static volatile Device instance = null;
        public static Device Instance
        {
            get
            {
                // This outer check lets reads skip the lock once the instance exists, which is
                // every read after the first.
                if (instance == null)
                {
                    lock (LockHelper)
                    {
                        // This second check inside the lock stops two threads that both passed the
                        // outer check from each creating their own Device.
                        if (instance == null)
                            instance = new Device();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 当前财税助手版本号（不包含内部版本号信息）
        /// </summary>
        public string CszsVersion
        {
            get
            {
                // Empty means not yet read and not set through SetVersion. A missing file stores
                // an empty string, so the file check runs again on the next read.
                if (string.IsNullOrEmpty(cszsVersion))
                {
                    //获取文件实际版本号
                    var executePath = ProcessUtil.GetCurExePath();
                    var directoryPath = Directory.GetParent(executePath).FullName;
                    // Cuts the exe path at the last separator of its folder path, which gives the
                    // folder one level above the exe's folder. For an exe at C:\A\Browser\x.exe,
                    // directoryPath is C:\A\Browser and its last separator is at index 4. The
                    // first 4 characters of the exe path are C:\A, so the file sought is
                    // C:\A\ObnelixWindowsClient.exe.
                    var ckExecuteFilePath = Path.Combine(executePath.Substring(0, directoryPath.LastIndexOf(Path.DirectorySeparatorChar)),
                        "ObnelixWindowsClient.exe");

                    if (File.Exists(ckExecuteFilePath))
                    {
                        // ProductVersion is the version text from the file's resources and is null
                        // when the file carries none, which the null-or-empty test above treats as
                        // not yet read.
                        cszsVersion = FileVersionInfo.GetVersionInfo(ckExecuteFilePath).ProductVersion;
                    }
                    else
                    {
                        cszsVersion = "";
                    }

                }
                return cszsVersion;
            }
        }

        /// <summary>
        /// 改变客户端版本信息
        /// </summary>
        public void SetVersion(string _cszsVersion, string _browserVersion)
        {
            // Empty arguments are ignored, so this can fill or replace a version but never clear
            // one. A value set here keeps the getters from reading the program files.
            if (!string.IsNullOrEmpty(_cszsVersion))
            {
                this.cszsVersion = _cszsVersion;
            }
            if (!string.IsNullOrEmpty(_browserVersion))
            {
                this.browserVersion = _browserVersion;
            }
        }

        /// <summary>
        /// cszs助手配置信息
        /// </summary>
        public string CszsIniMsg
        {
            get
            {
                if (string.IsNullOrEmpty(cszsIniMsg))
                {
                    var executePath = ProcessUtil.GetCurExePath();
                    // Unlike CszsVersion, this cuts the exe path at its own last separator, so
                    // System.ini is read from the exe's own folder: C:\A\Browser\x.exe gives
                    // C:\A\Browser\System.ini.
                    var systemIniFilePath = Path.Combine(executePath.Substring(0, executePath.LastIndexOf(Path.DirectorySeparatorChar)),
                        "System.ini");
                    if (File.Exists(systemIniFilePath))
                    {
                        // The whole file text is kept as one string and is not parsed.
                        cszsIniMsg = File.ReadAllText(systemIniFilePath);
                    }
                    else
                    {
                        cszsIniMsg = "";
                    }
                }
                return cszsIniMsg;
            }
        }

        /// <summary>
        /// 浏览器版本
        /// </summary>
        public string BrowserVersion
        {
            get
            {
                if (string.IsNullOrEmpty(browserVersion))
                {
                    var executePath = ProcessUtil.GetCurExePath();
                    var directoryPath = Directory.GetParent(executePath).FullName;
                    // The browser program is looked for in the same folder as the running exe, not
                    // one level up as in CszsVersion.
                    var browserFilePath = Path.Combine(directoryPath, "Browser.TaxBrowser.exe");

                    if (File.Exists(browserFilePath))
                    {
                        browserVersion = FileVersionInfo.GetVersionInfo(browserFilePath).ProductVersion;
                    }
                    else
                    {
                        browserVersion = "";
                    }

                    return browserVersion;
                }
                return browserVersion;
            }
        }

        /// <summary>
        /// 机器人版本
        /// </summary>
        public string RobotVersion
        {
            get
            {
                if (string.IsNullOrEmpty(robotVersion))
                {
                    var executePath = ProcessUtil.GetCurExePath();
                    // Same lookup as BrowserVersion: the robot program is looked for in the
                    // running exe's own folder.
                    var robotFilePath = Path.Combine(Directory.GetParent(executePath).FullName, "Browser.Robot.exe");

                    if (File.Exists(robotFilePath))
                    {
                        robotVersion = FileVersionInfo.GetVersionInfo(robotFilePath).ProductVersion;
                    }
                    else
                    {
                        robotVersion = "";
                    }
                    return robotVersion;
                }
                return robotVersion;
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

        /// <summary>
        /// 浏览器名称
        /// </summary>
        public string browser
        {
            get
            {
                // Whitespace also counts as unset here and in the hardware getters below, while
                // the version getters test only for null or empty.
                if (string.IsNullOrWhiteSpace(_browser))
                {
                    _browser = ComputerInformationUtil.GetDefaultWebBrowser();
                }
                return _browser;
            }
        }

        /// <summary>
        /// 手机品牌
        /// </summary>
        public string brand { get; set; }

        /// <summary>
        /// 手机型号
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// CPU型号
        /// </summary>
        public string cpu
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_cpu))
                {
                    _cpu = ComputerInformationUtil.GetCpuName();
                }
                return _cpu;
            }
        }

        /// <summary>
        /// 设备唯一ID
        /// </summary>
        public string deviceId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_deviceId))
                {
                    // Filled by the same GetMacAddress call that mac uses, not by the random GUID.
                    _deviceId = ComputerInformationUtil.GetMacAddress();
                }
                return _deviceId;
            }
        }

        /// <summary>
        /// mac地址
        /// </summary>
        public string mac
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_mac))
                {
                    _mac = ComputerInformationUtil.GetMacAddress();
                }
                return _mac;
            }
        }

        /// <summary>
        /// 设备总内存(mb,k,gb前缀)
        /// </summary>
        public string memory
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_memory))
                {
                    // The text format of the memory figure comes from ComputerInformationUtil.
                    _memory = ComputerInformationUtil.GetTotalPhysicalMemory();
                }
                return _memory;
            }
        }

        /// <summary>
        /// 系统版本
        /// </summary>
        public string osVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_osVersion))
                {
                    _osVersion = ComputerInformationUtil.GetSystemType();
                }
                return _osVersion;
            }
        }

        /// <summary>
        /// 设备分辨率-长宽逗号连接
        /// </summary>
        public string resolution
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_resolution))
                {
                    _resolution = ComputerInformationUtil.GetSystemResolution();
                }
                return _resolution;
            }
        }

        /// <summary>
        /// Reads the .NET Framework 4.x Release number from the 32-bit registry view under
        /// HKEY_LOCAL_MACHINE and turns it into a version string. A missing key or value, an
        /// unexpected value type, too low a number, or any exception gives 0.0.
        /// </summary>
        public string frameworkVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_frameworkVersion))
                {
                    const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
                    const string DefaultValue = "0.0";
                    try
                    {
                        // OpenSubKey returns null when the subkey does not exist. The ?. on the
                        // next line then yields null, which lands in the non-int branch; the using
                        // block disposes the key on every return path.
                        using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
                        {
                            object valueObject = ndpKey?.GetValue("Release");
                            int releaseKey;
                            // A DWORD value comes back from the registry API as a boxed int. Any
                            // other type, or no value at all, returns the default at once.
                            if (valueObject is int)
                            {
                                 releaseKey = (int)valueObject;
                            }
                            else
                            {
                                return DefaultValue;
                            }
                            // Thresholds are tested from highest to lowest, so the first one the
                            // Release number reaches decides the result. For example, 461814 is
                            // below 528040 but reaches 461808, giving 4.7.2. Version(4,
                            // 8).ToString() prints only the parts given, so the result is 4.8.
                            if (releaseKey >= 528040)
                                return new System.Version(4, 8).ToString();
                            if (releaseKey >= 461808)
                                return new System.Version(4, 7, 2).ToString();
                            if (releaseKey >= 461308)
                                return new System.Version(4, 7, 1).ToString();
                            if (releaseKey >= 460798)
                                return new System.Version(4, 7).ToString();
                            if (releaseKey >= 394802)
                                return new System.Version(4, 6, 2).ToString();
                            if (releaseKey >= 394254)
                                return new System.Version(4, 6, 1).ToString();
                            if (releaseKey >= 393295)
                                return new System.Version(4, 6).ToString();
                            if (releaseKey >= 379893)
                                return new System.Version(4, 5, 2).ToString();
                            if (releaseKey >= 378675)
                                return new System.Version(4, 5, 1).ToString();
                            // A Release number below 378389 passes none of these tests and reaches
                            // the default after the using block.
                            if (releaseKey >= 378389)
                                return new System.Version(4, 5).ToString();
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // Reached when Release is below every threshold or when an exception was
                    // swallowed by the empty catch.
                    return DefaultValue;
                }
                return _frameworkVersion;
            }
        }
    }
}
