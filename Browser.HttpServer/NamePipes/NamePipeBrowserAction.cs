/*
 * Forwards each browser command to another process through NamePipeHttpHelper and turns the text
 * reply back into a typed result. Every method follows one path: it puts the command into a
 * NamePipeRequest, with the method's own name as RequestType and the command serialized by
 * Newtonsoft as RequestContent, then converts that request with ToJson. When the command's Session
 * is not empty, the text goes to CheckThenQuery together with that session; otherwise QueryByAny
 * gets the text alone. The reply string is deserialized into the method's return type. The class
 * has no fields, so calls share no state here and need no set order.
 */
using System.Collections.Generic;
using Browser.BrowserCore.Models;
using Browser.BrowserUI;
using Browser.BrowserUI.Helpers.Browser;
using Browser.BrowserUI.Helpers.Http;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.Command;
using Browser.CoreModels.Models;
using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Newtonsoft.Json;
using static Browser.BrowserUI.ForegroundWindowNativeHelper;

namespace Browser.HttpServer.NamePipes
{
    /// <summary>
    /// Implements IBrowserAction purely by delegation: no method here acts on a browser itself, and
    /// none catches exceptions, so a failure in the helper or in JSON parsing reaches the caller
    /// unchanged. A new command follows the same pattern: build the request with nameof on the new
    /// method, test Session, and deserialize into the declared return type.
    /// </summary>
    public class NamePipeBrowserAction : IBrowserAction
    {
        #region 应用控制

