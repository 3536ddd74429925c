using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Browser.BrowserCore;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Helpers.Http;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.Command;
using Browser.CoreModels.Models;
using Browser.HttpServer.NamePipes;
using Browser.Utils.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Browser.Tests.AutomationApi
{
    /// <summary>
    /// The browser side for the tests: records every call the pipe dispatcher makes (real tabs need WPF).
    /// </summary>
    public class RecordingBrowserAction : IBrowserAction
    {
        public static readonly HtmlDocumentInfo Tab = new HtmlDocumentInfo { Title = "标签", Url = "http://127.0.0.1/page", TabId = "7" };
        public static readonly AutoBrowserInfo Info = new AutoBrowserInfo { BrowserType = CysaliaBrowserType.Chrome, Session = "s1", Port = "58242", ProcessId = "42" };

        public readonly ConcurrentQueue<(string Name, JToken Arg, string Reply)> Calls = new ConcurrentQueue<(string, JToken, string)>();

        private T Record<T>(object arg, T reply, [CallerMemberName] string name = null)
        {
            Calls.Enqueue((name, arg == null ? null : JToken.FromObject(arg), JsonConvert.SerializeObject(reply)));
            return reply;
        }

        private BaseResult Record(object arg, [CallerMemberName] string name = null) => Record(arg, BaseResult.SuccessResult(name), name);

        public BaseResult ProcessCall(ProcessCallArg arg) => Record(arg);

        public BaseResult BrowserWindowState(BrowserWindowStateCmd cmd) => Record(cmd);
        public BaseResult ActiveMainWindow(BrowserActionCmd cmd) => Record(cmd);
        public AutoBrowserInfo BrowserInfo() => Record(null, Info);
        public BaseResult<AutoBrowserInfo> RunBrowser(RunBrowserCmd cmd) => Record(cmd, BaseResult<AutoBrowserInfo>.SuccessResult(Info));
        public BaseResult CloseBrowser(BrowserActionCmd cmd) => Record(cmd);
        public BaseResult SetBrowserUnNew(SetBrowserUnNewCmd cmd) => Record(cmd);
        public BaseResult BrowserBusy(BrowserBusyCmd cmd) => Record(cmd);
        public BaseResult NavigateTo(NavigateCmd cmd) => Record(cmd);
        public BaseResult OpenNewTab(NavigateCmd cmd) => Record(cmd);
        public BaseResult Back(BrowserActionCmd cmd) => Record(cmd);
        public BaseResult Forward(BrowserActionCmd cmd) => Record(cmd);
        public BaseResult Refresh(BrowserActionCmd cmd) => Record(cmd);
        public BaseResult<HtmlDocumentInfo> GetDocumentInfo(BrowserActionCmd cmd) => Record(cmd, BaseResult<HtmlDocumentInfo>.SuccessResult(Tab));
        public BaseResult<object> EavaJScript(ExecuteJsFunctionCmd cmd) => Record(cmd, BaseResult<object>.SuccessResult("脚本结果"));
        public BaseResult ExecJScript(ExecJScriptCmd cmd) => Record(cmd);
        public BaseResult SetCookies(SetCookieCmd cmd) => Record(cmd);
        public BaseResult SetCookieModel(SetCookieModelCmd cmd) => Record(cmd);
        public BaseResult GetCookies(CookieCmd cmd) => Record(cmd);
        public BaseResult GetCookieModels(CookieCmd cmd) => Record(cmd);
        public BaseResult ClearCookies(CookieCmd cmd) => Record(cmd);
        public BaseResult WaitDomElement(WaitDomElementCmd cmd) => Record(cmd);
        public BaseResult WaitVariable(WaitVariableCmd cmd) => Record(cmd);
        public BaseResult GetDomInnerText(DomElementCmd cmd) => Record(cmd);
        public BaseResult TagDomList(TagDomListCmd cmd) => Record(cmd);
        public BaseResult SetValue(SetDomValueCmd cmd) => Record(cmd);
        public BaseResult FocusEvent(FocusEventCmd cmd) => Record(cmd);
        public BaseResult Click(ClickDomCmd cmd) => Record(cmd);
        public BaseResult DragSlider(DragSliderCmd cmd) => Record(cmd);
        public BaseResult Scroll(ScrollBarCmd cmd) => Record(cmd);
        public BaseResult GetImgBase64(DomImgBase64Cmd cmd) => Record(cmd);
        public BaseResult AjaxGet(AjaxGetCmd cmd) => Record(cmd);
        public BaseResult AjaxPost(AjaxPostCmd cmd) => Record(cmd);
        public BaseResult<BoundingRect> GetDomPostion(DomElementCmd cmd) => Record(cmd, BaseResult<BoundingRect>.SuccessResult(new BoundingRect { left = 1, top = 2, width = 3, height = 4 }));
        public BaseResult<ImageInfo> CaptureDom(CaptureDomCmd cmd) => Record(cmd, BaseResult<ImageInfo>.SuccessResult(new ImageInfo { Width = 5, Height = 6, ImgBase64 = "AAAA" }));
        public BaseResult<List<HtmlDocumentInfo>> GetAllTabs(BrowserActionCmd cmd) => Record(cmd, BaseResult<List<HtmlDocumentInfo>>.SuccessResult(new List<HtmlDocumentInfo> { Tab }));
        public BaseResult<HtmlDocumentInfo> SwitchTab(SwitchTabCmd cmd) => Record(cmd, BaseResult<HtmlDocumentInfo>.SuccessResult(Tab));
        public BaseResult SetUserAgent(SetUserAgentCmd cmd) => Record(cmd);
        public BaseResult GetImgBase64BySrc(DomImgBase64Cmd cmd) => Record(cmd);
        public BaseResult ScrollCaptureWebPage(BrowserActionCmd cmd) => Record(cmd);
        public BaseResult PrintToPdf(PrintToPdfCmd cmd) => Record(cmd);
        public BaseResult GetNewBrowser(GetNewBrowserCmd cmd) => Record(cmd);
        public BaseResult RequestSapApi(RequestSapApiCmd cmd) => Record(cmd);
        public BaseResult SendMouseBySelector(MouseOptionCmd cmd) => Record(cmd);
        public BaseResult SendKeys(SendKeysCmd cmd) => Record(cmd);
        public BaseResult AddRequestFilter(BaseRequestFilterCmd cmd) => Record(cmd);
        public BaseResult GetRequestFilter(GetRequestFilterCmd cmd) => Record(cmd);
        public BaseResult RemoveRequestFilter(BaseRequestFilterCmd cmd) => Record(cmd);
        public BaseResult AddLoadStartExecJs(LoadStartExecJsCmd cmd) => Record(cmd);
        public BaseResult RemoveLoadStartExecJs(LoadStartExecJsCmd cmd) => Record(cmd);
    }

    /// <summary>
    /// The forwarding process's local service (HttpServerHelper with NamePipeBrowserAction, as HttpThreadRun
    /// starts it) and one browser session whose pipe server the dispatcher serves, registered through /Tax/ConnectPipe.
    /// </summary>
    public class AutomationApiFixture : IDisposable
    {
        public const string Url = "http://127.0.0.1";
        public readonly int Port;
        public readonly string Session = Guid.NewGuid().ToString("N");
        public readonly RecordingBrowserAction Browser = new RecordingBrowserAction();

        public AutomationApiFixture()
        {
            Port = Loopback.FreePort();
            HttpServerHelper.Run(Url, Port, new NamePipeBrowserAction());
            NamePipeServerHelper.Run(Url, Port, Session, Browser);
        }

        public void Dispose()
        {
            HttpServerHelper.Stop();
        }
    }

    public class AutomationApiTests : IClassFixture<AutomationApiFixture>
    {
        private readonly AutomationApiFixture fixture;

        public AutomationApiTests(AutomationApiFixture fixture)
        {
            this.fixture = fixture;
            while (fixture.Browser.Calls.TryDequeue(out _))
            {
            }
        }

        private string Send(string method, string path, string body = null)
        {
            var response = Loopback.Send(method, $"{AutomationApiFixture.Url}:{fixture.Port}{path}", body);
            Assert.Equal(200, response.Status);
            return response.Body;
        }

        private (string Name, JToken Arg, string Reply) WaitCall()
        {
            (string, JToken, string) call = default;
            Assert.True(SpinWait.SpinUntil(() => fixture.Browser.Calls.TryDequeue(out call), 5000), "no call reached the browser");
            return call;
        }

        [Theory]
        [InlineData("NavigateTo", "NavigateTo", "{\"Url\":\"http://127.0.0.1/a\",\"IsWaitComplete\":false}", true)]
        [InlineData("NavigateTo", "NavigateTo", "{\"Url\":\"http://127.0.0.1/b\"}", false)]
        [InlineData("ExecuteJsFunction", "EavaJScript", "{\"FunctionName\":\"f\",\"FunctionCode\":\"function f(){return 1;}\"}", true)]
        [InlineData("GetAllTabs", "GetAllTabs", "{}", false)]
        [InlineData("SwitchTab", "SwitchTab", "{\"TabId\":7,\"Title\":\"标签\"}", true)]
        [InlineData("GetDomPostion", "GetDomPostion", "{\"CssSelector\":\"#a\",\"InnerFrameList\":[\"main\"]}", true)]
        [InlineData("CaptureDom", "CaptureDom", "{\"Id\":\"img\",\"DLeft\":2}", false)]
        [InlineData("CloseBrowser", "CloseBrowser", "{}", true)]
        public void WebBrowserRoute_ReachesTheBrowserOverThePipe_AndAnswersWithItsReply(string route, string requestType, string body, bool withSession)
        {
            var request = JObject.Parse(body);
            if (withSession)
            {
                request["Session"] = fixture.Session;
            }

            var reply = Send("POST", "/Web/Browser/" + route, request.ToString(Formatting.None));

            var call = WaitCall();
            Assert.Equal(requestType, call.Name);
            foreach (var property in request.Properties())
            {
                Assert.True(JToken.DeepEquals(property.Value, call.Arg[property.Name]), property.Name);
            }
            Assert.Equal(call.Reply, reply);
        }

        [Theory]
        [InlineData("POST")]
        [InlineData("GET")]
        public void TaxProcessCall_ReachesTheBrowser_AndAnswersWithItsReply(string method)
        {
            var arg = "{\"TypeCode\":1,\"TaskName\":\"关闭密码自动填充框\"}";

            var reply = method == "POST" ? Send("POST", "/Tax/ProcessCall", arg) : Send("GET", "/Tax/ProcessCall?arg=" + Uri.EscapeDataString(arg));

            var call = WaitCall();
            Assert.Equal("ProcessCall", call.Name);
            Assert.Equal(1, (int)call.Arg["TypeCode"]);
            Assert.Equal("关闭密码自动填充框", (string)call.Arg["TaskName"]);
            Assert.Equal(call.Reply, reply);
        }

        [Fact]
        public void TaxProcessCall_Async_AnswersAtOnce_AndStillReachesTheBrowser()
        {
            Assert.Equal("", Send("POST", "/Tax/ProcessCall", "{\"TypeCode\":1,\"TaskName\":\"外部任务\",\"IsAsync\":true}"));

            var call = WaitCall();
            Assert.Equal("外部任务", (string)call.Arg["TaskName"]);
        }

        [Theory]
        [InlineData("LoginTaxByFlows")]
        [InlineData("LoginDzswjWebSite")]
        public void TaxLogin_ForARequestTheBrowserDoesNotHandle_AnswersNotImplemented(string route)
        {
            var reply = Send("POST", "/Tax/" + route, JsonConvert.SerializeObject(new ProcessCallArg { CallId = fixture.Session, CallJson = "{}" }));

            var result = JsonConvert.DeserializeObject<BaseResult>(reply);
            Assert.Equal(CustomError.NotImplemented.Code, result.Code);
            Assert.EndsWith(route, result.Msg);
        }

        [Fact]
        public void NamePipeBrowserAction_BrowserInfoAndRunBrowser_ComeBackFromTheBrowser()
        {
            var action = new NamePipeBrowserAction();

            var info = action.BrowserInfo();
            Assert.Equal("BrowserInfo", WaitCall().Name);
            Assert.Equal(JsonConvert.SerializeObject(RecordingBrowserAction.Info), JsonConvert.SerializeObject(info));

            var run = action.RunBrowser(new RunBrowserCmd { BrowserType = CysaliaBrowserType.Chrome, Url = "http://127.0.0.1/x" });
            var call = WaitCall();
            Assert.Equal("RunBrowser", call.Name);
            Assert.Equal("http://127.0.0.1/x", (string)call.Arg["Url"]);
            Assert.Equal("42", run.Data.ProcessId);
        }

        [Fact]
        public void RobotRoutes_AreNotServedOnTheBrowsersPort()
        {
            Assert.Equal(404, Loopback.Send("GET", $"{AutomationApiFixture.Url}:{fixture.Port}/FstpRPA/Ping").Status);
        }

        [Fact]
        public void WebBrowserRoute_ForASessionWithNoBrowser_AnswersEmpty_AndReachesNoOtherBrowser()
        {
            var reply = Send("POST", "/Web/Browser/NavigateTo", "{\"Session\":\"closed-browser\",\"Url\":\"http://127.0.0.1/\"}");

            Assert.Equal("", reply);
            Assert.True(fixture.Browser.Calls.IsEmpty);
        }
    }

    public class NamePipeDispatchTests
    {
        private class ThrowingBrowserAction : RecordingBrowserAction
        {
            public BaseResult PushQdptData(string callJson) => throw new InvalidOperationException("标签页已关闭");
        }

        [Theory]
        [InlineData("{\"RequestType\":\"Connect\"}", null, "OK")]
        [InlineData("{\"RequestType\":\"PushFpdkData\",\"RequestContent\":\"{}\"}", -1099, "功能未实现：PushFpdkData")]
        [InlineData("{\"RequestType\":\"PushQdptData\",\"RequestContent\":\"\\\"{}\\\"\"}", -1000, "标签页已关闭")]
        [InlineData("not json", -1000, "")]
        public void Dispatch_AnswersConnect_AndReportsWhatItCannotDo(string message, int? code, string text)
        {
            var reply = NamePipeServerHelper.Dispatch(new ThrowingBrowserAction(), message);

            if (code == null)
            {
                Assert.Equal(text, reply);
                return;
            }
            var result = JsonConvert.DeserializeObject<BaseResult>(reply);
            Assert.Equal(code, result.Code);
            Assert.StartsWith(text, result.Msg);
        }
    }
}
