using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Browser.Models.ApiModels;
using Browser.SapApi;
using Browser.Utils.SysCommon;
using SwEnvTestTool.Helpers;
using SwEnvTestTool.Models;
using SwEnvTestTool.ViewModels;

namespace SwEnvTestTool
{
    /// <summary>
    /// 环境检测窗口：按检测类型列出各项检测，检测并显示结果，提供修复
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 是否打开过PDF打开方式的设置窗口，关闭时一并关闭
        /// </summary>
        private bool pdfDialogShown;

        public List<ComputerViewModel> Tests { get; }

        public MainWindow()
        {
            Tests = new List<ComputerViewModel>
            {
                new ComputerViewModel(TestType.文件检测, "文件完整性",
                    () => EnvTestHelper.CheckFileIntegrity() ? (ETestResult.Normal, "文件完整") : (ETestResult.Error, "程序文件缺失，请修复"),
                    "修复", EnvTestHelper.RepairFileIntegrity),
                new ComputerViewModel(TestType.文件检测, "版本检测",
                    () => EnvTestHelper.CheckFilesNeedUpdate() ? (ETestResult.Waring, "有新版本，请更新") : (ETestResult.Normal, "无需更新"),
                    "更新", EnvTestHelper.RepairFileIntegrity),
                new ComputerViewModel(TestType.电脑基础环境检测, ".NET Framework",
                    () => EnvTestHelper.GetDotNetVersion("4.8") ? (ETestResult.Normal, "已安装.NET Framework 4.8") : (ETestResult.Error, "未安装.NET Framework 4.8，请安装")),
                new ComputerViewModel(TestType.电脑基础环境检测, "可用内存",
                    () => EnvTestHelper.IsMemoryOverValue(1024)
                        ? (ETestResult.Normal, "可用内存" + EnvTestHelper.MemoryAvailable / 1024 / 1024 + "MB")
                        : (ETestResult.Waring, "可用内存不足1GB，请关闭不用的程序")),
                new ComputerViewModel(TestType.网络环境检测, "电子税务局", CheckNetwork),
                new ComputerViewModel(TestType.软件环境检测, "IE版本", CheckIEVersion),
                new ComputerViewModel(TestType.软件环境检测, "IE环境", CheckEnvIE, "修复", EnvTestHelper.SetEnvIE),
                new ComputerViewModel(TestType.软件环境检测, "税务数字证书",
                    () => EnvTestHelper.IsHasCertificate() ? (ETestResult.Normal, "已安装税务数字证书的根证书") : (ETestResult.Waring, "未安装税务数字证书的根证书")),
                new ComputerViewModel(TestType.软件环境检测, "打印控件",
                    () => EnvTestHelper.IsInstallPrintControl() ? (ETestResult.Normal, "已安装打印控件") : (ETestResult.Waring, "未安装打印控件(Lodop)，无法打印")),
                new ComputerViewModel(TestType.软件环境检测, "PDF默认打开方式", CheckPdfDefault, "设置", SetPdfDefault)
            };
            InitializeComponent();
            ((CollectionViewSource)FindResource("TestsView")).Source = Tests;
        }

