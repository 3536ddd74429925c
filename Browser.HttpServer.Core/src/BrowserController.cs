/*
 * Serves HTTP endpoints under "/Web/Browser" that let a client drive an embedded browser:
 * navigating, tabs, cookies, DOM queries and input, screenshots, script execution, request filters
 * and PDF output. Each route lambda calls a handler method on this module. The handler builds a
 * command object with MyBind and passes it to the matching method on
 * HttpServerHelper.BrowserAction, and the lambda serializes the returned result with ToJson. Most
 * handlers catch exceptions and turn them into BaseResult.Exception so the client still gets JSON.
 * MyBind takes parameters from BatchParams when isBatch is set, from Nancy model binding for POST,
 * or from the second query-string value otherwise.
 */
using Microsoft.CSharp;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Routing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Browser.BrowserCore;
using Browser.BrowserCore.Models;
using Browser.BrowserUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.Command;
using Browser.Utils.Extensions;
using Browser.Utils.Models;

namespace Browser.HttpServer.Core
{
    /// <summary>
    /// Nancy module whose routes are all registered in the constructor. Every handler shares the
    /// parameter-binding logic in MyBind and the isBatch/BatchParams state at the bottom of the
    /// class.
    /// </summary>
    public class BrowserController : NancyModule
    {
        /// <summary>
        /// The base path is a prefix on every route below, so "/Ping" is served at
        /// "/Web/Browser/Ping".
        /// </summary>
        public BrowserController()
            : base("/Web/Browser")
        {
            // The Ping routes return fixed plain strings for POST and GET and never touch
            // BrowserAction, so they work as a liveness check. They are the only routes whose
            // answer is not passed through ToJson.
            Post("/Ping", p =>
            {
                return "Post OK";
            });
            Get("/Ping", p =>
            {
                return "Get OK";
            });

            // Every route lambda ignores its route parameter p. All input reaches the handlers
            // through MyBind, not through path captures.
            Post("/ActiveMainWindow", p =>
            {
                return ActiveMainWindow().ToJson();
            });
            Post("/status", p =>
            {
                // Reports provider information and whether the browser has been initialised,
                // without binding any request body.
                return Info().ToJson();
            });

            //窗体状态改变
            Post("/BrowserWindowState", p =>
            {
                // Route path and handler name match here; the lambda only serializes the handler's
                // BaseResult.
                return BrowserWindowState().ToJson();
            });

            Post("/NavigateTo", p =>
            {
                // NavigateTo, Back, Forward and Refresh have no try/catch of their own. A binding
                // failure or an exception from BrowserAction leaves the route as an exception
                // instead of a BaseResult.
                return NavigateTo().ToJson();
            });
            Post("/Back", p =>
            {
                return Back().ToJson();
            });
            Post("/Forward", p =>
            {
                return Forward().ToJson();
            });
            Post("/Refresh", p =>
            {
                return Refresh().ToJson();
            });
            Post("/CloseBrowser", p =>
            {
                // The route is named CloseBrowser but dispatches to CloseBrowserBySession, which
                // calls BrowserAction.CloseBrowser.
                return CloseBrowserBySession().ToJson();
            });
            Post("/SetBrowserUnNew", p =>
            {
                return SetBrowserUnNew().ToJson();
            });
            Post("/BrowserBusy", p =>
            {
                return BrowserBusy().ToJson();
            });

            Post("/GetDocumentInfo", p =>
            {
                // GetDocumentInfo is another handler without a try/catch, so its failures
                // propagate out of the route.
                return GetDocumentInfo().ToJson();
            });

            Post("/GetDomPostion", p =>
            {
                return GetDomPostion().ToJson();
            });

            Post("/CaptureDom", p =>
            {
                return CaptureDom().ToJson();
            });

            Post("/CaptureBrowser", p =>
            {
                return CaptureBrowser().ToJson();
            });

            Post("/ExecuteJsFunction", p =>
            {
                // ExecuteJsFunction goes through BrowserAction.EavaJScript and returns a
                // BaseResult<object>. ExecJScript below uses a separate command type and method
                // and returns an untyped BaseResult.
                return ExecuteJsFunction().ToJson();
            });

            Post("/ExecJScript", p =>
            {
                return ExecJScript().ToJson();
            });
            Post("/SetCookies", p =>
            {
                return SetCookies().ToJson();
            });

            Post("/SetCookieModel", p =>
            {
                return SetCookieModel().ToJson();
            });

            Post("/GetCookies", p =>
            {
                return GetCookies().ToJson();
            });
            Post("/GetCookieModels", p =>
            {
                return GetCookieModels().ToJson();
            });
            Post("/ClearCookies", p =>
            {
                return ClearCookies().ToJson();
            });
            // SetProxy never binds the request and always answers with the fixed
            // CustomError.Sys_Exception value.
            Post("/SetProxy", p =>
            {
                return SetProxy().ToJson();
            });
            Post("/SetUserAgent", p =>
            {
                return SetUserAgent().ToJson();
            });
            Post("/WaitDomElement", p =>
            {
                return WaitDomElement().ToJson();
            });
            Post("/WaitVariable", p =>
            {
                return WaitVariable().ToJson();
            });

            Post("/GetDomInnerText", p =>
            {
                return GetDomInnerText().ToJson();
            });

            Post("/TagDomList", p =>
            {
                return TagDomList().ToJson();
            });

            Post("/SetValue", p =>
            {
                return SetValue().ToJson();
            });
            Post("/FocusEvent", p =>
            {
                return FocusEvent().ToJson();
            });

            Post("/Click", p =>
            {
                return Click().ToJson();
            });

            Post("/DragSlider", p =>
            {
                return DragSlider().ToJson();
            });

            Post("/Scroll", p =>
            {
                return Scroll().ToJson();
            });

            #region 图片处理

            Post("/ScrollCaptureWebPage", p =>
            {
                // The image routes return whatever BrowserAction produces for the page or an
                // element; the lambdas only serialize it.
                return ScrollCaptureWebPage().ToJson();
            });

            Post("/GetImgBase64", p =>
            {
                return GetImgBase64().ToJson();
            });

            Post("/GetImgBase64BySrc", p =>
            {
                return GetImgBase64BySrc().ToJson();
            });


            #endregion


            #region Toggle

            Post("/AjaxGet", p =>
            {
                // AjaxGet and AjaxPost bind different command types (AjaxGetCmd, AjaxPostCmd) but
                // share the same catch-to-result pattern.
                return AjaxGet().ToJson();
            });
            Post("/AjaxPost", p =>
            {
                return AjaxPost().ToJson();
            });


            #endregion

            #region ChromeWindow


            Post("/GetAllTabs", p =>
            {
                // Tab listing returns a typed list of HtmlDocumentInfo, and switching returns the
                // HtmlDocumentInfo of the chosen tab.
                return GetAllTabs().ToJson();
            });


            Post("/SwitchTab", p =>
            {
                return SwitchTab().ToJson();
            });

            Post("/OpenNewTab", p =>
            {
                return OpenNewTab().ToJson();
            });

            Post("/PrintToPdf", p =>
            {
                return PrintToPdf().ToJson();
            });

            Post("/GetNewBrowser", p =>
            {
                return GetNewBrowser().ToJson();
            });

            Post("/AddRequestFilter", p =>
            {
                // Add and Remove both bind BaseRequestFilterCmd, while Get binds
                // GetRequestFilterCmd.
                return AddRequestFilter().ToJson();
            });
            Post("/GetRequestFilter", p =>
            {
                return GetRequestFilter().ToJson();
            });
            Post("/RemoveRequestFilter", p =>
            {
                return RemoveRequestFilter().ToJson();
            });

            Post("/AddLoadStartExecJs", p =>
            {
                // Add and Remove both bind LoadStartExecJsCmd, so one command shape describes the
                // script for both operations.
                return AddLoadStartExecJs().ToJson();
            });
            Post("/RemoveLoadStartExecJs", p =>
            {
                return RemoveLoadStartExecJs().ToJson();
            });


            #endregion

            #region Sap

            //请求API
            Post("/RequestSapApi", p =>
            {
                // RequestSapApi binds RequestSapApiCmd and forwards it unchanged to BrowserAction.
                return RequestSapApi().ToJson();
            });

            #endregion

            //根据选择器发送鼠标
            Post("/SendMouseBySelector", p =>
            {
                // Mouse input is addressed by selector through MouseOptionCmd, while keyboard
                // input below uses SendKeysCmd.
                return SendMouseBySelector().ToJson();
            });
            //发送键盘
            Post("/SendKeys", p =>
            {
                return SendKeys().ToJson();
            });
        }

