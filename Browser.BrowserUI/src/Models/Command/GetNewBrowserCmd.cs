namespace Browser.BrowserUI.Models.Command
{
    /// <summary>
    /// Command data only. How CloseOld, CreateNew and the timeout are used is up to whoever handles
    /// the command.
    /// </summary>
    public class GetNewBrowserCmd : BrowserActionCmd
    {
        public bool CloseOld { get; set; }
        public int CreateNew { get; set; }

        /// <summary>
        /// 转到新窗口后, 新窗口被驱动打开所设置的WebDriverID
        /// </summary>
        public string WebDriverID { get; set; }

        /// <summary>
        /// 等待完成的时间, 不传这里默认5000
        /// </summary>
        public int WaitNewTimeout { get; set; } = 5000;
    }
}
