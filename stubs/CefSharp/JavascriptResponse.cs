// A plain stand-in for CefSharp (the Chromium renderer): the answer to a script run in the page.
namespace CefSharp
{
    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }
}