        /// <summary>
        ///     浏览器窗口状态操作
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult BrowserWindowState(BrowserWindowStateCmd cmd)
        {
            // nameof(BrowserWindowState) is fixed when the code is compiled, so RequestType
            // carries the literal text "BrowserWindowState". Renaming this method changes the text
            // that is sent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(BrowserWindowState),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The request text is built before this test because both branches send the same
            // string. Only the helper call differs: a non-empty Session is passed to
            // CheckThenQuery, and an empty one falls through to QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                // Newtonsoft fills BaseResult from the reply JSON. With default settings, unknown
                // members in the reply are ignored and members it lacks keep their default values.
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            // If the reply text is the JSON literal null, DeserializeObject returns null, and that
            // null is what the caller receives.
            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     关闭浏览器
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult CloseBrowser(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // The command is serialized before ToJson runs, so RequestContent holds it as a JSON
            // string of its own. The receiving side gets the command as text inside the request,
            // not as a nested object.
            var request = new NamePipeRequest
            {
                RequestType = nameof(CloseBrowser),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same session test as every other command-taking method. A command with a Session is
            // never sent through QueryByAny, and one without a Session is never sent through
            // CheckThenQuery.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     取消新窗口
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SetBrowserUnNew(SetBrowserUnNewCmd cmd)
        {
            // RequestType is the text "SetBrowserUnNew", spelled exactly as the method is named.
            // The SetBrowserUnNewCmd goes into RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SetBrowserUnNew),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routing depends only on Session. No other field of SetBrowserUnNewCmd affects which
            // helper method is called.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     强制某些请求浏览器保持Busy状态
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult BrowserBusy(BrowserBusyCmd cmd)
        {
            // RequestType is the text "BrowserBusy". The BrowserBusyCmd, including its Session, is
            // serialized whole into RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(BrowserBusy),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The Session is read twice: here to choose the helper, and inside RequestContent,
            // which already contains it because the whole command was serialized.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     浏览器信息（任一浏览器）
        /// </summary>
        /// <returns></returns>
        public AutoBrowserInfo BrowserInfo()
        {
            // There is no command here, so RequestContent is never assigned and only RequestType
            // "BrowserInfo" identifies the query.
            var request = new NamePipeRequest
            {
                RequestType = nameof(BrowserInfo)
            }.ToJson();

            // With no command there is no Session to test, so this query always uses QueryByAny.
            // The reply is read as a bare AutoBrowserInfo, not wrapped in BaseResult.
            return JsonConvert.DeserializeObject<AutoBrowserInfo>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     启动浏览器（RunBrowserCmd没有Session，由任一浏览器执行）
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult<AutoBrowserInfo> RunBrowser(RunBrowserCmd cmd)
        {
            // The RunBrowserCmd is serialized into RequestContent like the others, but no Session
            // test follows.
            var request = new NamePipeRequest
            {
                RequestType = nameof(RunBrowser),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Always sent through QueryByAny. The reply is read as BaseResult<AutoBrowserInfo>, so
            // the browser info arrives inside BaseResult<T>, whereas BrowserInfo returns it bare.
            return JsonConvert.DeserializeObject<BaseResult<AutoBrowserInfo>>(NamePipeHttpHelper.QueryByAny(request));
        }

        #endregion

        #region 网页元素相关

        /// <summary>
        ///     网页跳转
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult NavigateTo(NavigateCmd cmd)
        {
            // RequestType is the text "NavigateTo". OpenNewTab sends the same NavigateCmd type, so
            // this text is the only thing that tells the two requests apart.
            var request = new NamePipeRequest
            {
                RequestType = nameof(NavigateTo),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // A NavigateCmd with an empty Session goes through QueryByAny, whatever its other
            // fields hold.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     新开标签打开网页
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult OpenNewTab(NavigateCmd cmd)
        {
            // RequestType is "OpenNewTab". Everything else matches NavigateTo: the same command
            // type, the same routing and the same BaseResult reply.
            var request = new NamePipeRequest
            {
                RequestType = nameof(OpenNewTab),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session exactly as in NavigateTo. Only the RequestType text differs
            // between the two requests.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     后退操作
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult Back(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // Back, Forward and Refresh all serialize the same BrowserActionCmd type. For the same
            // command they differ only in RequestType: "Back", "Forward" or "Refresh".
            var request = new NamePipeRequest
            {
                RequestType = nameof(Back),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // An empty Session sends the Back request through QueryByAny instead of
            // CheckThenQuery.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     前进操作
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult Forward(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // RequestType is "Forward". The content is identical to what Back would send for the
            // same command.
            var request = new NamePipeRequest
            {
                RequestType = nameof(Forward),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same branch as Back. Only the session decides which helper method is used.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     刷新
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult Refresh(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // RequestType is "Refresh". The serialized BrowserActionCmd is the same shape as for
            // Back and Forward.
            var request = new NamePipeRequest
            {
                RequestType = nameof(Refresh),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // CheckThenQuery receives the session separately from the request text, even though
            // the text already contains it inside RequestContent.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     获取标签文档相关信息
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult<HtmlDocumentInfo> GetDocumentInfo(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // RequestType is "GetDocumentInfo". This is the first method here whose reply carries
            // a typed payload, HtmlDocumentInfo.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetDocumentInfo),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Both branches deserialize into BaseResult<HtmlDocumentInfo>. Changing the return
            // type means changing both calls to match.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult<HtmlDocumentInfo>>(
                        NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult<HtmlDocumentInfo>>(NamePipeHttpHelper.QueryByAny(request));
        }


        /// <summary>
        ///     执行JS函数调用
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult<object> EavaJScript(ExecuteJsFunctionCmd cmd)
        {
            // RequestType is the text "EavaJScript", spelled exactly as the method name, and the
            // ExecuteJsFunctionCmd goes into RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(EavaJScript),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            if (!cmd.Session.IsEmpty())
            {
                // The payload type is object, so Newtonsoft builds JObject or JArray for JSON
                // objects and arrays. A bare number such as 3 arrives as a long, and text arrives
                // as a string.
                return JsonConvert.DeserializeObject<BaseResult<object>>(
                    NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            // Same object payload as the session branch. Callers must inspect the runtime type of
            // the data before using it.
            return JsonConvert.DeserializeObject<BaseResult<object>>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     执行JS代码
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult ExecJScript(ExecJScriptCmd cmd)
        {
            // RequestType is "ExecJScript". Unlike EavaJScript, this method returns plain
            // BaseResult with no typed payload.
            var request = new NamePipeRequest
            {
                RequestType = nameof(ExecJScript),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session like every other command-taking method.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }


        /// <summary>
        ///     设置Cookie
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SetCookies(SetCookieCmd cmd)
        {
            // RequestType is "SetCookies" and the content is a SetCookieCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SetCookies),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // A SetCookieCmd with an empty Session goes through QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }
        
        /// <summary>
        ///     设置Cookie
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SetCookieModel(SetCookieModelCmd cmd)
        {
            // RequestType is "SetCookieModel". It takes its own SetCookieModelCmd, so the content
            // differs from SetCookies as well as the request name.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SetCookieModel),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routing and result handling match SetCookies. Only the command type and the
            // RequestType differ.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     获取Cookie，仅限获取全域名(Domain为“.domain.com”)下的Cookie
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult GetCookies(CookieCmd cmd)
        {
            // RequestType is "GetCookies". GetCookieModels and ClearCookies also serialize a
            // CookieCmd, so for the same command only this text separates the three requests.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetCookies),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The reply is read as plain BaseResult; no typed payload type is declared for it
            // here.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     获取Cookie，仅限获取全域名(Domain为“.domain.com”)下的Cookie
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult GetCookieModels(CookieCmd cmd)
        {
            // RequestType is "GetCookieModels". The content is the same CookieCmd shape GetCookies
            // sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetCookieModels),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same routing as GetCookies, and the reply is likewise read as plain BaseResult.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }


        /// <summary>
        ///     清除Cookie
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult ClearCookies(CookieCmd cmd)
        {
            // RequestType is "ClearCookies", the third request built from a CookieCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(ClearCookies),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // An empty Session sends the clear request through QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     等待目标DOM元素渲染出来
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult WaitDomElement(WaitDomElementCmd cmd)
        {
            // RequestType is "WaitDomElement". This method has no timeout of its own; it returns
            // only when the helper call returns a reply or throws.
            var request = new NamePipeRequest
            {
                RequestType = nameof(WaitDomElement),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session. Any waiting happens inside the helper call, so this thread is
            // held for as long as that call runs.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     等待全局JS变量为期望值
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult WaitVariable(WaitVariableCmd cmd)
        {
            // RequestType is "WaitVariable", with the WaitVariableCmd as content. As with
            // WaitDomElement, no timeout is applied here.
            var request = new NamePipeRequest
            {
                RequestType = nameof(WaitVariable),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The call holds the current thread until CheckThenQuery or QueryByAny returns.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     获取指定DOM元素的文本内容
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult GetDomInnerText(DomElementCmd cmd)
        {
            // RequestType is "GetDomInnerText". GetDomPostion serializes the same DomElementCmd
            // type but expects a typed BoundingRect reply.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetDomInnerText),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The reply is read as plain BaseResult, unlike GetDomPostion, which reads
            // BaseResult<BoundingRect> from the same kind of command.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     对指定DOM标签(如div、input)列表添加自定义属性
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult TagDomList(TagDomListCmd cmd)
        {
            // RequestType is "TagDomList" and the content is a TagDomListCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(TagDomList),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session like the others, with a plain BaseResult reply.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     设置指定DOM标签的value属性，不能用psValue方式设置DOM的value属性，否则绑定了的事件行为不会被执行。
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SetValue(SetDomValueCmd cmd)
        {
            // RequestType is the text "SetValue". The SetDomValueCmd goes into RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SetValue),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Session decides the helper call; the value being set travels only inside
            // RequestContent.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     模拟指定DOM聚焦动作
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult FocusEvent(FocusEventCmd cmd)
        {
            // RequestType is "FocusEvent", and the content is a FocusEventCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(FocusEvent),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // An empty Session sends the focus request through QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     点击动作
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult Click(ClickDomCmd cmd)
        {
            // RequestType is the text "Click", the same as the method name, and the content is a
            // ClickDomCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(Click),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session, with a plain BaseResult reply.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     拖动滑块
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult DragSlider(DragSliderCmd cmd)
        {
            // RequestType is "DragSlider"; the DragSliderCmd is serialized whole.
            var request = new NamePipeRequest
            {
                RequestType = nameof(DragSlider),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same two-way routing as every command-taking method.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     滚动动作
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult Scroll(ScrollBarCmd cmd)
        {
            // RequestType is "Scroll" and the content is a ScrollBarCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(Scroll),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // A non-empty Session goes to CheckThenQuery together with the request text.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     将元素DOM转换为Base64数据
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult GetImgBase64(DomImgBase64Cmd cmd)
        {
            // RequestType is "GetImgBase64". GetImgBase64BySrc sends the same DomImgBase64Cmd type
            // under a different RequestType.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetImgBase64),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The reply is read as plain BaseResult. No typed image payload is declared here,
            // unlike CaptureDom.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     发送一个GET/POST请求而不会触发浏览器Loading
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult AjaxGet(AjaxGetCmd cmd)
        {
            // RequestType is "AjaxGet". AjaxPost uses its own AjaxPostCmd, so the two differ in
            // content as well as in name.
            var request = new NamePipeRequest
            {
                RequestType = nameof(AjaxGet),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session. The reply is read as plain BaseResult.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     发送一个GET/POST请求而不会触发浏览器Loading
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult AjaxPost(AjaxPostCmd cmd)
        {
            // RequestType is "AjaxPost", and the AjaxPostCmd goes into RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(AjaxPost),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same routing as AjaxGet.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     获取DOM元素位置
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult<BoundingRect> GetDomPostion(DomElementCmd cmd)
        {
            // RequestType is the text "GetDomPostion", spelled exactly as the method name. The
            // DomElementCmd is the same type GetDomInnerText sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetDomPostion),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Both branches read BaseResult<BoundingRect>. Changing the return type means changing
            // both calls to match.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult<BoundingRect>>(NamePipeHttpHelper.CheckThenQuery(cmd.Session,
                        request));
            }

            return JsonConvert.DeserializeObject<BaseResult<BoundingRect>>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     根据元素Selector截图（暂未支持QQ的可视化灰度页面）
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult<ImageInfo> CaptureDom(CaptureDomCmd cmd)
        {
            // RequestType is "CaptureDom". The reply carries an ImageInfo payload inside
            // BaseResult<T>.
            var request = new NamePipeRequest
            {
                RequestType = nameof(CaptureDom),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // CaptureDomCmd is routed by its Session, like every other command.
            if (!cmd.Session.IsEmpty())
            {
                return JsonConvert.DeserializeObject<BaseResult<ImageInfo>>(NamePipeHttpHelper.CheckThenQuery(
                    cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult<ImageInfo>>(NamePipeHttpHelper.QueryByAny(request));
        }

        #endregion

        #region 浏览器标签页面相关

        /// <summary>
        /// Reads the reply as a List&lt;HtmlDocumentInfo&gt; inside BaseResult. Routing is the same
        /// as for the single-document GetDocumentInfo.
        /// </summary>
        public BaseResult<List<HtmlDocumentInfo>> GetAllTabs(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // RequestType is "GetAllTabs", and the content is a BrowserActionCmd like the one Back
            // sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetAllTabs),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // An empty Session sends the query through QueryByAny. Otherwise CheckThenQuery gets
            // the session and the request text.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult<List<HtmlDocumentInfo>>>(
                        NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult<List<HtmlDocumentInfo>>>(
                NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     切换标签页
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult<HtmlDocumentInfo> SwitchTab(SwitchTabCmd cmd)
        {
            // RequestType is "SwitchTab". The reply is read as one HtmlDocumentInfo, the same
            // payload type GetDocumentInfo returns.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SwitchTab),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Both branches deserialize into BaseResult<HtmlDocumentInfo>.
            if (!cmd.Session.IsEmpty())
            {
                return JsonConvert.DeserializeObject<BaseResult<HtmlDocumentInfo>>(
                    NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult<HtmlDocumentInfo>>(
                NamePipeHttpHelper.QueryByAny(request));
        }

        #endregion

        #region 扩展功能

        /// <summary>
        ///     设置UserAgent
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SetUserAgent(SetUserAgentCmd cmd)
        {
            // RequestType is "SetUserAgent", with the SetUserAgentCmd serialized into
            // RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SetUserAgent),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session, with a plain BaseResult reply.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     获取Src里的图片转成base64并返回;
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult GetImgBase64BySrc(DomImgBase64Cmd cmd)
        {
            // RequestType is "GetImgBase64BySrc". Its content is a DomImgBase64Cmd, the same type
            // GetImgBase64 sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetImgBase64BySrc),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same routing and plain BaseResult reply as GetImgBase64.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     滚动长截图
        ///     通过滚动实现网页的长截图
        ///     支持：普通页面及网页嵌套页面
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult ScrollCaptureWebPage(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // RequestType is "ScrollCaptureWebPage". It takes a plain BrowserActionCmd, so the
            // request carries no capture options beyond that type's fields.
            var request = new NamePipeRequest
            {
                RequestType = nameof(ScrollCaptureWebPage),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // The reply is read as plain BaseResult. No typed image payload is declared here,
            // unlike CaptureDom.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     打印为PDF
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult PrintToPdf(PrintToPdfCmd cmd)
        {
            // RequestType is "PrintToPdf" and the content is a PrintToPdfCmd.
            var request = new NamePipeRequest
            {
                RequestType = nameof(PrintToPdf),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session like every other command-taking method.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }


        /// <summary>
        ///     获取新窗口的browser
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult GetNewBrowser(GetNewBrowserCmd cmd)
        {
            // RequestType is "GetNewBrowser", with a GetNewBrowserCmd as content.
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetNewBrowser),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // An empty Session sends the request through QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     激活主窗口
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult ActiveMainWindow(BrowserUI.Models.BrowserActionCmd cmd)
        {
            // RequestType is "ActiveMainWindow". The content is a BrowserActionCmd like the one
            // Back sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(ActiveMainWindow),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session, with a plain BaseResult reply.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     发送SapApi请求
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult RequestSapApi(RequestSapApiCmd cmd)
        {
            // RequestType is "RequestSapApi", and the RequestSapApiCmd is serialized into
            // RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(RequestSapApi),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();
            // The request text is complete before this test, so both helper calls send the same
            // string.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     通过元素选择器获取鼠标点击坐标进行点击,前提是获取选择器类型的,如果选择器命中元素,执行按钮点击，如果是点击下拉,执行选择器匹配的元素点击
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SendMouseBySelector(MouseOptionCmd cmd)
        {
            // RequestType is "SendMouseBySelector", with a MouseOptionCmd as content.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SendMouseBySelector),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session, with a plain BaseResult reply.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     通过元素选择器获取鼠标点击坐标进行点击,前提是获取选择器类型的,如果选择器命中元素,执行按钮聚焦
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult SendKeys(SendKeysCmd cmd)
        {
            // RequestType is "SendKeys", with the SendKeysCmd serialized whole into
            // RequestContent.
            var request = new NamePipeRequest
            {
                RequestType = nameof(SendKeys),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // A non-empty Session goes to CheckThenQuery; an empty one goes to QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }


        #endregion

        #region 收集器配置

        /// <summary>
        ///     初始化网络监控
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult AddRequestFilter(BaseRequestFilterCmd cmd)
        {
            // RequestType is "AddRequestFilter". RemoveRequestFilter sends the same
            // BaseRequestFilterCmd type, so for the same command only this text tells them apart.
            var request = new NamePipeRequest
            {
                RequestType = nameof(AddRequestFilter),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session like every other command-taking method.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        /// Sends a GetRequestFilterCmd under RequestType "GetRequestFilter". The reply is read as
        /// plain BaseResult.
        /// </summary>
        public BaseResult GetRequestFilter(GetRequestFilterCmd cmd)
        {
            var request = new NamePipeRequest
            {
                RequestType = nameof(GetRequestFilter),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // An empty Session sends the query through QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     取消网络监控
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BaseResult RemoveRequestFilter(BaseRequestFilterCmd cmd)
        {
            // RequestType is "RemoveRequestFilter". For the same command, the content matches what
            // AddRequestFilter sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(RemoveRequestFilter),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Same routing as AddRequestFilter.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     页面加载开始时时执行一段JS
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public  BaseResult AddLoadStartExecJs(LoadStartExecJsCmd cmd)
        {
            // RequestType is "AddLoadStartExecJs". RemoveLoadStartExecJs serializes the same
            // LoadStartExecJsCmd type under its own name.
            var request = new NamePipeRequest
            {
                RequestType = nameof(AddLoadStartExecJs),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // Routed by Session, with a plain BaseResult reply.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        /// <summary>
        ///     移除载入文档前执行的JS
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public  BaseResult RemoveLoadStartExecJs(LoadStartExecJsCmd cmd)
        {
            // RequestType is "RemoveLoadStartExecJs". For the same command, the content matches
            // what AddLoadStartExecJs sends.
            var request = new NamePipeRequest
            {
                RequestType = nameof(RemoveLoadStartExecJs),
                RequestContent = JsonConvert.SerializeObject(cmd)
            }.ToJson();

            // A non-empty Session goes to CheckThenQuery; otherwise the request goes through
            // QueryByAny.
            if (!cmd.Session.IsEmpty())
            {
                return
                    JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.CheckThenQuery(cmd.Session, request));
            }

            return JsonConvert.DeserializeObject<BaseResult>(NamePipeHttpHelper.QueryByAny(request));
        }

        #endregion
    }
}