        /// <summary>
        /// 写操作日志到服务端（不等待返回）
        /// </summary>
        public static void WriteServerLogTask(string msg, string code)
        {
            Task.Run(() =>
            {
                try
                {
                    SapAPI.CspBaseUrl = EnvTestHelper.CspBaseUrl;
                    CyroriaLogHelper.WriteLogToServer(new LogRecordTypeCode(code, msg), msg);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "写服务端日志异常：" + ex.Message);
                }
            });
        }

        private static (ETestResult, string) CheckNetwork()
        {
            // Browser.ini [Api] EtaxCheckUrl 配置时只检测该地址，否则检测所在地区（按IP定位）的电子税务局
            var checkUrl = EnvTestHelper.BrowserIni.GetStringValue("Api", "EtaxCheckUrl", "");
            var name = "电子税务局";
            List<string> urls;
            if (string.IsNullOrWhiteSpace(checkUrl))
            {
                var area = EtaxUrlTable.ToFpdkAreaType(EnvTestHelper.GetLocalWebIPCid());
                if (area == FpdkAreaType.unKnow)
                {
                    return (ETestResult.Waring, "未能获取所在地区，无法检测电子税务局的网络");
                }
                name = area + name;
                urls = EtaxUrlTable.GetTaxUrls(area).Where(a => !string.IsNullOrEmpty(a)).ToList();
            }
            else
            {
                urls = new List<string> { checkUrl };
            }
            var failed = urls.Where(a => !EnvTestHelper.IsConnectWebAddress(a)).ToList();
            if (failed.Count == 0)
            {
                return (ETestResult.Normal, "可以访问" + name);
            }
            return (failed.Count == urls.Count ? ETestResult.Error : ETestResult.Waring, "无法访问" + name + "：" + string.Join("，", failed));
        }

        private static (ETestResult, string) CheckIEVersion()
        {
            var version = EnvTestHelper.GetLocalIEVersion();
            if (version >= 11)
            {
                return (ETestResult.Normal, "浏览器使用IE" + version);
            }
            return (ETestResult.Waring, "浏览器使用的IE版本" + (version == 0 ? "未设置" : "为IE" + version) + "，建议使用IE11");
        }

        private static (ETestResult, string) CheckEnvIE()
        {
            var error = EnvTestHelper.CheckEnvIE();
            if (error == IEEnvError.正常)
            {
                return (ETestResult.Normal, "IE环境正常");
            }
            if (error == IEEnvError.信任站点设置异常)
            {
                return (ETestResult.Error, "信任站点未添加：" + string.Join("，", EnvTestHelper.XrSiteAddressList));
            }
            return (ETestResult.Error, error.ToString());
        }

        private static (ETestResult, string) CheckPdfDefault()
        {
            EnvTestHelper.GetInstalledSoftwareSpecial();
            var current = EnvTestHelper.QueryCurrentDefault();
            var progId = current.ToLower();
            if (progId.Contains("foxit") || progId.Contains("acro") || progId.Contains("adobe"))
            {
                return (ETestResult.Normal, "PDF文件默认用" + current + "打开");
            }
            if (EnvTestHelper.GInstalledSoftwareSpecial.Count == 0)
            {
                return (ETestResult.Waring, "未安装PDF阅读软件(福昕阅读器或Adobe Reader)");
            }
            return (ETestResult.Waring, "PDF文件的默认打开方式不是PDF阅读软件，请设置");
        }

        /// <summary>
        /// Win7 直接关联到已安装的PDF阅读软件；更高版本由用户在打开方式窗口中选择
        /// </summary>
        private bool SetPdfDefault()
        {
            if (EnvTestHelper.IsWindows7)
            {
                var reader = EnvTestHelper.GInstalledSoftwareSpecial.First().Item2.Trim('"');
                EnvTestHelper.SelfCreateAssociation(reader, Path.GetFileNameWithoutExtension(reader) + ".pdf", ".pdf");
                return true;
            }
            pdfDialogShown = true;
            if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "AppPickerPDFWin10.exe")))
            {
                EnvTestHelper.ShowDefaultDialogWin10();
            }
            else
            {
                EnvTestHelper.ShowFileProperties();
            }
            return true;
        }

        /// <summary>
        /// 结果说明经 ContentConverter 重建面板的各行（面板本身为转换参数）
        /// </summary>
        private void ContentPanel_Loaded(object sender, RoutedEventArgs e)
        {
            var panel = (WrapPanel)sender;
            panel.SetBinding(TagProperty, new Binding(nameof(ComputerViewModel.Content))
            {
                Converter = (IValueConverter)FindResource("ContentConverter"),
                ConverterParameter = panel
            });
        }

        private async void TestButton_Click(object sender, RoutedEventArgs e)
        {
            TestButton.IsEnabled = false;
            SummaryText.Text = "正在检测...";
            Tests.ForEach(a => a.TestState = TestState.待检查);
            await Task.Run(() => Tests.ForEach(a => a.Test()));
            var count = Tests.Count(a => a.TestState != TestState.检查正常);
            SummaryText.Text = count == 0 ? "检测完成，运行环境正常" : "检测完成，发现" + count + "项问题";
            TestButton.Content = "重新检测";
            TestButton.IsEnabled = true;
        }

        /// <summary>
        /// 修复后重新检测同一类型的各项
        /// </summary>
        private async void RepairButton_Click(object sender, RoutedEventArgs e)
        {
            var item = (ComputerViewModel)((FrameworkElement)sender).DataContext;
            TestButton.IsEnabled = false;
            var ok = await Task.Run(() => item.Repair());
            await Task.Run(() => Tests.Where(a => a.TestType == item.TestType).ToList().ForEach(a => a.Test()));
            TestButton.IsEnabled = true;
            if (!ok)
            {
                MessageBox.Show(this, item.Name + "修复失败", Title);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (pdfDialogShown)
            {
                EnvTestHelper.CloseFileProperties();
            }
            base.OnClosing(e);
        }
    }
}
