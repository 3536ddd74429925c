/*
 * Holds the values of the settings page and stores each change at once. The constructor fills the
 * backing fields straight from the INI file at BrowserData.ExeConfigPath, section Base, and from
 * the database key-value store, so loading writes nothing back. Afterwards each public setter
 * persists its own value, to the INI file or, for the IE version, to the database. It also gathers
 * version information: product version, operating system, the CefSharp build found on disk, and an
 * upgrade check run in the background.
 */
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.IE;
using Browser.BrowserUI.Helpers;
using Browser.CoreModels;
using Browser.Utils;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Browser.BrowserUI.Models.SettingsUI
{
    /// <summary>
    /// 设置视图模型类
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        #region 属性
        /// <summary>
        /// 产品版本号
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Starts Collapsed and is switched from a background task once the upgrade check returns;
        /// the setter notifies so the view updates from that thread's result.
        /// </summary>
        private Visibility _IsNeedToUpdate;
        /// <summary>
        /// 是否需要更新
        /// </summary>
        public Visibility IsNeedToUpdate
        {
            get
            {
                return _IsNeedToUpdate;
            }
            set
            {
                _IsNeedToUpdate = value;
                OnPropertyChanged("IsNeedToUpdate");
            }
        }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string OS { get; set; }
        /// <summary>
        /// Chrome版本
        /// </summary>
        public string ChromeVersion { get; set; }
        private bool _IsStartUpWhenPowerOn { get; set; }
        /// <summary>
        /// 开机启动
        /// </summary>
        public bool IsStartUpWhenPowerOn
        {
            get
            {
                return _IsStartUpWhenPowerOn;
            }
            set
            {
                _IsStartUpWhenPowerOn = value;
                // Stores the bool as its ToString text, True or False, which the constructor reads
                // back with StringEx.ExToBool; this setter raises no change notification.
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsStartUpWhenPowerOn", _IsStartUpWhenPowerOn.ToString());
            }
        }

        private int _CurIEVersion { get; set; }
        /// <summary>
        /// 当前用户配置的浏览器内核
        /// </summary>
        public int CurIEVersion
        {
            get
            {
                return _CurIEVersion;
            }
            set
            {
                _CurIEVersion = value;
                string val = _CurIEVersion.ToString();
                // The version is saved as text under ConfigIEVersion with a description, and the
                // constructor parses it back with int.Parse.
                BrowserDbBusiness.BrowserKeyValuesHandler("ConfigIEVersion", ref val, "用户配置的IE内核版本");
            }
        }
        /// <summary>
        /// 可支持的浏览器内核版本
        /// </summary>
        public IEnumerable<int> IEVersionList { get; set; }

        private bool _IsMaximizeWhenPowerOn { get; set; }
        /// <summary>
        /// 开机启动后最大化
        /// </summary>
        public bool IsMaximizeWhenPowerOn
        {
            get
            {
                return _IsMaximizeWhenPowerOn;
            }
            set
            {
                _IsMaximizeWhenPowerOn = value;
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsMaximizeWhenPowerOn", _IsMaximizeWhenPowerOn.ToString());
            }
        }

        private bool _IsIEShowJson { get; set; }
        /// <summary>
        /// IE模式内容优化
        /// </summary>
        public bool IsIEShowJson
        {
            get
            {
                return _IsIEShowJson;
            }
            set
            {
                _IsIEShowJson = value;
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsIEShowJson", _IsIEShowJson.ToString());
                try
                {
                    // Runs after the INI write, so if applying the choice to IE fails the stored
                    // value is kept and the error is only logged.
                    IEUtil.SetIEShowJson(value);
                }
                catch (Exception ex)
                {
                    LogManager.Error("设置IE预览Json异常", ex);
                }
            }
        }
        private bool _IsClose2Hide { get; set; }
        /// <summary>
        /// 关闭时，隐藏到任务栏
        /// </summary>
        public bool IsClose2Hide
        {
            get
            {
                return _IsClose2Hide;
            }
            set
            {
                _IsClose2Hide = value;
                // Stored inverted as CloseType: setting true writes 0 (hide to the taskbar), false
                // writes 1.
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "CloseType", _IsClose2Hide ? "0" : "1");
            }
        }

        private string _IsAskedSaveFilePathBeforeDownload;
        /// <summary>
        /// 一 下载之前询问位置
        /// </summary>
        public string IsAskedSaveFilePathBeforeDownload
        {
            get
            {
                return _IsAskedSaveFilePathBeforeDownload;
            }
            set
            {
                _IsAskedSaveFilePathBeforeDownload = value;
                // The download options are kept as strings such as true or false and written
                // unchanged; the constructor defaults are true, false, the system downloads folder
                // and true.
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsAskedSaveFilePathBeforeDownload",
                    _IsAskedSaveFilePathBeforeDownload);
            }
        }



        private string _IsUsedCustomDownloadPath;
        /// <summary>
        /// 二 自定义保存文件位置
        /// </summary>
        public string IsUsedCustomDownloadPath
        {
            get
            {
                return _IsUsedCustomDownloadPath;
            }
            set
            {
                _IsUsedCustomDownloadPath = value;
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsUsedCustomDownloadPath",
                    _IsUsedCustomDownloadPath);
                OnPropertyChanged("IsUsedCustomDownloadPath");
            }
        }

        private string _CustomDownloadPath;
        public string CustomDownloadPath
        {
            get
            {
                return _CustomDownloadPath;
            }
            set
            {
                _CustomDownloadPath = value;
                OnPropertyChanged("CustomDownloadPath");
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "CustomDownloadPath", _CustomDownloadPath);
            }
        }

        private string _IsShowedDownloadProgressUI;
        /// <summary>
        ///  三 下载时自动打开下载显示页面  IsShowedDownloadProgressUI
        /// </summary>
        public string IsShowedDownloadProgressUI
        {
            get
            {
                return _IsShowedDownloadProgressUI;
            }
            set
            {
                _IsShowedDownloadProgressUI = value;
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsShowedDownloadProgressUI",
                    _IsShowedDownloadProgressUI);
            }
        }

        /// <summary>
        /// Starts empty; nothing in this class adds nodes.
        /// </summary>
        public ObservableCollection<SettingNode> SettingNodes { get; set; } = new ObservableCollection<SettingNode>();
        #endregion

        public SettingsViewModel()
        {
            #region 版本信息
            ProductVersion = "v" + Device.Instance.BrowserVersion;
            _IsNeedToUpdate = Visibility.Collapsed;
            // The check runs off the UI thread and any exception is swallowed, so a failed check
            // leaves the hint Collapsed; only a result Code of 0 turns it Visible.
            Task.Run(() =>
            {
                try
                {
                    IsNeedToUpdate = AppUpgrade.CheckUpgrade(Device.Instance.BrowserVersion).Code == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                catch
                {


                }
            });

            OS = SystemInfo.SystemVer;
            // ChromeVersion comes from the product version of CefSharp.Core.dll in the app's CEF
            // folder and stays null when the file is absent.
            string v = Path.Combine(DependHelper.AppPath, DependHelper.CeflibPath, "CefSharp.Core.dll");
            if (File.Exists(v))
            {
                ChromeVersion = FileVersionInfo.GetVersionInfo(v).ProductVersion;
            }
            #endregion

            #region 基础内容
            //开机启动
            var st = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsStartUpWhenPowerOn", "");
            // With no stored value, start-up at power-on defaults to true only when ShowUIType is
            // "1", and to false for any other value.
            if (st.IsEmpty())
            {
                if (BrowserData.AppSettings.ShowUIType == "1")
                {
                    st = "true";
                }
                else
                {
                    st = "false";
                }
            }
            _IsStartUpWhenPowerOn = StringEx.ExToBool(st);

            //选项组
            var val = "";
            BrowserDbBusiness.BrowserKeyValuesHandler("ConfigIEVersion", ref val, "");
            // val goes in empty; if it comes back empty the local IE version is used, otherwise
            // its text must parse as an integer or int.Parse throws.
            _CurIEVersion = string.IsNullOrEmpty(val) ? Device.Instance.LocalIEVersion : int.Parse(val);

            var ieVersions = new List<int>() { 11, 10, 9, 8, 7 };
            // The filter is deferred and compares against LocalIEVersion each time the list is
            // enumerated; e.g. a local version of 9 gives 9, 8, 7.
            IEVersionList = ieVersions.Where(x => x <= Device.Instance.LocalIEVersion);

            //开机启动后最大化
            st = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsMaximizeWhenPowerOn", "true");
            _IsMaximizeWhenPowerOn = StringEx.ExToBool(st);
            //IE模式内容优化
            st = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsIEShowJson", "false");
            _IsIEShowJson = StringEx.ExToBool(st);
            //关闭时，隐藏到任务栏
            st = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "CloseType", "0");
            // Any stored CloseType other than 0 means close rather than hide; a missing value
            // defaults to 0, i.e. hide.
            _IsClose2Hide = (st == "0");
            #endregion


            #region 下载管理
            _IsAskedSaveFilePathBeforeDownload = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsAskedSaveFilePathBeforeDownload", "true");
            _IsUsedCustomDownloadPath = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsUsedCustomDownloadPath", "false");
            _CustomDownloadPath = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "CustomDownloadPath", KnownFolder.DefDownloadsPath());
            _IsShowedDownloadProgressUI = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsShowedDownloadProgressUI", "true");
            #endregion
        }
    }

    /// <summary>
    /// One entry of the settings navigation: a tag, a title, normal and selected image paths, and a
    /// sort key.
    /// </summary>
    public class SettingNode
    {
        public string Tag { get; set; }
        public string Title { get; set; }
        public string Img { get; set; }
        public string SelectedImg { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        public int SortIndex { get; set; }
    }
}
