namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 新窗口事件的处理结果：OnlyRequest 为 true 时不打开新窗口；否则在 NewBrowser（新页签的内核）中打开
    /// </summary>
    public class NewWindowResult
    {
        public bool OnlyRequest { get; }

        /// <summary>
        /// Chrome 内核为新的 BrowserUserControl，IE 内核为它的 FBaseBrowser
        /// </summary>
        public object NewBrowser { get; }

        public NewWindowResult(bool onlyRequest)
        {
            OnlyRequest = onlyRequest;
        }

        public NewWindowResult(bool onlyRequest, object newBrowser)
        {
            OnlyRequest = onlyRequest;
            NewBrowser = newBrowser;
        }
    }
}
