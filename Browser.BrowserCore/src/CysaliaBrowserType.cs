namespace Browser.BrowserCore
{
    /// <summary>
    /// 浏览器内核类型。代码里同一内核有多个名称，同一内核的名称取同一个值：
    /// IE 内核（WinForms WebBrowser）：IE、IE11、Cysalia、WebForm、Webkit；
    /// Chrome 内核（CefSharp）：Chrome、CEF、WEB、Api。
    /// </summary>
    public enum CysaliaBrowserType
    {
        IE = 0,
        IE11 = IE,
        Cysalia = IE,
        WebForm = IE,
        Webkit = IE,

        Chrome = 1,
        CEF = Chrome,
        WEB = Chrome,
        Api = Chrome
    }
}
