/*
 * Contract for driving a browser through command objects: window state, navigation and tabs,
 * cookies, DOM queries and input, scripts, capture, PDF output, request filters and load-start
 * scripts. Every member takes exactly one command model except BrowserInfo, which takes none and
 * returns AutoBrowserInfo unwrapped. Seven members return the generic BaseResult<T>: RunBrowser,
 * GetDocumentInfo, EavaJScript, GetDomPostion, CaptureDom, GetAllTabs and SwitchTab. The rest
 * return a plain BaseResult.
 */
using System.Collections.Generic;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.Command;
using Browser.Utils.Models;

namespace Browser.BrowserUI.Helpers.Http
{
	public interface IBrowserAction
	{
		BaseResult BrowserWindowState(BrowserWindowStateCmd cmd);

		BaseResult ActiveMainWindow(BrowserActionCmd cmd);

		AutoBrowserInfo BrowserInfo();

		BaseResult<AutoBrowserInfo> RunBrowser(RunBrowserCmd cmd);

		BaseResult CloseBrowser(BrowserActionCmd cmd);

		BaseResult SetBrowserUnNew(SetBrowserUnNewCmd cmd);

		BaseResult BrowserBusy(BrowserBusyCmd cmd);

		BaseResult NavigateTo(NavigateCmd cmd);

		BaseResult OpenNewTab(NavigateCmd cmd);

		BaseResult Back(BrowserActionCmd cmd);

		BaseResult Forward(BrowserActionCmd cmd);

		BaseResult Refresh(BrowserActionCmd cmd);

		BaseResult<HtmlDocumentInfo> GetDocumentInfo(BrowserActionCmd cmd);

		/// <summary>
		/// EavaJScript returns its payload typed only as object, while ExecJScript returns a plain
		/// BaseResult with no typed payload.
		/// </summary>
		BaseResult<object> EavaJScript(ExecuteJsFunctionCmd cmd);

		BaseResult ExecJScript(ExecJScriptCmd cmd);

		BaseResult SetCookies(SetCookieCmd cmd);

		BaseResult SetCookieModel(SetCookieModelCmd cmd);

		BaseResult GetCookies(CookieCmd cmd);

		BaseResult GetCookieModels(CookieCmd cmd);

		BaseResult ClearCookies(CookieCmd cmd);

		BaseResult WaitDomElement(WaitDomElementCmd cmd);

		BaseResult WaitVariable(WaitVariableCmd cmd);

		BaseResult GetDomInnerText(DomElementCmd cmd);

		BaseResult TagDomList(TagDomListCmd cmd);

		BaseResult SetValue(SetDomValueCmd cmd);

		BaseResult FocusEvent(FocusEventCmd cmd);

		BaseResult Click(ClickDomCmd cmd);

		BaseResult DragSlider(DragSliderCmd cmd);

		BaseResult Scroll(ScrollBarCmd cmd);

		BaseResult GetImgBase64(DomImgBase64Cmd cmd);

		BaseResult AjaxGet(AjaxGetCmd cmd);

		BaseResult AjaxPost(AjaxPostCmd cmd);

		BaseResult<BoundingRect> GetDomPostion(DomElementCmd cmd);

		BaseResult<ImageInfo> CaptureDom(CaptureDomCmd cmd);

		BaseResult<List<HtmlDocumentInfo>> GetAllTabs(BrowserActionCmd cmd);

		/// <summary>
		/// SwitchTab hands back the same HtmlDocumentInfo shape that GetDocumentInfo and GetAllTabs
		/// return.
		/// </summary>
		BaseResult<HtmlDocumentInfo> SwitchTab(SwitchTabCmd cmd);

		BaseResult SetUserAgent(SetUserAgentCmd cmd);

		BaseResult GetImgBase64BySrc(DomImgBase64Cmd cmd);

		BaseResult ScrollCaptureWebPage(BrowserActionCmd cmd);

		BaseResult PrintToPdf(PrintToPdfCmd cmd);

		BaseResult GetNewBrowser(GetNewBrowserCmd cmd);

		BaseResult RequestSapApi(RequestSapApiCmd cmd);

		BaseResult SendMouseBySelector(MouseOptionCmd cmd);

		BaseResult SendKeys(SendKeysCmd cmd);

		/// <summary>
		/// Adding and removing a filter share BaseRequestFilterCmd, while GetRequestFilter takes
		/// its own GetRequestFilterCmd.
		/// </summary>
		BaseResult AddRequestFilter(BaseRequestFilterCmd cmd);

		BaseResult GetRequestFilter(GetRequestFilterCmd cmd);

		BaseResult RemoveRequestFilter(BaseRequestFilterCmd cmd);

		/// <summary>
		/// Adding and removing load-start scripts both take the same LoadStartExecJsCmd type.
		/// </summary>
		BaseResult AddLoadStartExecJs(LoadStartExecJsCmd cmd);

		BaseResult RemoveLoadStartExecJs(LoadStartExecJsCmd cmd);
	}
}
