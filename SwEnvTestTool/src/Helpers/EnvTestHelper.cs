/*
 * Checks and repairs the host setup that a desktop tax browser needs, and drives a few Windows
 * shell dialogs. It covers the .NET Framework version, free memory, reachability of a URL, the
 * Internet Explorer version and zone settings, root certificates, installed software, file
 * integrity and updates, and the default PDF association. Checks and fixes share static state, so
 * call order matters. CheckEnvIE rebuilds InternetNeedSetSafeLevelItems,
 * IntranetNeedSetSafeLevelItems and XrSiteAddressList, which SetEnvIE then applies and drains.
 * CheckFileIntegrity fills RepairFiles for RepairFileIntegrity. GetDownLoadUrl sets ZipPackName,
 * CefLibDownLoadUrl and VersionFileUrl before the download and version code reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Browser.Utils;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;
using Microsoft.Win32;
using SwEnvTestTool.Models;

namespace SwEnvTestTool.Helpers
{
    public partial class EnvTestHelper
    {
        // A constant for the Internet Zone
        private const int InternetDefaultValue = 69632; // 69632 -> 16进制换算 -> 0x11000

        // A constant for the Intranet Zone
        private const int IntranetDefaultValue = 65536;

        /// <summary>
        ///     "弹出窗口管理器"键
        /// </summary>
        private const string PopWinSubKey = "1601";

        /// <summary>
        /// Each of these named constants holds the same four-digit value name as the matching entry
        /// in SafeLevelItems; the zone checks and fixes below loop over SafeLevelItems.
        /// </summary>
        private const string ActiveX控件自动提示 = "2201";
        private const string 对标记为可安全执行脚本的ActiveX控件执行脚本 = "1405";
        private const string 对没有标记为安全的ActiveX控件进行初始化和脚本运行 = "1201";
        private const string 二进制和脚本行为 = "2000";
        private const string 下载已签名的ActiveX控件 = "1001";
        private const string 下载未签名的ActiveX控件 = "1004";
        private const string 允许ActiveX筛选 = "2702";
        private const string 允许Scriptlet = "1209";
        private const string 允许运行以前未使用的ActiveX控件而不提示 = "1208";
        private const string 运行ActiveX控件和插件 = "1200";

        /// <summary>
        /// Set by GetDownLoadUrl to the upgrade flag plus ".zip", with an "_&lt;env&gt;" suffix
        /// outside production. RepairFileIntegrity uses it both as the last URL segment and as the
        /// local file name, so GetDownLoadUrl must run first or the value stays null.
        /// </summary>
        private static string ZipPackName { get; set; }
        /// <summary>
        /// The file name the runtime package is saved under, in the install root, while ceflib is
        /// being repaired; the file is deleted after a successful unpack.
        /// </summary>
        private static string CefLibZipName { get; set; } = "ceflib.zip";
        /// <summary>
        /// Set by GetDownLoadUrl from the ini entry Base/CeflibUrl, with a different default for
        /// production and for other environments; it stays null until that method has run.
        /// </summary>
        private static string CefLibDownLoadUrl { get; set; }
        /// <summary>
        /// Set by GetDownLoadUrl to the market URL plus the upgrade flag plus ".json".
        /// CheckFilesNeedUpdate fetches it and reads the "IncrementVersion" field from the
        /// response.
        /// </summary>
        private static string VersionFileUrl { get; set; }

        /// <summary>
        ///     修复文件前需要关闭的进程名称
        /// </summary>
        private static List<string> _progressName = new List<string>
        {
            "Browser.TaxBrowser", "Browser.Robot", "Browser.Update", "AttachTool"
        };

        /// <summary>
        ///     校验版本的文件名称
        /// </summary>
        private static readonly List<string> _checkVersionfilesName = new List<string>
        {
            "Browser.TaxBrowser.exe",
            "Browser.Robot.exe"
        };

        /// <summary>
        /// Compares the whole OS version with 6.2, so any later version also counts: 6.1 gives
        /// false, while 6.3 and 10.0 give true.
        /// </summary>
        public static bool IsWindows8 =>
            Environment.OSVersion.Version
                .CompareTo(new Version(6, 2)) >= 0;

        /// <summary>
        /// Requires an NT platform and an exact 6.1 match, so 6.2 or 10.0 gives false.
        /// </summary>
        public static bool IsWindows7 =>
            Environment.OSVersion.Platform == PlatformID.Win32NT &&
            Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1;

        //存储修复列表，存储了相对路径
        private static List<string> RepairFiles = new List<string>();

        /// <summary>
        /// Zone value names that CheckEnvIE requires to be 0 in zones 3, 1 and 2. A name that is
        /// missing from a zone key is ignored; only a present non-zero value is queued for
        /// SetEnvIE.
        /// </summary>
        public static List<string> SafeLevelItems = new List<string>
        {
            // ActiveX 控件自动提示
            "2201",
            // 对标记为可安全执行脚本的 ActiveX 控件执行脚本
            "1405",
            // 对没有标记为安全的 ActiveX 控件进行初始化和脚本运行
            "1201",
            // 二进制和脚本行为
            "2000",
            // 下载已签名的 ActiveX 控件
            "1001",
            // 下载未签名的 ActiveX 控件
            "1004",
            // 允许 ActiveX 筛选
            "2702",
            // 允许 Scriptlets
            "1209",
            // 允许运行以前未使用的 ActiveX 控件而不提示
            "1208",
            // 运行 ActiveX 控件和插件
            "1200"
        };

        /// <summary>
        /// Rebuilt on every CheckEnvIE call with the names whose zone 3 value is present and
        /// non-zero. SetEnvIE writes 0 to exactly these names, so it changes nothing in zone 3
        /// until CheckEnvIE has run.
        /// </summary>
        public static List<string> InternetNeedSetSafeLevelItems = new List<string>();

        /// <summary>
        /// Collects non-zero names from both zone 1 and zone 2, so a name failing in both zones
        /// appears twice. SetEnvIE applies the whole list to both zones and writes a value only
        /// where it is still non-zero.
        /// </summary>
        public static List<string> IntranetNeedSetSafeLevelItems = new List<string>();

        //需要新添加的税局站点的地址
        public static List<string> XrSiteAddressList = new List<string>();

        //系统中全部已安装软件。
        public static List<Tuple<string, string>> GInstalledSoftware = new List<Tuple<string, string>>();

        //系统中已安装的PDF阅读软件。
        public static List<Tuple<string, string>> GInstalledSoftwareSpecial = new List<Tuple<string, string>>();

        #region 实现默认应用查询功能

        /// <summary>
        ///     定义设置默认项目的许可等级
        /// </summary>
        public enum ASSOCIATIONLEVEL
        {
            /// <summary>
            ///     应用默认注册
            /// </summary>
            AL_MACHINE,

            /// <summary>
            /// These members are marshalled as 32-bit integers to the COM interface below, so their
            /// order fixes the values 0, 1 and 2 and must not change; QueryCurrentDefault passes
            /// this middle value.
            /// </summary>
            AL_EFFECTIVE,

            /// <summary>
            ///     用户自定义
            /// </summary>
            AL_USER
        }

        /// <summary>
        ///     定义设置默认项目的关联类型
        /// </summary>
        public enum ASSOCIATIONTYPE
        {
            /// <summary>
            ///     按文件类型
            /// </summary>
            AT_FILEEXTENSION,

            /// <summary>
            ///     按地址协议
            /// </summary>
            AT_URLPROTOCOL,

            /// <summary>
            ///     StartMenu项目
            /// </summary>
            AT_STARTMENUCLIENT,

            /// <summary>
            ///     按文件MIME类型
            /// </summary>
            AT_MIMETYPE
        }

        #endregion

        #region 实现设置默认应用功能

        /// <summary>
        /// Called once at the end of CreateAssociation, after all registry writes, with no item
        /// pointers.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);


        /// <summary>
        /// Selects where CreateAssociation writes the extension and ProgID keys: ClassesRoot writes
        /// at the root of that hive, while CurrentUser and LocalMachine write under
        /// Software\Classes.
        /// </summary>
        public enum KeyHiveSmall
        {
            ClassesRoot = 0,
            CurrentUser = 1,
            LocalMachine = 2
        }

        #endregion

        #region 唤起默认应用选择框方式2

        /// <summary>
        /// Sequential layout keeps the fields in declaration order for the native call, so fields
        /// must not be added, removed or reordered. The import has no CharSet, so the ANSI entry
        /// point is bound, which matches the LPStr string fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHELLEXECUTEINFO
        {
            /// <summary>
            /// Must hold the marshalled size of this struct; ShowFileProperties fills it with
            /// Marshal.SizeOf before calling ShellExecuteEx.
            /// </summary>
            public int cbSize;
            /// <summary>
            /// Receives SEE_MASK_INVOKEIDLIST in ShowFileProperties so that the "properties" verb
            /// in lpVerb is carried out on lpFile.
            /// </summary>
            public uint fMask;
            public IntPtr hwnd;

            [MarshalAs(UnmanagedType.LPStr)] public string lpVerb;

            [MarshalAs(UnmanagedType.LPStr)] public string lpFile;

            [MarshalAs(UnmanagedType.LPStr)] public string lpParameters;

            [MarshalAs(UnmanagedType.LPStr)] public string lpDirectory;
            /// <summary>
            /// Set to SW_SHOW so the properties window opens visible.
            /// </summary>
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;

            [MarshalAs(UnmanagedType.LPStr)] public string lpClass;

            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// Passed as nShow when the file properties window is launched.
        /// </summary>
        private const int SW_SHOW = 5;
        /// <summary>
        /// Combined into fMask together with the "properties" verb in ShowFileProperties.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 12;

        #endregion

        #region 唤起打开方式选择框使用方式3开始

        //定义打开方式选择框
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHOpenWithDialog(
            IntPtr hWndParent
            , ref tagOPENASINFO oOAI);

        //定义打开方式选择框的入参
        struct tagOPENASINFO
        {
            /// <summary>
            /// Full path of the file the dialog is shown for, marshalled as a wide string to match
            /// the Unicode import of SHOpenWithDialog.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string cszFile;

            /// <summary>
            /// DoOpenFileWith passes an empty string here and relies on the file name alone.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string cszClass;

            /// <summary>
            /// Marshalled as I4 so the combined flag bits are passed through as a plain integer.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)] //指定结构体的flags 数据形式
            public tagOPEN_AS_INFO_FLAGS oaifInFlags;
        };

        //打开方式选择框的入参取值约定，被输入参数oaifInFlags 使用
        [Flags()]
        enum tagOPEN_AS_INFO_FLAGS
        {
            // 可以通过对话框完成剩余未指定的约定
            OAIF_ALLOW_REGISTRATION = 0x00000001,
            //将会完成文件关联
            OAIF_REGISTER_EXT = 0x00000002,
            //执行文件
            OAIF_EXEC = 0x00000004,
            //将时强制更新文件关联
            OAIF_FORCE_REGISTRATION = 0x00000008,
            //隐藏不在OAIF_ALLOW_REGISTRATION中指定的内容
            OAIF_HIDE_REGISTRATION = 0x00000020,
            //lpcszFile是不是一种协议name://value的形式
            OAIF_URL_PROTOCOL = 0x00000040,
            /// <summary>
            /// DoOpenFileWith does not set this flag; it sends only ALLOW_REGISTRATION combined
            /// with FORCE_REGISTRATION, which is 0x1 | 0x8 = 0x9.
            /// </summary>
            OAIF_FILE_IS_URI = 0x00000080
        };

        #endregion

        #region .Net framework版本检查

        /// <summary>
        /// Returns true when the highest "Version" string found under the NDP registry key is not
        /// lower than the requested string. The comparison is by text, not numeric: found
        /// "4.8.09032" against requested "4.5" compares '8' with '5' and returns true.
        /// </summary>
        public static bool GetDotNetVersion(string version)
        {
            // Starting from "0" means that any real version string replaces it. If no subkey
            // yields a version, "0" is compared with the request, which for a normal request gives
            // false.
            var ret = "0";

            try
            {
                // An empty machine name opens the local machine's hive. A missing NDP key gives
                // null here; the resulting exception is caught below and the method returns false.
                using (var ndpKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "")
                    .OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
                {
                    // Only subkeys named like "v4" or "v3.5" are read; other subkeys under NDP are
                    // skipped.
                    foreach (var versionKeyName in ndpKey.GetSubKeyNames())
                        if (versionKeyName.StartsWith("v"))
                        {
                            var versionKey = ndpKey.OpenSubKey(versionKeyName);

                            //获取.NET Framework版本值
                            var name = (string) versionKey.GetValue("Version", "");

                            //比较.NET Framework版本,选择最新版本
                            if (string.Compare(name, ret) >= 0) ret = name;
                            //若是“Client Profile”或“Full”版本中不包含Version值，获取其子项的Version值
                            if (name == "") //不包含Version值
                                foreach (var subKeyName in versionKey.GetSubKeyNames())
                                {
                                    // Reached when a version key has no Version value of its own;
                                    // each child key, such as Client or Full, is read and compared
                                    // instead. The empty name compared just before ranks lowest,
                                    // so it never replaces ret.
                                    name = (string) versionKey.OpenSubKey(subKeyName).GetValue("Version", "");
                                    if (string.Compare(name, ret) >= 0) ret = name;
                                }
                        }
                }

                // ret now holds the highest version seen, and it is compared with the request by
                // the same text ordering.
                return string.Compare(ret, version) >= 0;
            }
            catch (Exception e)
            {
                // Any registry failure, such as a missing key, null subkey or denied access, is
                // reported as "not satisfied".
                return false;
            }
        }

        #endregion
        #region 判断内存是否满足

        /// <summary>
        /// Reads FreePhysicalMemory (in kilobytes) from WMI and converts it to bytes; for example
        /// 2,097,152 KB becomes 2,147,483,648 bytes. Returns 0 when no instance has the property,
        /// and the last instance wins if there are several.
        /// </summary>
        public static long MemoryAvailable
        {
            get
            {
                long memoryAvailable = 0;
                var moc = new ManagementClass("Win32_OperatingSystem");
                foreach (var mo in moc.GetInstances())
                    if (mo["FreePhysicalMemory"] != null)
                        memoryAvailable = 1024L * long.Parse(mo["FreePhysicalMemory"].ToString());
                return memoryAvailable;
            }
        }

        /// <summary>
        /// value is in megabytes. Each read of MemoryAvailable runs a fresh WMI query, so this runs
        /// two queries. Integer division gives whole megabytes: 2,147,483,648 bytes / 1024 / 1024 =
        /// 2048, which is greater than a value of 1500, so the result is true.
        /// </summary>
        public static bool IsMemoryOverValue(double value)
        {
            return MemoryAvailable > 0 && MemoryAvailable / 1024 / 1024 > value;
        }

        #endregion
        #region 判断网络是否连接正常

        /// <summary>
        /// True only when the GET request gets a 200 response within 3 seconds. Other success codes
        /// fall through to false, and HTTP errors and timeouts arrive as WebException and also give
        /// false. Other exceptions, such as a malformed address, are not caught here and reach the
        /// caller.
        /// </summary>
        public static bool IsConnectWebAddress(string address)
        {
            try
            {
                var webRequest = (HttpWebRequest) WebRequest.Create(address);
                webRequest.Timeout = 3000;
                var httpWebResponse = (HttpWebResponse) webRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    httpWebResponse.Close();
                    return true;
                }
            }
            catch (WebException ex)
            {
                return false;
            }

            return false;
        }

        #endregion

        #region 获取IP定位CIDT

        /// <summary>
        /// Looks up an area code for the machine's public IP from a configurable endpoint, by text
        /// splitting rather than a JSON parser. For a response of var returnCitySN = {"cid":
        /// "123456", "cname": "X"}; the wrapper is removed, the text is split on commas and then on
        /// colons, giving "123456". Returns an empty string when the lookup fails, and keeps "00"
        /// if the fallback cannot replace it.
        /// </summary>
        public static string GetLocalWebIPCid()
        {
            string cidT = string.Empty;

            // 1、获取域名（这里调sohu的接口）
            // 这里解决了原有的三种局限性（1、调用外网接口获取不到IP定位。2、外网调用http会返回403 3、禁止访问外网的相关措施.)
            // 请求返回内容形如： var returnCitySN = {"cip": ..., "cid": ..., "cname": ...}
            try
            {
                // 发起http GET请求
                string responseStr = string.Empty;
                // The endpoint comes from the ini entry Api/IpCityUrl, with a built-in default;
                // the 5 second timeout below bounds this first request only.
                WebRequest webRequest = System.Net.WebRequest.Create(new Uri(BrowserIni.GetStringValue("Api", "IpCityUrl", "http://pv.sohu.com/cityjson?ie=utf-8")));
                webRequest.Proxy = null; // 禁止寻找代理，省去解析代理的时间消耗
                webRequest.Timeout = 5000;
                using (Stream oStreamIn = webRequest.GetResponse().GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(oStreamIn, Encoding.UTF8))
                    {
                        responseStr = streamReader.ReadToEnd();
                        // 分割获取cid
                        responseStr =
                            responseStr.Replace("var returnCitySN = ", string.Empty).Trim(new char[] {';'});
                    }
                }

                // Without a "cid" key the method skips all parsing and returns the empty string at
                // the end.
                if (responseStr.Contains("\"cid\""))
                {
                    // The whole response contains the key, so some comma segment must contain it
                    // and FirstOrDefault cannot be null here. Splitting on ':' with empty entries
                    // removed separates the key from its value.
                    string[] tempArr = responseStr.Split(',').FirstOrDefault(a => a.Contains("\"cid\""))
                        .Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                    // A value that itself contains ':' produces more than two parts, and cidT then
                    // stays empty.
                    if (tempArr.Length == 2)
                    {
                        cidT = (tempArr[1]).Replace("\"", "").Replace(" ", "");
                        // 拿不到的情况下备用获取方式
                        if (cidT == "00")
                        {
                            // The value "00" is taken as an unresolved lookup. The second endpoint
                            // comes from Api/IpJsonUrl and is searched for a "cityCode" segment;
                            // this request sets no timeout, so the request's default applies.
                            WebRequest webRequest2 = System.Net.WebRequest.Create(new Uri(
                                BrowserIni.GetStringValue("Api", "IpJsonUrl", "http://whois.pconline.com.cn/ipJson.jsp?callback=ipJson")));
                            webRequest2.Proxy = null; // 禁止寻找代理，省去解析代理的时间消耗
                            using (Stream oStreamIn = webRequest2.GetResponse().GetResponseStream())
                            {
                                using (StreamReader streamReader = new StreamReader(oStreamIn, Encoding.UTF8))
                                {
                                    responseStr = streamReader.ReadToEnd();
                                    var result = responseStr
                                        .Split(',')
                                        .FirstOrDefault(a => a.Contains("cityCode"));
                                    if (result != null)
                                    {
                                        string[] tempArr2 = result
                                            .Split(new char[] {':'});
                                        // When no "cityCode" segment of two parts is found, cidT
                                        // keeps "00" and that is what the method returns.
                                        if (tempArr2.Length == 2) cidT = (tempArr2[1]).Replace("\"", "").Replace(" ", "");
                                    }
                                }
                            }
                        }

                        return cidT;
                    }
                }
            }
            catch
            {
                // ignored
            }

            // Any exception ends up here; if the fallback request throws, cidT has already been
            // set to "00" and that is returned instead of an empty string.
            return cidT;
        }

        /// <summary>
        /// Tries four registry locations in a fixed order and stops at the first key that exists,
        /// even if its default value is empty. The default value is used as the executable path,
        /// and the file version of that path is returned; the result is an empty string when no key
        /// or value is found.
        /// </summary>
        public static string GetVersion()
        {
            var key = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet\IEXPLORE.EXE\shell\open\command");
            if (key == null)
            {
                key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet\IEXPLORE.EXE\shell\open\command");
                if (key == null)
                {
                    key = Registry.ClassesRoot.OpenSubKey(@"Applications\iexplore.exe\shell\open\command");
                    if (key == null)
                    {
                        key = Registry.LocalMachine.OpenSubKey(
                            @"SOFTWARE\Classes\Applications\iexplore.exe\shell\open\command");
                    }
                }
            }

            var regPath = key?.GetValue(string.Empty)?.ToString();
            if (!string.IsNullOrEmpty(regPath))
                return FileVersionInfo.GetVersionInfo(regPath)?.FileVersion;
            return string.Empty;
        }

        /// <summary>
        /// Takes the text before the first dot, so "11.00.19041.1" gives 11. An empty version gives
        /// Split a single empty item, Convert.ToInt32("") throws, and the catch leaves 0.
        /// </summary>
        public static int GetMajorVersion()
        {
            var ret = 0;

            try
            {
                ret = Convert.ToInt32(GetVersion()?.Split('.')[0] ?? "0");
            }
            catch (Exception e)
            {
            }

            return ret;
        }

        /// <summary>
        /// Combines the installed major version with the emulation value set for the browser exe.
        /// Installed 9 with emulation 11 returns 9; installed 11 with emulation 11 returns 11; with
        /// no emulation entry the method returns 0 whatever is installed.
        /// </summary>
        public static int GetLocalIEVersion()
        {
            int IeVersion = 0, UserSetIeve = 0;

            IeVersion = GetMajorVersion();

            UserSetIeve = GetBrowseIEVersion();

            if (IeVersion < UserSetIeve && UserSetIeve != 0) return IeVersion;

            return UserSetIeve;
        }

        /// <summary>
        /// Reads the FEATURE_BROWSER_EMULATION value for "Browser.TaxBrowser.exe" under the current
        /// user and divides it by 1000: 11001 gives 11 and 10000 gives 10. A missing key or value
        /// returns 0.
        /// </summary>
        public static int GetBrowseIEVersion()
        {
            int r = 0;
            //浏览器模拟表版本位置 
            string Registry_IEWla_key =
                @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            var Emulation =
                Registry.CurrentUser.OpenSubKey(Registry_IEWla_key, true)?.GetValue("Browser.TaxBrowser.exe", "无此项") ?? "无此项";
            // The "无此项" text is a sentinel for a missing value. The parse is not inside a try
            // block, so a non-numeric value throws to the caller.
            if (Emulation.ToString() != "无此项") r = int.Parse(Emulation.ToString()) / 1000;
            return r;
        }

        #endregion
        #region IE环境检查

        /// <summary>
        ///     检查网报系统的IE环境是否满足要求
        /// </summary>
        public static IEEnvError CheckEnvIE()
        {
            // Runs the checks in a fixed order and returns the first failing category: zone
            // levels, then the popup setting, then the protocol bits, then the trusted sites. Any
            // exception returns 技术异常. Because the method returns early, later categories are not
            // examined, and XrSiteAddressList is not rebuilt when an earlier check fails.
            try
            {
                var RCU = Registry.CurrentUser;
                // Internet区域的安全值是3
                var INTERNET = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\3";
                // Intranet 区域的安全值是1
                var intranet = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\1";
                // 本地Window的安全值是2
                var local = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\2";

                // 弹出窗口必须设置为 允许
                var PopupWindow = "SOFTWARE\\Microsoft\\Internet Explorer\\New Windows";

                // 允许的协议
                var Protocol = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";

                // 受信任的站点
                var TrustEnv = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains";

                // The lists are replaced on each run so that entries from an earlier check do not
                // reach SetEnvIE.
                InternetNeedSetSafeLevelItems = new List<string>();
                IntranetNeedSetSafeLevelItems = new List<string>();

                var internet = RCU.OpenSubKey(INTERNET, true);
                // The null check sits inside the loop, so a missing zone 3 key only makes each
                // pass do nothing.
                foreach (var item in SafeLevelItems)
                    if (internet != null)
                    {
                        var val = internet.GetValue(item, "无此项");
                        // Example: a zone value "1200" stored as 3 is queued, one stored as 0 is
                        // not, and a missing one is skipped through the sentinel.
                        if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 0)
                            InternetNeedSetSafeLevelItems.Add(item);
                    }

                var intranetRegKey = RCU.OpenSubKey(intranet, true);
                if (intranetRegKey != null)
                    foreach (var item in SafeLevelItems)
                    {
                        var val = intranetRegKey.GetValue(item, "无此项");
                        if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 0)
                            IntranetNeedSetSafeLevelItems.Add(item);
                    }

                // Zone 2 findings go into the intranet list as well; SetEnvIE later writes that
                // list to both zone 1 and zone 2.
                var localRegKey = RCU.OpenSubKey(local, true);
                if (localRegKey != null)
                    foreach (var item in SafeLevelItems)
                    {
                        var val = localRegKey.GetValue(item, "无此项");
                        if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 0)
                            IntranetNeedSetSafeLevelItems.Add(item);
                    }

                if (InternetNeedSetSafeLevelItems.Count > 0 || IntranetNeedSetSafeLevelItems.Count > 0)
                    return IEEnvError.安全等级异常;

                var popupWindow = RCU.OpenSubKey(PopupWindow, true);
                if (popupWindow != null)
                {
                    var val = popupWindow.GetValue("PopupMgr", "无此项");
                    // A present PopupMgr value must equal 1; if the value is missing, this check
                    // passes.
                    if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 1)
                        return IEEnvError.启用弹出窗口阻止程序设置异常;
                }

                var protocol = RCU.OpenSubKey(Protocol, true);
                if (protocol != null)
                {
                    var val = protocol.GetValue("SecureProtocols", "无此项");
                    // Every bit of 0xA80 must be set. 0xA80 itself passes, whereas 0x0A0 & 0xA80 =
                    // 0x080 fails. A missing value passes.
                    if (val.ToString() != "无此项" && (int.Parse(val.ToString()) & 0xA80) != 0xA80)
                        // SSL 3.0 IE8之后取消
                        return IEEnvError.TLS设置异常;
                }

                // The list is rebuilt only when this point is reached; if the Domains key is
                // missing, the list stays empty and the check passes.
                XrSiteAddressList = new List<string>();
                var trustEnv = RCU.OpenSubKey(TrustEnv, true);
                if (trustEnv != null)
                {
                    // The folder of the running executable with "\SwTool" removed, so a tool
                    // running from C:\App\SwTool scans C:\App for business DLLs.
                    var di = new DirectoryInfo(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName)
                        .Replace("\\SwTool", ""));

                    //获取当前系统的所有文件，如果不从当前系统获取的话，税局代码的版本可能又变了
                    var files = di.GetFiles();
                    // Sorting by full path fixes the order of the site names collected below.
                    var systemFiles = files.OrderBy(a => a.FullName);

                    List<string> checksitenames = new List<string>();
                    //Sw税局站点判断修改为 软件业务集合匹配税局站点
                    Regex regex = new Regex(@"Browser.TaxBusiness.([A-Za-z]+).dll");

                    foreach (var system in systemFiles)
                        if (regex.IsMatch(system.FullName))
                        {
                            // The full path is split on every dot and must give exactly four
                            // parts. C:\App\Browser.TaxBusiness.Xx.dll gives C:\App\Browser,
                            // TaxBusiness, Xx and dll, so the area part is "Xx". A dot anywhere in
                            // the folder path makes more parts, and the file is skipped.
                            string[] stringsplit = system.FullName.Split(new[] {'.'},
                                StringSplitOptions.RemoveEmptyEntries);
                            if (stringsplit.Length == 4)
                            {
                                string areajc = stringsplit[2].ToLower();

                                // Builds a host name from a fixed prefix and suffix around the
                                // lowercased area part.
                                checksitenames.Add("etax." + areajc + ".chinatax" + ".gov" + ".cn");
                            }
                        }

                    var cidT = GetLocalWebIPCid();
                    var enumQ = EtaxUrlTable.ToFpdkAreaType(cidT);
                    var enumQModel =
                        EtaxUrlTable.TaxUrlTableList.FirstOrDefault(a => a.FpdkAreaType == enumQ);
                    if (enumQModel != null)
                    {
                        //截取地址
                        var spliteValue = enumQModel.EtaxUrl.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
                        checksitenames.Add(spliteValue[1]);
                    }

                    // Each expected host must equal an existing Domains subkey name exactly,
                    // including case. Every host without a match is queued for SetEnvIE, and a
                    // host collected twice is queued twice.
                    var subNames = trustEnv.GetSubKeyNames();

                    foreach (var item in checksitenames)
                    {
                        var exists = subNames.FirstOrDefault(a => item == a);
                        if (exists == null)
                        {
                            XrSiteAddressList.Add(item);
                        }
                    }

                    if (XrSiteAddressList.Count > 0) return IEEnvError.信任站点设置异常;
                }

                return IEEnvError.正常;
            }
            catch (Exception ex)
            {
                // Registry parse or access failures land here; the network lookup catches its own
                // errors and never triggers this branch.
                return IEEnvError.技术异常;
            }
        }

        /// <summary>
        /// Applies what the last CheckEnvIE recorded: zone values set to 0, PopupMgr set to 1,
        /// SecureProtocols rewritten, and trusted-site keys created. It logs the click with code
        /// "104" first. It returns false on the first exception, leaving later steps undone.
        /// </summary>
        public static bool SetEnvIE()
        {
            try
            {
                MainWindow.WriteServerLogTask("点击重置IE环境按钮", "104");
                var RCU = Registry.CurrentUser;
                // Internet区域的安全值是3
                var INTERNET = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\3";
                // Intranet 区域的安全值是1
                var intranet = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\1";
                // 本地Window的安全值是2
                var local = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\2";
                // 弹出窗口必须设置为 允许
                var PopupWindow = "SOFTWARE\\Microsoft\\Internet Explorer\\New Windows";

                // 允许的协议
                var Protocol = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";

                // 受信任的站点
                var TrustEnv = "SOFTWARE\\MICROSOFT\\WINDOWS\\CURRENTVERSION\\INTERNET SETTINGS\\ZONEMAP\\Domains";

                var internet = RCU.OpenSubKey(INTERNET, true);
                // Each value is read again and written only if it is still present and non-zero;
                // SetValue with an int writes a DWORD.
                if (internet != null)
                    foreach (var item in InternetNeedSetSafeLevelItems)
                    {
                        var val = internet.GetValue(item, "无此项");
                        if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 0)
                            internet.SetValue(item, 0);
                    }

                var intranetRegKey = RCU.OpenSubKey(intranet, true);
                if (intranetRegKey != null)
                    foreach (var item in IntranetNeedSetSafeLevelItems)
                    {
                        var val = intranetRegKey.GetValue(item, "无此项");
                        if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 0)
                            intranetRegKey.SetValue(item, 0);
                    }

                var localRegKey = RCU.OpenSubKey(local, true);
                // The local zone is written from the intranet list, matching how CheckEnvIE filled
                // that list from both zones.
                if (localRegKey != null)
                    foreach (var item in IntranetNeedSetSafeLevelItems)
                    {
                        var val = localRegKey.GetValue(item, "无此项");
                        if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 0)
                            localRegKey.SetValue(item, 0);
                    }

                var popupWindow = RCU.OpenSubKey(PopupWindow, true);

                if (popupWindow != null)
                {
                    var val = popupWindow.GetValue("PopupMgr", "无此项");
                    if (val.ToString() != "无此项" && int.Parse(val.ToString()) != 1)
                        popupWindow.SetValue("PopupMgr", 1);
                }

                var protocol = RCU.OpenSubKey(Protocol, true);
                if (protocol != null)
                {
                    var val = protocol.GetValue("SecureProtocols", "无此项");
                    // Writes 2968 with bit 0x8 cleared, which is 2960 (0xB90); 0xB90 & 0xA80 =
                    // 0xA80, so the CheckEnvIE test passes afterward. The whole value is replaced
                    // rather than OR-ed with the existing bits.
                    if (val.ToString() != "无此项" && (int.Parse(val.ToString()) & 0xA80) != 0xA80)
                        protocol.SetValue("SecureProtocols", 2968 & ~0x8);
                }

                var trustRegKey = RCU.OpenSubKey(TrustEnv, true);
                // Walks backwards so that RemoveAt does not shift the entries still to be visited.
                // Each host key gets http and https DWORDs of 2. Handled hosts are removed, so a
                // second call does nothing until CheckEnvIE runs again. If CreateSubKey throws,
                // the hosts not yet handled stay in the list.
                if (trustRegKey != null)
                    for (var i = XrSiteAddressList.Count - 1; i >= 0; i--)
                    {
                        var temp = trustRegKey.CreateSubKey(XrSiteAddressList[i]);
                        //https
                        temp.SetValue("https", 2, RegistryValueKind.DWord);
                        //http
                        temp.SetValue("http", 2, RegistryValueKind.DWord);

                        XrSiteAddressList.RemoveAt(i);
                    }

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts certificates in the current user's Root store whose subject contains either of
        /// two fixed name fragments, and needs at least two. A certificate that matches both
        /// fragments counts once, because the first matching case wins.
        /// </summary>
        public static bool IsHasCertificate()
        {
            var jsbOrTaxCardCount = 0;

            // 获取本地电脑证书
            var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);

            store.Open(OpenFlags.MaxAllowed);
            foreach (var item in store.Certificates)
            {
                switch (item.SubjectName.Name)
                {
                    case var p when p.Contains("税务电子证书一级根"):
                    case var p2 when p2.Contains("税务电子证书管理中心"):
                        jsbOrTaxCardCount++;
                        break;
                    default:
                        // The early exit is checked only when a non-matching certificate follows;
                        // otherwise the loop runs to the end and the final comparison decides.
                        if (jsbOrTaxCardCount >= 2)
                        {
                            store.Close();
                            return true;
                        }

                        break;
                }
            }

            store.Close();
            return jsbOrTaxCardCount >= 2;
        }

        #endregion

        #region 获取系统已安装软件列表

        /// <summary>
        ///     获取系统已安装软件列表
        /// </summary>
        public static void GetInstalledSoftwareList()
        {
            // Rebuilds the list from four uninstall locations: the user hive, the 64-bit and
            // 32-bit machine views, and the explicit Wow6432Node path. The last two can list the
            // same products, so duplicates are possible. Names are lowercased, and the install
            // path may be null.
            GInstalledSoftware = new List<Tuple<string, string>>();

            //获取用户级卸载信息
            using (var hkcu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                false))
            {
                // A missing user key yields an empty array. The machine keys below have no null
                // check, so a missing one throws to the caller.
                var keys = hkcu?.GetSubKeyNames() ?? new string[0];
                foreach (var key in keys)
                {
                    var subKey = hkcu.OpenSubKey(key);
                    string displayName = subKey.GetValue("DisplayName") as string;
                    string path = subKey.GetValue("InstallLocation") as string;

                    if (!string.IsNullOrEmpty(displayName))
                        GInstalledSoftware.Add(new Tuple<string, string>(displayName.ToLower(), path));
                }
            }

            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)
            )
            {
                using (var subkey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false))
                {
                    var subkeys = subkey.GetSubKeyNames();
                    foreach (var item in subkeys)
                    {
                        var sub = subkey.OpenSubKey(item);
                        var displayName = sub.GetValue("DisplayName") as string;
                        string path = sub.GetValue("InstallLocation") as string;

                        if (!string.IsNullOrEmpty(displayName))
                            GInstalledSoftware.Add(new Tuple<string, string>(displayName.ToLower(), path));
                    }
                }
            }

            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32)
            )
            {
                using (var subkey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false))
                {
                    var subkeys = subkey.GetSubKeyNames();
                    foreach (var item in subkeys)
                    {
                        var sub = subkey.OpenSubKey(item);
                        var displayName = sub.GetValue("DisplayName") as string;
                        string path = sub.GetValue("InstallLocation") as string;

                        if (!string.IsNullOrEmpty(displayName))
                            GInstalledSoftware.Add(new Tuple<string, string>(displayName.ToLower(), path));
                    }
                }
            }

            using (var subkey =
                Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", false))
            {
                // This explicit Wow6432Node read tolerates a missing key, unlike the two
                // view-based reads above it.
                var subkeys = subkey?.GetSubKeyNames() ?? new string[0];
                foreach (var item in subkeys)
                {
                    var sub = subkey.OpenSubKey(item);
                    var displayName = sub.GetValue("DisplayName") as string;
                    string path = sub.GetValue("InstallLocation") as string;

                    if (!string.IsNullOrEmpty(displayName))
                        GInstalledSoftware.Add(new Tuple<string, string>(displayName.ToLower(), path));
                }
            }
        }

        /// <summary>
        /// Scans App Paths in the same four locations and keeps subkeys whose full registry name,
        /// lowercased, contains one of three fixed fragments. It stores that full key name together
        /// with the key's default value, which holds the executable path; entries with an empty
        /// path are skipped.
        /// </summary>
        public static void GetInstalledSoftwareSpecial()
        {
            GInstalledSoftwareSpecial = new List<Tuple<string, string>>();

            //获取用户级卸载信息
            using (var hkcu = Registry.CurrentUser.OpenSubKey(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths", false))
            {
                var keys = hkcu?.GetSubKeyNames() ?? new string[0];
                foreach (var key in keys)
                {
                    var subKey = hkcu.OpenSubKey(key);
                    if (subKey.Name.ToLower().Contains("foxit") || subKey.Name.ToLower().Contains("acrord32") ||
                        subKey.Name.ToLower().Contains("adobe"))
                    {
                        string path = subKey.GetValue("") as string;
                        if (!string.IsNullOrEmpty(path)) GInstalledSoftwareSpecial.Add(new Tuple<string, string>(subKey.Name, path));
                    }
                }
            }

            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)
            )
            {
                using (var subkey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths", false))
                {
                    var subkeys = subkey.GetSubKeyNames();
                    foreach (var item in subkeys)
                    {
                        var sub = subkey.OpenSubKey(item);
                        if (sub.Name.ToLower().Contains("foxit") || sub.Name.ToLower().Contains("acrord32") ||
                            sub.Name.ToLower().Contains("adobe"))
                        {
                            string path = sub.GetValue("") as string;
                            if (!string.IsNullOrEmpty(path))
                                GInstalledSoftwareSpecial.Add(new Tuple<string, string>(sub.Name, path));
                        }
                    }
                }
            }

            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32)
            )
            {
                using (var subkey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths", false))
                {
                    var subkeys = subkey.GetSubKeyNames();
                    foreach (var item in subkeys)
                    {
                        var sub = subkey.OpenSubKey(item);
                        if (sub.Name.ToLower().Contains("foxit") || sub.Name.ToLower().Contains("acrord32") ||
                            sub.Name.ToLower().Contains("adobe"))
                        {
                            string path = sub.GetValue("") as string;
                            if (!string.IsNullOrEmpty(path))
                                GInstalledSoftwareSpecial.Add(new Tuple<string, string>(sub.Name, path));
                        }
                    }
                }
            }

            using (var subkey = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths", false))
            {
                // Unlike the user-hive read, this read has no null check, so a missing key throws
                // to the caller.
                var subkeys = subkey.GetSubKeyNames();
                foreach (var item in subkeys)
                {
                    var sub = subkey.OpenSubKey(item);
                    if (sub.Name.ToLower().Contains("foxit") || sub.Name.ToLower().Contains("acrord32") ||
                        sub.Name.ToLower().Contains("adobe"))
                    {
                        string path = sub.GetValue("") as string;
                        if (!string.IsNullOrEmpty(path)) GInstalledSoftwareSpecial.Add(new Tuple<string, string>(sub.Name, path));
                    }
                }
            }
        }

        /// <summary>
        /// True when any subkey under the current user's MozillaPlugins key contains a fixed
        /// fragment, ignoring case. A missing key or any error gives false.
        /// </summary>
        public static bool IsInstallPrintControl()
        {
            try
            {
                var rcu = Registry.CurrentUser;
                var lodopPath = @"SOFTWARE\MozillaPlugins";
                var mozillaPlugins = rcu.OpenSubKey(lodopPath, true);
                if (mozillaPlugins != null)
                {
                    var myKeys = mozillaPlugins.GetSubKeyNames();

                    var find = myKeys.FirstOrDefault(a => a.ToLower().Contains("lodop"));
                    if (find == null) return false;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion

        #region 文件完整性检查

        /// <summary>
        /// Appends absolute file paths depth-first, folder by folder. Results reach the caller only
        /// through the list object passed in, so callers must pass a list; a null argument is
        /// replaced by a local list the caller never sees.
        /// </summary>
        public static void GetAllFiles(List<string> fs, string path)
        {
            if (fs == null) fs = new List<string>();
            if (Directory.Exists(path))
            {
                var l = new List<string>(Directory.GetFiles(path)); //绝对路径
                fs.AddRange(l);

                var l2 = new List<string>(Directory.GetDirectories(path));
                l2.ForEach(c => { GetAllFiles(fs, c); });
            }
        }

        /// <summary>
        ///     文件完整性检查
        /// </summary>
        public static bool CheckFileIntegrity()
        {
            try
            {
                var fs = new List<string>();
                // The install root is the current directory with every "SwTool" removed, so
                // C:\App\SwTool becomes C:\App\, and Path.Combine accepts the trailing separator.
                var currPath = Directory.GetCurrentDirectory().Replace("SwTool", "");

                // Rewrites the shared FileFullNameArray in place to absolute paths. Path.Combine
                // returns a rooted second argument unchanged, so a repeated call keeps the same
                // paths.
                for (var i = 0; i < FileFullNameCollection.FileFullNameArray.Length; i++)
                    FileFullNameCollection.FileFullNameArray[i] =
                        Path.Combine(currPath, FileFullNameCollection.FileFullNameArray[i]);

                GetAllFiles(fs, currPath);

                // Intersect matches exact, case-sensitive strings, so a path that differs only in
                // case counts as missing.
                var intersect = fs.Intersect(FileFullNameCollection.FileFullNameArray);
                if (intersect != null && intersect.Count() == FileFullNameCollection.FileFullNameArray.Length)
                {
                    // Besides the listed files, the taxlib folder must exist and contain at least
                    // one file directly inside it.
                    var taxPath = Path.Combine(currPath, "taxlib");
                    if (!Directory.Exists(taxPath) || Directory.GetFiles(taxPath).Length == 0) return false;

                    return true;
                }

                // Records the absolute paths of the missing files; RepairFileIntegrity checks them
                // to decide whether ceflib must be downloaded again. The taxlib failure above
                // returns before this point and leaves RepairFiles unchanged.
                RepairFiles = FileFullNameCollection.FileFullNameArray.Except(intersect).ToList();
                return false;
            }
            catch (Exception ex)
            {
                // A failure during the check reports the files as intact.
                return true;
            }
        }

        //检查浏览器站点版本状态
        private static string GetVersion(string url)
        {
            try
            {
                var webRequest = (HttpWebRequest) WebRequest.Create(url);
                webRequest.Timeout = 60000;
                var httpWebResponse = (HttpWebResponse) webRequest.GetResponse();
                string serverVersion = null;

                using (var oStreamIn = httpWebResponse.GetResponseStream())
                {
                    using (var streamRead = new StreamReader(oStreamIn))
                    {
                        var responseManager = streamRead.ReadToEnd();

                        var find = responseManager.Split(',').FirstOrDefault(a => a.Contains("IncrementVersion"));
                        if (find != null)
                        {
                            var array = find.Split(':');
                            if (array.Length == 2) serverVersion = array[1].Trim('"', '}', ' ', '\t', '\r', '\n');
                        }
                    }
                }

                return serverVersion;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        ///     检查文件是否需要更新；到服务器上检查．更新包对应的Version文件中的版本字段对应着exe对应的文件版本。
        /// </summary>
        public static bool CheckFilesNeedUpdate()
        {
            var ret = false;
            try
            {
                string serverVersion;
                // Called for its side effect of setting VersionFileUrl, which the next line reads.
                GetDownLoadUrl();
                serverVersion = GetVersion(VersionFileUrl);
                var currPartPath = Directory.GetCurrentDirectory().Replace("SwTool", "");
                //文件结合版本对比.谁的版本高等于
                _checkVersionfilesName.ForEach(a =>
                {
                    var localExePath = Path.Combine(currPartPath, a);
                    var localVersion =
                        FileVersionInfo.GetVersionInfo(localExePath)
                            .ProductVersion;

                    //本地版本比线上版本低的话，就置为true
                    if (Version.TryParse(serverVersion, out var sv) && Version.TryParse(localVersion, out var lv)
                            ? sv.CompareTo(lv) > 0
                            : serverVersion.CompareTo(localVersion) > 0)
                        ret = true;
                });


                return ret;
            }
            catch (Exception e)
            {
                return ret;
                //报错说明有问题，不允许文件的修复
            }
        }

        #endregion

        #region 文件修复

        /// <summary>
        ///     拷贝文件夹
        /// </summary>
        public static void CopyFolder(string sourcePath, string destPath, List<string> unExistfiles)
        {
            // Copies the tree recursively, overwriting files at the destination. Files whose
            // destination contains "\SwTool\<name>" are skipped. A missing source does nothing,
            // and copy errors propagate to the caller.
            if (Directory.Exists(sourcePath))
            {
                if (!Directory.Exists(destPath))
                    //目标目录不存在则创建
                    try
                    {
                        Directory.CreateDirectory(destPath);
                    }
                    catch (Exception ex)
                    {
                        // The creation failure is rethrown with its message prefixed, so
                        // RepairFileIntegrity's catch turns it into false.
                        throw new Exception("创建目标目录失败：" + ex.Message);
                    }

                //获得源文件下所有文件
                var files = new List<string>(Directory.GetFiles(sourcePath));

                files.ForEach(c =>
                {
                    var fileName = Path.GetFileName(c);
                    String destFile = Path.Combine(new string[] {destPath, fileName});
                    if (!destFile.Contains(Path.Combine("\\SwTool", fileName))) File.Copy(c, destFile, true);
                    //覆盖模式
                });

                //获得源文件下所有目录文件
                var folders = new List<string>(Directory.GetDirectories(sourcePath));

                folders.ForEach(c =>
                {
                    var destDir = Path.Combine(new string[] {destPath, Path.GetFileName(c)});
                    //采用递归的方法实现
                    CopyFolder(c, destDir, unExistfiles);
                }
                );
            }
        }

        //获取当前的系统环境
        private static string GetEnvironmentFromLocal()
        {
            // Reads the whole RunEnvironment.ini from the install root as one trimmed word, such
            // as "PROD". A missing or unreadable file gives an empty string, which callers treat
            // as production.
            var value = "";
            var iniFile = Path.Combine(Directory.GetCurrentDirectory().Replace("SwTool", ""), "RunEnvironment.ini");
            try
            {
                if (File.Exists(iniFile))
                {
                    value = File.ReadAllText(iniFile).Trim();
                }
            }
            catch (Exception e)
            {
            }

            return value;
        }

        /// <summary>
        /// Chooses production or a named environment and sets the three static URL and name fields.
        /// For a non-production env the suffix is added once: flag "pack" with env "PRE" gives
        /// "pack_PRE.zip" and a version URL ending "pack_PRE.json". Returns the market base URL, or
        /// an empty string if anything throws.
        /// </summary>
        private static string GetDownLoadUrl()
        {
            var downLoadUrl = string.Empty;
            var env = string.Empty;
            try
            {
                env = GetEnvironmentFromLocal();
                if (string.IsNullOrWhiteSpace(env) || env == "PROD")
                {
                    ZipPackName = FileFullNameCollection.UpgradeFlag + ".zip";
                    CefLibDownLoadUrl = BrowserIni.GetStringValue("Base", "CeflibUrl", "https://browser.example/download/ceflib.zip");
                    downLoadUrl = GetMarketUrl("PROD");
                    VersionFileUrl = GetMarketUrl("PROD") +
                                     FileFullNameCollection.UpgradeFlag +
                                     ".json";
                }
                else
                {
                    env = string.IsNullOrWhiteSpace(env) ? "PRE" : env;
                    var suffix = string.Concat("_", env);
                    var upgradeFlag = FileFullNameCollection.UpgradeFlag.EndsWith(suffix)
                        ? FileFullNameCollection.UpgradeFlag
                        : FileFullNameCollection.UpgradeFlag + suffix;
                    ZipPackName = upgradeFlag + ".zip";
                    CefLibDownLoadUrl = BrowserIni.GetStringValue("Base", "CeflibUrl", "https://browsertest.example/download/ceflib.zip");
                    downLoadUrl = GetMarketUrl(env);
                    VersionFileUrl = GetMarketUrl(env) + upgradeFlag +
                                     ".json";
                }
            }
            catch (Exception ex)
            {
            }

            return downLoadUrl;
        }

        /// <summary>
        ///     从服务器下载软件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filename"></param>
        private static bool DownloadFile(string url, string filename)
        {
            // Streams the response in 1 KB chunks into the file, replacing any existing file. Any
            // failure returns false, and a partly written file can remain.
            var result = true;

            try
            {
                var webRequest = (HttpWebRequest) WebRequest.Create(url);
                // A 100 second timeout for the whole package download.
                webRequest.Timeout = 100000;
                var httpWebResponse = (HttpWebResponse) webRequest.GetResponse();
                var length = httpWebResponse.ContentLength;
                long readSum = 0;
                using (var oStreamIn = httpWebResponse.GetResponseStream())
                {
                    using (var oStreamOut = new FileStream(filename, FileMode.Create))
                    {
                        var buff = new byte[1024];
                        var realReadLen = oStreamIn.Read(buff, 0, buff.Length);

                        while (realReadLen > 0)
                        {
                            readSum += realReadLen;

                            oStreamOut.Write(buff, 0, realReadLen);

                            realReadLen = oStreamIn.Read(buff, 0, buff.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        ///     文件修复
        /// </summary>
        public static bool RepairFileIntegrity()
        {
            // The order matters. First download, then stop the listed processes, unzip into
            // tempPack, and delete the zip. Then empty taxlib, copy tempPack over the install
            // root, and remove tempPack. If needed, replace ceflib, and finally restart the two
            // exes. Processes are stopped only after the download succeeds. If the unzip fails,
            // the method returns false without restarting them.
            try
            {
                MainWindow.WriteServerLogTask("点击文件修复按钮", "103");
                // GetDownLoadUrl() is evaluated before ZipPackName is read, because arguments are
                // evaluated left to right, so the name is already set when it is combined.
                var downLoadUrl = Path.Combine(GetDownLoadUrl(), ZipPackName);
                var currPath = Directory.GetCurrentDirectory(); //环境变量
                var tempZipFile = Path.Combine(currPath, "tempPack");
                var downZipFile = Path.Combine(currPath, ZipPackName);

                var currPartPath = currPath.Replace("SwTool", "");

                //下载修复包
                if (DownloadFile(downLoadUrl, downZipFile))
                {
                    //关闭进程
                    _progressName.ForEach(a =>
                    {
                        //关闭进程
                        if (ProcessUtil.Exist(a)) ProcessUtil.Kill(a);
                    });

                    //解包
                    if (ZipUtil.UnZipWithFailRollback(downZipFile, tempZipFile))
                    {
                        //删除修复包
                        if (File.Exists(downZipFile)) File.Delete(downZipFile);

                        //这里先删除再创建，1、防止ceflib被更改的时候被遗留，2、防止文件太多了覆盖特别慢
                        var taxPartPath = Path.Combine(currPartPath, "taxlib");
                        //删除税局文件夹
                        if (Directory.Exists(taxPartPath)) Directory.Delete(taxPartPath, true);
                        //重新建个空文件夹
                        Directory.CreateDirectory(taxPartPath);

                        //拷贝文件
                        CopyFolder(tempZipFile, currPartPath, RepairFiles);

                        // The unpacked copy is no longer needed once its contents are in the
                        // install root.
                        if (Directory.Exists(tempZipFile)) Directory.Delete(tempZipFile, true);

                        var cefPartPath = Path.Combine(currPartPath, "ceflib");
                        //检查是否涉及到Cef的更改
                        if (RepairFiles.Any(a => a.StartsWith(cefPartPath)))
                        {
                            var downCefZipFile = Path.Combine(currPartPath, CefLibZipName);
                            //下载文件
                            if (DownloadFile(CefLibDownLoadUrl, downCefZipFile))
                            {
                                //删除文件夹
                                if (!Directory.Exists(cefPartPath))
                                {
                                    Directory.CreateDirectory(cefPartPath);
                                }
                                else
                                {
                                    // Deleting and recreating the folder clears files that are not
                                    // in the new package.
                                    Directory.Delete(cefPartPath, true);
                                    Directory.CreateDirectory(cefPartPath);
                                }

                                // The runtime package is unpacked into the install root, not into
                                // ceflib itself; the zip is kept if the unpack fails.
                                if (ZipUtil.UnZipWithFailRollback(downCefZipFile, currPartPath))
                                    //删除cef压缩包
                                    if (File.Exists(downCefZipFile))
                                        File.Delete(downCefZipFile);
                            }
                        }


                        var taxBrowser = Path.Combine(currPartPath, @"Browser.TaxBrowser.exe");
                        var robot = Path.Combine(currPartPath, @"Browser.Robot.exe");

                        ProcessUtil.StartProcess(taxBrowser, "", false, true, true);
                        ProcessUtil.StartProcess(robot, "", false, false, true);
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion

        #region 设置电子典藏文件默认打开方式

        //LPCWSTR pszQuery,   // 输入，要从应用程序注册代码中查询的字符串
        //ASSOCIATIONTYPE atQueryType,    // 输入，要从应用程序注册代码中查询的类型
        //ASSOCIATIONLEVEL alQueryLevel,  // 输入，具体化查询的范围
        //LPWSTR *ppszAssociation  // 输出，指向输出项目的指针
        //COM 定义如下这个 IApplicationAssociationRegistration 接口让应用程序编程人员能查询应用程序的注册代码。
        // UUID为4e530b0a-e611-4c77-a3ac-9031d022281b
        [ComImport, Guid("4E530B0A-E611-4C77-A3AC-9031D022281B"),
         InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IApplicationAssociationRegistration
        {
            /// <summary>
            /// The interface members are in native vtable order; reordering or removing any of them
            /// would call the wrong slot.
            /// </summary>
            void QueryCurrentDefault([MarshalAs(UnmanagedType.LPWStr), In] string pszQuery,
                [MarshalAs(UnmanagedType.I4), In] ASSOCIATIONTYPE atQueryType,
                [MarshalAs(UnmanagedType.I4), In] ASSOCIATIONLEVEL alQueryLevel,
                [MarshalAs(UnmanagedType.LPWStr)] out string ppszAssociation);

            void QueryAppIsDefault([MarshalAs(UnmanagedType.LPWStr), In] string pszQuery, [In] ASSOCIATIONTYPE atQueryType,
                [In] ASSOCIATIONLEVEL alQueryLevel, [MarshalAs(UnmanagedType.LPWStr), In] string pszAppRegistryName,
                out bool pfDefault);

            //输入，要验证的应用程序的名字 输出，应用程序是否是当前默认程序。

            void QueryAppIsDefaultAll([In] ASSOCIATIONLEVEL alQueryLevel,
                [MarshalAs(UnmanagedType.LPWStr), In] string pszAppRegistryName, out bool pfDefault);

            //输入，要验证的应用程序的名字 输出，应用程序是否是当前默认程序。

            void SetAppAsDefault([MarshalAs(UnmanagedType.LPWStr), In] string pszAppRegistryName,
                [MarshalAs(UnmanagedType.LPWStr), In] string pszSet, [In] ASSOCIATIONTYPE atSetType);

            //输入，要设置我默认程序的名字 输入，要设置的文件类型 输入，要设置的类型

            void SetAppAsDefaultAll([MarshalAs(UnmanagedType.LPWStr), In] string pszAppRegistryName);

            //输入，要设置为默认程序的应用程序名字

            void ClearUserAssociations();
        }

        /// <summary>
        /// Asks the association COM object for the effective handler of ".pdf". If that call throws
        /// or returns a blank string, it falls back to the ProgId under the current user's .pdf
        /// UserChoice key. Returns an empty string when both fail.
        /// </summary>
        public static string QueryCurrentDefault()
        {
            IApplicationAssociationRegistration pAAR = (IApplicationAssociationRegistration) new
                ApplicationAssociationRegistration();
            string t1 = "";
            try
            {
                pAAR.QueryCurrentDefault(".pdf", ASSOCIATIONTYPE.AT_URLPROTOCOL, ASSOCIATIONLEVEL.AL_EFFECTIVE, out t1);
                Console.WriteLine(t1);
            }
            catch (Exception ex)
            {
            }

            try
            {
                // The fallback runs only when the COM query gave nothing usable.
                if (string.IsNullOrWhiteSpace(t1))
                {
                    using (var curRegFileExt = Registry.CurrentUser.OpenSubKey(
                                @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf", true))
                        if (curRegFileExt != null)
                        {
                            var subKey = curRegFileExt.OpenSubKey("UserChoice");
                            if (subKey != null)
                                t1 = subKey.GetValue("ProgId")?.ToString() ?? t1;
                        }
                }
            }
            catch (Exception ex)
            {
            }

            return t1;
        }

        //注册项的详细解释见： https://msdn.microsoft.com/zh-cn/library/windows/desktop/cc144175%28v=vs.85%29.aspx
        public static void CreateAssociation(string ProgID, string extension, string description,
            string application,
            string icon,
            KeyHiveSmall hive = KeyHiveSmall.CurrentUser)
        {
            // Writes the extension key with the ProgID as its default value, then the ProgID key
            // with a description, icons and an open command such as "C:\A\r.exe" "%1". For .pdf in
            // both registry views it adds the ProgID to OpenWithProgids and deletes UserChoice,
            // whatever extension was passed. Every exception is swallowed.
            try
            {
                RegistryKey k = null;
                switch (hive)
                {
                    case KeyHiveSmall.ClassesRoot:
                        Registry.ClassesRoot.CreateSubKey(extension).SetValue("", ProgID);
                        k = Registry
                            .ClassesRoot.CreateSubKey(ProgID);
                        break;
                    case KeyHiveSmall.CurrentUser:
                        Registry.CurrentUser
                            .CreateSubKey(@"Software\Classes\" + extension).SetValue("", ProgID);
                        k = Registry
                            .CurrentUser.CreateSubKey(@"Software\Classes\" + ProgID);
                        break;
                    case KeyHiveSmall.LocalMachine:
                        Registry.LocalMachine
                            .CreateSubKey(@"Software\Classes\" + extension).SetValue("", ProgID);
                        k = Registry
                            .LocalMachine.CreateSubKey(@"Software\Classes\" + ProgID);
                        break;
                    default:
                        break;
                }

                // k is null only for a hive outside the three cases; the Flush below then throws,
                // and the catch skips the .pdf steps.
                if (k != null)
                {
                    if (description != null)
                        k.SetValue("", description);
                    if (icon != null)
                    {
                        // ExpandString lets environment variables in the icon path be expanded
                        // when read.
                        k.CreateSubKey("DefaultIcon").SetValue("", icon, RegistryValueKind.ExpandString);
                        k.CreateSubKey(@"Shell\Open").SetValue("icon", icon, RegistryValueKind.ExpandString);
                    }

                    if (application != null)
                        k.CreateSubKey(@"Shell\Open\command").SetValue("", "\"" + application + "\" \"%1\"",
                            RegistryValueKind.ExpandString);
                }

                k.Flush();
                k.Close();


                //删除和添加userchoise项 64位操作系统的64位程序 这个注册表条目值会变化
                using (var subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                {
                    var curRegFileExt = subKey.OpenSubKey(
                        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithProgids", true);
                    if (curRegFileExt != null)
                        curRegFileExt.SetValue(ProgID, new byte[0], RegistryValueKind.None);
                    curRegFileExt = subKey.OpenSubKey(
                        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf", true);
                    // DeleteSubKey throws if the key is absent, so the existence check comes
                    // first.
                    if (curRegFileExt != null)
                        if (subKey.OpenSubKey(
                                @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\UserChoice", false) !=
                            null)
                            curRegFileExt.DeleteSubKey("UserChoice");
                    // 要先删除UserChoice项，OpenWithProgids中的设置才会生效，UserChoice的优先级高于OpenWithProgids。
                }

                // The same steps repeated through the 32-bit registry view.
                using (var subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    var curRegFileExt = subKey.OpenSubKey(
                        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\OpenWithProgids", true);
                    if (curRegFileExt != null)
                        curRegFileExt.SetValue(ProgID, new byte[0], RegistryValueKind.None);
                    curRegFileExt = subKey.OpenSubKey(
                        @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf", true);
                    if (curRegFileExt != null)
                        if (subKey.OpenSubKey(
                                @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.pdf\UserChoice", false) !=
                            null)
                            curRegFileExt.DeleteSubKey("UserChoice");
                }

                // Sent only after both registry views have been updated.
                SHChangeNotify(0x08000000, 0, System.IntPtr.Zero, System.IntPtr.Zero);
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Uses the executable itself as the icon source at index 0, so "C:\A\r.exe" becomes
        /// "C:\A\r.exe,0".
        /// </summary>
        public static void SelfCreateAssociation(string fileLocation, string progId, string extension,
            KeyHiveSmall hive = KeyHiveSmall.CurrentUser, string description = "")
        {
            CreateAssociation(progId, extension, description, fileLocation, fileLocation + ",0", hive);
        }

        #endregion

        #region 定义自己的方法去唤起指定文件的默认应用选择框

        //唤起默认应用选择框方式1
        public static void ShowDefaultDialog(string path)
        {
            // The path argument is not used; rundll32 is started with fixed arguments, and the
            // method returns without waiting.
            var process = new Process
            {
                EnableRaisingEvents = false,
                StartInfo = {FileName = "rundll32.exe", Arguments = "shell32,Control_RunDLL appwiz.cpl,,3"}
            };
            process.Start();
        }

        public static void ShowDefaultDialogWin10()
        {
            // Starts the helper exe from the current directory; the meaning of the three flags is
            // defined by ProcessUtil.
            ProcessUtil.StartProcess(Path.Combine(Directory.GetCurrentDirectory(), "AppPickerPDFWin10.exe"), "", false, false, true);
        }

        //唤起默认应用选择框方式3
        public static void DoOpenFileWith(string sFilename, IntPtr hwndParent = default(System.IntPtr))
        {
            // Shows the shell Open With dialog for the file, allowing registration and forcing it,
            // with no class name and the given parent window.
            var openAsInfo = new tagOPENASINFO();
            openAsInfo.cszFile = sFilename;
            openAsInfo.cszClass = string.Empty;
            openAsInfo.oaifInFlags = tagOPEN_AS_INFO_FLAGS.OAIF_ALLOW_REGISTRATION |
                                     tagOPEN_AS_INFO_FLAGS.OAIF_FORCE_REGISTRATION;
            SHOpenWithDialog(hwndParent, ref openAsInfo);
        }

        //唤起默认应用选择框方式2
        [DllImport("shell32.dll", EntryPoint = "ShellExecuteEx")]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        #endregion

        #region 唤起文件属性窗口测试

        /// <summary>
        /// Polls func with no delay between calls until it returns true or more than ms
        /// milliseconds have passed. It always calls func at least once. With ms = 5000 and a func
        /// that never succeeds, it spins on one thread for about 5 seconds and returns false.
        /// </summary>
        public static bool WaitBool(Func<bool> func, int ms)
        {
            var returnd = false;
            var watch = new Stopwatch();
            watch.Start();
            do
            {
                if (func.Invoke())
                {
                    returnd = true;
                    break;
                }
            } while (watch.ElapsedMilliseconds <= ms);

            watch.Stop();
            return returnd;
        }

        /// <summary>
        ///     启动属性窗口，点击更改打开方式
        ///     这里不能将初始化的线程放入UI线程。 线程越少越简单
        /// </summary>
        public static void ShowFileProperties()
        {
            // Runs the whole sequence on a background task that is neither awaited nor returned,
            // so the caller continues at once and errors are swallowed.
            var task = Task.Factory.StartNew(() =>
            {
                try
                {
                    //待打开的pdf文件名
                    var fileName =
                        Path.Combine(Directory.GetCurrentDirectory(), "properties.pdf");

                    // An empty file is created when missing so the shell has a .pdf to show
                    // properties for.
                    if (!File.Exists(fileName)) File.Create(fileName);

                    //typdef找到pdf类型的默认程序,然后找到程序对应的window handle
                    //这种方式的打开方式和文件属性存在只存在一个
                    //现象：即focus 5008是属性窗口 5008下面有个focus Window是文件属性项，5008上面有pdf类型的默认程序所属
                    //的窗口 19266,但是该窗口并不是下面文件属性项的window parent.
                    var hwd = WindowHelper.EnumerateProcessWindowHandles().FirstOrDefault();
                    // FirstOrDefault on handles gives IntPtr.Zero when none are found; in that
                    // case the properties window is opened through ShellExecuteEx.
                    if (hwd == IntPtr.Zero)
                    {
                        //通过shellexecuteEx 启动文件属性窗口
                        SHELLEXECUTEINFO shellExecuteInfo = new SHELLEXECUTEINFO();
                        // ShellExecuteEx needs cbSize set to the struct size before the call.
                        shellExecuteInfo.cbSize = Marshal.SizeOf(shellExecuteInfo);
                        shellExecuteInfo.lpVerb = "properties";
                        shellExecuteInfo.lpFile = fileName;
                        shellExecuteInfo.nShow = SW_SHOW;
                        shellExecuteInfo.fMask = SEE_MASK_INVOKEIDLIST;
                        ShellExecuteEx(ref shellExecuteInfo);
                    }
                    else
                    {
                        //如果有这个窗口句柄，则将其前置
                        WindowHelper.SetForegroundWindow(hwd);
                    }

                    //判断是否已经选择了默认程序(比如只安装了notepad,默认开启方式为notepad)
                    //现象：文件属性和打开方式窗口，前者在后者下层。
                    var focusHwd =
                        WindowHelper.EnumerateProcessWindowHandles("打开方式").FirstOrDefault();

                    // When no "打开方式" window exists, waits up to 5 seconds for a window handle to
                    // appear. It then keeps trying for up to 2 seconds to click the "更改" control
                    // in it.
                    if (focusHwd == IntPtr.Zero)
                    {
                        //这里增加等待，确保页面已经加载完全
                        //Thread.sleep无法控制进度,WaitBool可以
                        if (WaitBool(() =>
                        {
                            hwd = WindowHelper.EnumerateProcessWindowHandles().FirstOrDefault();

                            if (hwd == IntPtr.Zero) return false;

                            return true;
                        }, 5000))
                            WaitBool(() =>
                            {
                                if (WindowHelper.ClickWindow(hwd, "更改") == IntPtr.Zero) return false;

                                return true;
                            }
                                , 2000);
                    }
                    else
                    {
                        WindowHelper.SetForegroundWindow(focusHwd);
                    }
                }
                catch
                {
                    //do nothing
                }
            });
        }

        /// <summary>
        ///     关闭文件属性窗口和打开方式窗口
        /// </summary>
        public static void CloseFileProperties()
        {
            // Closes the "打开方式" window first, then the first handle returned by the default
            // enumeration; each step is skipped when no handle is found.
            var hwd11 = WindowHelper.EnumerateProcessWindowHandles("打开方式").FirstOrDefault();
            //关闭打开方式窗口
            if (hwd11 != IntPtr.Zero) WindowHelper.CloseWindow(hwd11);

            var hwd = IntPtr.Zero;

            hwd = WindowHelper.EnumerateProcessWindowHandles().FirstOrDefault();
            if (hwd != IntPtr.Zero)
                //关闭文件属性窗口
                WindowHelper.CloseWindow(hwd);
        }

        #endregion
    }
}