        #region 基础服务
        /// <summary>
        /// 激活窗口
        /// </summary>
        /// <returns></returns>
        public BaseResult ActiveMainWindow()
        {
            // MyBind rethrows binding errors wrapped with the message "参数绑定异常". This catch turns
            // those, and any exception from BrowserAction, into BaseResult.Exception so the route
            // still returns a JSON result.
            try
            {
                // BrowserActionCmd is the plain command type shared by window activation, Back,
                // Forward, Refresh, CloseBrowserBySession, GetDocumentInfo, ScrollCaptureWebPage
                // and GetAllTabs.
                var form = this.MyBind<BrowserActionCmd>();

                return HttpServerHelper.BrowserAction.ActiveMainWindow(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }

        }

       
        private BaseResult Info()
        {
            try
            {
                // The anonymous object's Info and Init properties become keys of the result
                // payload when the route calls ToJson.
                return BaseResult.SuccessResult(new {Info=BrowserData.ProviderInfo , Init=BrowserData.BrowserInited });
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }

        /// <summary>
        /// 打开新标签
        /// </summary>
        /// <returns></returns>
        private object OpenNewTab()
        {
            // Declared to return object, not BaseResult, but the route still serializes it with
            // ToJson.
            try
            {
                var form = this.MyBind<NavigateCmd>();
                return HttpServerHelper.BrowserAction.OpenNewTab(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }

        private BaseResult SetUserAgent()
        {
            // SetUserAgentCmd is bound and passed through unchanged; the handler adds only the
            // exception conversion.
            try
            {
                var form = this.MyBind<SetUserAgentCmd>();
                return HttpServerHelper.BrowserAction.SetUserAgent(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }


        /// <summary>
        /// 设置窗口状态
        /// </summary>
        /// <returns></returns>
        private BaseResult BrowserWindowState()
        {

            // The window-state change is described entirely by BrowserWindowStateCmd; this method
            // adds no logic beyond binding and the catch.
            try
            {
                var form = this.MyBind<BrowserWindowStateCmd>();
                return HttpServerHelper.BrowserAction.BrowserWindowState(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }



        }

        /// <summary>
        /// These handlers are protected virtual, so a derived module can replace how navigation or
        /// script execution is dispatched while keeping the same routes.
        /// </summary>
        protected virtual BaseResult NavigateTo()
        {
            var form = this.MyBind<NavigateCmd>();
            return HttpServerHelper.BrowserAction.NavigateTo(form);
        }
        protected virtual BaseResult Back()
        {
            var form = this.MyBind<BrowserActionCmd>();

            return HttpServerHelper.BrowserAction.Back(form);
        }
        protected virtual BaseResult Forward()
        {
            var form = this.MyBind<BrowserActionCmd>();

            return HttpServerHelper.BrowserAction.Forward(form);
        }
        protected virtual BaseResult Refresh()
        {
            var form = this.MyBind<BrowserActionCmd>();

            return HttpServerHelper.BrowserAction.Refresh(form);
        }

        public virtual BaseResult CloseBrowserBySession()
        {

            // The public virtual handlers from here on keep the try/catch, so an override that
            // calls base still gets exception-to-result conversion.
            try
            {
                var form = this.MyBind<BrowserActionCmd>();

                return HttpServerHelper.BrowserAction.CloseBrowser(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }

        }




        public virtual BaseResult SetBrowserUnNew()
        {

            try
            {
                // SetBrowserUnNewCmd is bound and forwarded to BrowserAction.SetBrowserUnNew with
                // no extra checks.
                var form = this.MyBind<SetBrowserUnNewCmd>();

                return HttpServerHelper.BrowserAction.SetBrowserUnNew(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }

        }

        public virtual BaseResult BrowserBusy()
        {

            try
            {
                // BrowserBusyCmd is forwarded unchanged; the busy state itself is decided inside
                // BrowserAction.
                var form = this.MyBind<BrowserBusyCmd>();

                return HttpServerHelper.BrowserAction.BrowserBusy(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }

        }

        protected virtual BaseResult<HtmlDocumentInfo> GetDocumentInfo()
        {


            // Without a try/catch here, a bad request body surfaces as the wrapped binding
            // exception thrown by MyBind.
            var form = this.MyBind<BrowserActionCmd>();

            return HttpServerHelper.BrowserAction.GetDocumentInfo(form);

        }

        protected virtual BaseResult<object> ExecuteJsFunction()
        {


            var form = this.MyBind<ExecuteJsFunctionCmd>();

            // The bound ExecuteJsFunctionCmd is handed to EavaJScript, and its BaseResult<object>
            // is returned as is.
            return HttpServerHelper.BrowserAction.EavaJScript(form);

        }

        protected virtual BaseResult ExecJScript()
        {


            // ExecJScriptCmd is bound separately from ExecuteJsFunctionCmd, so the two script
            // routes accept different request shapes.
            var form = this.MyBind<ExecJScriptCmd>();

            return HttpServerHelper.BrowserAction.ExecJScript(form);

        }

        public BaseResult SetCookies()
        {

            try
            {
                // SetCookies binds SetCookieCmd, while SetCookieModel binds SetCookieModelCmd. The
                // two setters accept differently shaped request bodies.
                var form = this.MyBind<SetCookieCmd>();

                return HttpServerHelper.BrowserAction.SetCookies(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }

        public BaseResult SetCookieModel()
        {


            try
            {
                var form = this.MyBind<SetCookieModelCmd>();

                return HttpServerHelper.BrowserAction.SetCookieModel(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        public BaseResult GetCookies()
        {

            try
            {
                // GetCookies, GetCookieModels and ClearCookies all bind the same CookieCmd and
                // differ only in which BrowserAction method receives it.
                var form = this.MyBind<CookieCmd>();

                return HttpServerHelper.BrowserAction.GetCookies(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        public BaseResult GetCookieModels()
        {


            try
            {
                var form = this.MyBind<CookieCmd>();

                return HttpServerHelper.BrowserAction.GetCookieModels(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }
        }
        public BaseResult ClearCookies()
        {

            try
            {
                var form = this.MyBind<CookieCmd>();

                return HttpServerHelper.BrowserAction.ClearCookies(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }


        public BaseResult SetProxy()
        {

            // Returns the predefined CustomError.Sys_Exception as this handler's BaseResult
            // without reading the request, so every call to this route reports an error.
            return CustomError.Sys_Exception;

        }




        #endregion

        #region Sap

        //请求API
        public BaseResult RequestSapApi()
        {

            try
            {
                // RequestSapApiCmd carries the whole request description; the handler adds only
                // the exception conversion.
                var form = this.MyBind<RequestSapApiCmd>();
                return HttpServerHelper.BrowserAction.RequestSapApi(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        #endregion

        public BaseResult SendMouseBySelector()
        {
            try
            {
                // MouseOptionCmd is passed straight to BrowserAction.SendMouseBySelector.
                var form = this.MyBind<MouseOptionCmd>();

                return HttpServerHelper.BrowserAction.SendMouseBySelector(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        public BaseResult SendKeys()
        {
            try
            {
                // SendKeysCmd is passed straight to BrowserAction.SendKeys.
                var form = this.MyBind<SendKeysCmd>();

                return HttpServerHelper.BrowserAction.SendKeys(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }


        #region 请求过滤器

        public BaseResult AddRequestFilter()
        {
            try
            {
                // BaseRequestFilterCmd identifies the filter to add; RemoveRequestFilter below
                // binds the same type.
                var form = this.MyBind<BaseRequestFilterCmd>();

                return HttpServerHelper.BrowserAction.AddRequestFilter(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        public BaseResult GetRequestFilter()
        {
            try
            {
                // GetRequestFilterCmd is a separate type from the add/remove command, so lookups
                // use their own request shape.
                var form = this.MyBind<GetRequestFilterCmd>();

                return HttpServerHelper.BrowserAction.GetRequestFilter(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        public BaseResult RemoveRequestFilter()
        {
            try
            {
                var form = this.MyBind<BaseRequestFilterCmd>();

                return HttpServerHelper.BrowserAction.RemoveRequestFilter(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        #endregion

        #region 加载执行JS
        public BaseResult AddLoadStartExecJs()
        {
            try
            {
                // LoadStartExecJsCmd is bound for both registering and removing load-start
                // scripts.
                var form = this.MyBind<LoadStartExecJsCmd>();

                return HttpServerHelper.BrowserAction.AddLoadStartExecJs(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        public BaseResult RemoveLoadStartExecJs()
        {
            try
            {
                var form = this.MyBind<LoadStartExecJsCmd>();

                return HttpServerHelper.BrowserAction.RemoveLoadStartExecJs(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        #endregion

        /// <summary>
        /// 页面中某个Dom元素出现则返回，否则直到超时。
        /// </summary>
        /// <returns></returns>
        public BaseResult WaitDomElement()
        {
            try
            {
                // The handler returns only when BrowserAction.WaitDomElement returns, so the HTTP
                // request stays open for the whole wait.
                var form = this.MyBind<WaitDomElementCmd>();

                return HttpServerHelper.BrowserAction.WaitDomElement(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }

        public BaseResult WaitVariable()
        {
            try
            {
                // Like WaitDomElement, the response is produced only after
                // BrowserAction.WaitVariable returns.
                var form = this.MyBind<WaitVariableCmd>();

                return HttpServerHelper.BrowserAction.WaitVariable(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }


        /// <summary>
        /// 获取dom元素的值
        /// </summary>
        /// <returns></returns>
        public BaseResult GetDomInnerText()
        {
            try
            {
                // DomElementCmd is the same command type GetDomPostion binds, so both routes
                // accept the same element description.
                var form = this.MyBind<DomElementCmd>();


                return HttpServerHelper.BrowserAction.GetDomInnerText(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }


        public BaseResult TagDomList()
        {
            try
            {
                // TagDomListCmd is forwarded unchanged to BrowserAction.TagDomList.
                var form = this.MyBind<TagDomListCmd>();


                return HttpServerHelper.BrowserAction.TagDomList(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }

        }



        public BaseResult SetValue()
        {

            try
            {
                // SetDomValueCmd carries both the target element and the value; the handler only
                // binds and forwards it.
                var form = this.MyBind<SetDomValueCmd>();


                return HttpServerHelper.BrowserAction.SetValue(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }

        }


        /// <summary>
        /// 获取焦点
        /// </summary>
        /// <returns></returns>
        public BaseResult FocusEvent()
        {
            try
            {
                // FocusEventCmd is forwarded to BrowserAction.FocusEvent without further checks.
                var form = this.MyBind<FocusEventCmd>();


                return HttpServerHelper.BrowserAction.FocusEvent(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        /// <summary>
        /// 点击事件
        /// </summary>
        /// <returns></returns>
        public BaseResult Click()
        {
            try
            {
                // ClickDomCmd is forwarded to BrowserAction.Click without further checks.
                var form = this.MyBind<ClickDomCmd>();


                return HttpServerHelper.BrowserAction.Click(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }
        /// <summary>
        /// 拖拽操作
        /// </summary>
        /// <returns></returns>
        public BaseResult DragSlider()
        {
            try
            {
                // DragSliderCmd is forwarded to BrowserAction.DragSlider without further checks.
                var form = this.MyBind<DragSliderCmd>();

                return HttpServerHelper.BrowserAction.DragSlider(form);
            }
            catch (Exception ex)
            {
                return BaseResult.Exception(ex);
            }
        }

        /// <summary>
        /// 滚动条操作
        /// </summary>
        /// <returns></returns>
        public BaseResult Scroll()
        {
            try
            {
                // ScrollBarCmd is forwarded to BrowserAction.Scroll without further checks.
                var form = this.MyBind<ScrollBarCmd>();

                return HttpServerHelper.BrowserAction.Scroll(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }

        }

        #region 截图

        public BaseResult ScrollCaptureWebPage()
        {
            try
            {
                // The scrolling capture needs no command fields beyond those of the plain
                // BrowserActionCmd.
                var form = this.MyBind<BrowserActionCmd>();
                return HttpServerHelper.BrowserAction.ScrollCaptureWebPage(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }
        }

        public BaseResult GetImgBase64()
        {
            try
            {

                // GetImgBase64 and GetImgBase64BySrc both bind DomImgBase64Cmd and differ only in
                // which BrowserAction method handles it.
                var form = this.MyBind<DomImgBase64Cmd>();
                return HttpServerHelper.BrowserAction.GetImgBase64(form);

            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }

        }
        /// <summary>
        /// Declared to return object instead of BaseResult; the route serializes the result with
        /// ToJson either way.
        /// </summary>
        public object GetImgBase64BySrc()
        {
            try
            {

                var form = this.MyBind<DomImgBase64Cmd>();
                return HttpServerHelper.BrowserAction.GetImgBase64BySrc(form);

            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }

        }

        #endregion

        #region 网络请求

        public BaseResult AjaxGet()
        {
            try
            {
                // AjaxGetCmd is forwarded to BrowserAction.AjaxGet.
                var form = this.MyBind<AjaxGetCmd>();


                return HttpServerHelper.BrowserAction.AjaxGet(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }
        }
        public BaseResult AjaxPost()
        {
            try
            {
                // AjaxPostCmd is forwarded to BrowserAction.AjaxPost.
                var form = this.MyBind<AjaxPostCmd>();


                return HttpServerHelper.BrowserAction.AjaxPost(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }
        }



        #endregion


        #region 获取元素位置信息


        /// <summary>
        /// 获取dom元素位置信息
        /// </summary>
        /// <returns></returns>
        public BaseResult<BoundingRect> GetDomPostion()
        {
            try
            {
                var form = this.MyBind<DomElementCmd>();

                return HttpServerHelper.BrowserAction.GetDomPostion(form);
            }
            catch (Exception ex)
            {

                // Uses the generic BaseResult<BoundingRect>.Exception so the catch returns the
                // same result type the method declares.
                return BaseResult<BoundingRect>.Exception(ex);
            }


        }


        #endregion


        #region 截取浏览器快照
        public BaseResult<ImageInfo> CaptureDom()
        {
            try
            {
                var form = this.MyBind<CaptureDomCmd>();

                return HttpServerHelper.BrowserAction.CaptureDom(form);
            }
            catch (Exception ex)
            {

                // Uses BaseResult<ImageInfo>.Exception to keep the declared generic return type.
                return BaseResult<ImageInfo>.Exception(ex);
            }


        }

        /// <summary>
        /// 截取浏览器快照
        /// </summary>
        /// <returns></returns>
        public BaseResult<ImageInfo> CaptureBrowser()
        {

            // Builds an error result from the Code and Msg of CustomError.Sys_Exception and never
            // binds the request, so this route always reports failure.
            return BaseResult<ImageInfo>.ErrorResult(CustomError.Sys_Exception.Code, CustomError.Sys_Exception.Msg);

        }
        #endregion

        #region 生成pdf

        public BaseResult PrintToPdf()
        {
            try
            {
                // PrintToPdfCmd is forwarded unchanged to BrowserAction.PrintToPdf.
                var form = this.MyBind<PrintToPdfCmd>();


                return HttpServerHelper.BrowserAction.PrintToPdf(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }
        }

        public BaseResult GetNewBrowser()
        {


            try
            {
                // GetNewBrowserCmd is forwarded unchanged to BrowserAction.GetNewBrowser.
                var form = this.MyBind<GetNewBrowserCmd>();

                return HttpServerHelper.BrowserAction.GetNewBrowser(form);
            }
            catch (Exception ex)
            {

                return BaseResult.Exception(ex);
            }


        }
        /// <summary>
        /// 获取窗口中所有标签
        /// </summary>
        /// <returns></returns>
        public BaseResult<List<HtmlDocumentInfo>> GetAllTabs()
        {

            try
            {
                var form = this.MyBind<BrowserActionCmd>();
                return HttpServerHelper.BrowserAction.GetAllTabs(form);

            }
            catch (Exception ex)
            {

                // Returns a typed exception result so the route's payload type stays a list of
                // HtmlDocumentInfo.
                return BaseResult<List<HtmlDocumentInfo>>.Exception(ex);
            }

        }
        public BaseResult<HtmlDocumentInfo> SwitchTab()
        {
            try
            {
                // SwitchTabCmd is forwarded unchanged, and the HtmlDocumentInfo of the chosen tab
                // comes back from BrowserAction.
                var form = this.MyBind<SwitchTabCmd>();


                return HttpServerHelper.BrowserAction.SwitchTab(form);

            }
            catch (Exception ex)
            {

                return BaseResult<HtmlDocumentInfo>.Exception(ex);
            }



        }
        #endregion

        #region Niubility
        /// <summary>
        /// When isBatch is true, MyBind ignores the HTTP request and deserializes BatchParams as
        /// JSON into the command type. Nothing in this class sets either property, so they stay
        /// false and null unless assigned from outside.
        /// </summary>
        public bool isBatch { get; set; }
        public String BatchParams { get; set; }

        /// <summary>
        /// 从QueryValue或者Form中按Name解析参数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="isPost"></param>
        /// <returns></returns>
        public T MyBind<T>(bool isPost = true)
        {
            // Every failure in the three branches is caught below and rethrown with a fixed
            // message, keeping the original as InnerException.
            try
            {
                // The batch check comes before isPost, so batch parameters take priority even for
                // POST handlers.
                if (this.isBatch)
                {
                    return JsonConvert.DeserializeObject<T>(BatchParams);
                }
                else if (isPost)
                {
                    // Nancy's Bind<T> builds T from the incoming request data. Every call in this
                    // class uses the default isPost = true, so this is the branch normally taken.
                    return this.Bind<T>();
                }
                else
                {
                    // Reached only when a caller passes isPost false. It reads the value at index
                    // 1, meaning the second query-string value in enumeration order, and parses it
                    // as JSON. For example, with ?a=1&cmd={...} it would deserialize the {...}
                    // part.
                    return JsonConvert.DeserializeObject<T>(getQueryValue(Request, 1));
                }


            }
            catch (Exception ex)
            {

                // The handlers that have a try/catch convert this wrapped exception into
                // BaseResult.Exception. The ones without one let it leave the route.
                throw new Exception("参数绑定异常", ex);
            }
        }


        /// <summary>
        /// 获取请求中所有参数的value值
        /// </summary>
        /// <param name="request"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public string getQueryValue(Request request, int index)
        {

            // The counter is zero-based, so index 1 selects the second value of
            // request.Query.Values.
            int i = 0;
            foreach (var value in request.Query.Values)
            {
                // Returns the first value whose position equals index, stopping the loop there.
                if (i == index)
                {
                    return value;
                }
                i++;
            }
            // Returned when the query has fewer than index + 1 values, and also for a negative
            // index, because the counter starts at 0 and only increases.
            return "";

        }


        #endregion
    }
}
