namespace Browser.BrowserUI.Models
{
    /// <summary>
    /// 自定义配置节
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// All values are kept as strings and parsed by callers; this class does no checking.
        /// </summary>
        public string SE { get; set; }
        public string Start { get; set; }
        public string ApiEnvironment { get; set; }
        public string Url { get; set; }
        public int Port { get; set; }
        public string Information { get; set; }
        public string Entertainment
        {
            get;set;
        }
        public string Moto { get; set; }
        public string  Business { get; set; }
        public string Sport { get; set; }
        public string City { get; set; }
        public string DefaultBrowser { get; set; }
        public string HideTabViewDT { get; set; }
        public string DebugerLog { get; set; }
        /// <summary>
        /// 是否在二级窗体中(与当前类重用;所以可控性不强)
        /// </summary>
        public string Show2Browser { get; set; }
        /// <summary>
        /// 1:8,2:税务所UI
        /// </summary>
        public string ShowUIType { get; set; }
        /// <summary>
        /// 发票助手应用标识
        /// </summary>
        public string FpxzAppID { get; set; }
        /// <summary>
        /// 拆英电子税务局版本
        /// </summary>
        public string CszsVersion { get; set; }
        /// <summary>
        /// CEF组件下载地址
        /// </summary>
        public string CeflibUrl { get; set; }
        /// <summary>
        /// 应用标识
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 消息接收应用程序标识
        /// </summary>
        public string MsgAppID{get;set;}
        /// <summary>
        /// 下载视图按钮
        /// </summary>
        public string DownloadViewShow { get; set; }
        /// <summary>
        /// 			浏览历史视图按钮
        /// </summary>
        public string BrowseHistoryViewShow { get; set; }
        /// <summary>
        /// 			碎片收藏视图按钮
        /// </summary>
        public string CollectBtnShow { get; set; }
        /// <summary>
        /// 			碎片收藏视图按钮
        /// </summary>
        public string CBtnShow { get; set; }
        /// <summary>
        /// 			菜单按钮条
        /// </summary>
        public string TabMenuShow { get; set; }
        /// <summary>
        /// 			工具条
        /// </summary>
        public string TabNavToolShow { get; set; }
        /// <summary>
        /// 			状态显示条
        /// </summary>
        public string StatusBarShow { get; set; }
        /// <summary>
        /// 客户列表下拉框
        /// </summary>
        public string CustListBoxShow { get; set; }

    }
}
