using Browser.BrowserCore;
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.Extensions;
using Browser.BrowserCore.IE;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Helpers.Http;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.Command;
using Browser.BrowserUI.Tabs;
using Browser.CoreModels.Models;
using Browser.Utils;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Input;
using static Browser.BrowserUI.ForegroundWindowNativeHelper;

namespace Browser.BrowserUI.Helpers.Browser
{
    /// <summary>
    /// 浏览器进程内的自动化操作：作用于本程序的窗口与标签页（导航、执行脚本经 FBaseBrowser，页面元素操作经脚本）。
    /// 由 NamePipeServerHelper 按请求名调用，目标标签页由 cmd.Page 指定（WorkTabID，或 Url/Title 包含的文字），未指定时为当前标签页
    /// </summary>
    public class LocalBrowserAction : IBrowserAction
    {
        private const string FunctionName = "__browserAction";

        /// <summary>
        /// 等待元素、变量的默认时间（毫秒）
        /// </summary>
        private const int WaitTimeout = 30000;

        private static bool isBusy;

        #region 应用控制

        public BaseResult BrowserWindowState(BrowserWindowStateCmd cmd)
        {
            var mw = Window;
            if (mw == null) return NoTab;
            mw.Dispatcher.Invoke(() => mw.ShowWindow(cmd));
            return CustomError.Success;
        }

        public BaseResult ActiveMainWindow(BrowserActionCmd cmd)
        {
            var mw = Window;
            if (mw == null) return NoTab;
            mw.Dispatcher.Invoke(() => mw.SetForegroundWindow());
            return CustomError.Success;
        }

        public AutoBrowserInfo BrowserInfo()
        {
            return new AutoBrowserInfo
            {
                BrowserType = FindTab(null)?.BrowserType ?? DefaultBrowserType,
                Session = BrowserData.Session,
                APIAddress = BrowserData.AppSettings?.Url,
                Port = BrowserData.AppSettings?.Port.ToString(),
                ProcessId = Process.GetCurrentProcess().Id.ToString(),
                ProcessPath = ProcessUtil.GetCurExeFileFullName()
            };
        }

        /// <summary>
        /// 启动一个新的浏览器进程，第4个启动参数选内核（"2" 为 Chrome）
        /// </summary>
        public BaseResult<AutoBrowserInfo> RunBrowser(RunBrowserCmd cmd)
        {
            string path = cmd.BrowserPath.IsEmpty() ? ProcessUtil.GetCurExeFileFullName() : cmd.BrowserPath;
            var process = Process.Start(new ProcessStartInfo(path, "\"\" \"\" \"\" " + (cmd.BrowserType == CysaliaBrowserType.Chrome ? "2" : "1"))
            {
                WorkingDirectory = Path.GetDirectoryName(path)
            });
            var info = new AutoBrowserInfo
            {
                BrowserType = cmd.BrowserType,
                APIAddress = BrowserData.AppSettings?.Url,
                Port = BrowserData.AppSettings?.Port.ToString(),
                ProcessId = process?.Id.ToString(),
                ProcessPath = path
            };
            // 新进程的session由它自己登记到本地服务，启动参数也不带打开的地址
            return BaseResult<AutoBrowserInfo>.SuccessResult(info, cmd.Url.IsEmpty() ? "" : "浏览器已启动，未打开地址：" + cmd.Url);
        }

        public BaseResult CloseBrowser(BrowserActionCmd cmd)
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, "自动化接口关闭浏览器");
            BrowserData.UserClose = 1;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var mw in BrowserData.MainWindows.ToList())
                {
                    mw.Close();
                }
            }));
            return CustomError.Success;
        }

        public BaseResult SetBrowserUnNew(SetBrowserUnNewCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.IsOpenNew = !cmd.UnNew;
            return CustomError.Success;
        }

        public BaseResult BrowserBusy(BrowserBusyCmd cmd)
        {
            if (cmd.IsBusy.HasValue)
            {
                isBusy = cmd.IsBusy.Value;
            }
            return BaseResult.SuccessResult(isBusy);
        }

        #endregion

        #region 网页元素相关

        public BaseResult NavigateTo(NavigateCmd cmd)
        {
            return Navigate(FindTab(cmd), cmd);
        }

        public BaseResult OpenNewTab(NavigateCmd cmd)
        {
            return Navigate(TabControlsManager.CreateNewTabView(DefaultBrowserType), cmd);
        }

        public BaseResult Back(BrowserActionCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.BaseBrowser.Back();
            return CustomError.Success;
        }

        public BaseResult Forward(BrowserActionCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.BaseBrowser.Forward();
            return CustomError.Success;
        }

        public BaseResult Refresh(BrowserActionCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.BaseBrowser.Refresh(false);
            return CustomError.Success;
        }

        public BaseResult<HtmlDocumentInfo> GetDocumentInfo(BrowserActionCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return BaseResult<HtmlDocumentInfo>.ErrorResult(NoTab.Code, NoTab.Msg);
            return BaseResult<HtmlDocumentInfo>.SuccessResult(tab.GetDocumentInfo());
        }

        public BaseResult<object> EavaJScript(ExecuteJsFunctionCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return BaseResult<object>.ErrorResult(NoTab.Code, NoTab.Msg);
            return BaseResult<object>.SuccessResult(tab.BaseBrowser.EavaJScript(cmd.FunctionName, cmd.FunctionCode));
        }

        public BaseResult ExecJScript(ExecJScriptCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            return BaseResult.SuccessResult(tab.BaseBrowser.EavaJScript(FunctionName, "function " + FunctionName + "(){return window.eval('" + Js(cmd.JScriptCode) + "');}"));
        }

        public BaseResult SetCookies(SetCookieCmd cmd)
        {
            var expires = cmd.ExpiresDate == DateTime.MinValue ? DateTime.Now.AddDays(1) : cmd.ExpiresDate;
            if (IsChrome(cmd))
            {
                ChromeSettings.SetCookie(cmd.Url, cmd.CookieName, cmd.CookieData, expires);
            }
            else
            {
                IEUtil.SetCookie(cmd.Url, cmd.CookieName, cmd.CookieData, expires);
            }
            return CustomError.Success;
        }

        /// <summary>
        /// 设置到内核的 Cookie 存储；地址取 Cookie 的域名和路径，没有域名时为目标标签页的地址
        /// </summary>
        public BaseResult SetCookieModel(SetCookieModelCmd cmd)
        {
            var cookie = cmd.Model;
            var url = cookie.Domain.IsEmpty() ? FindTab(cmd)?.BaseBrowser.LocationURL : (cookie.Secure ? "https://" : "http://") + cookie.Domain.TrimStart('.') + (cookie.Path ?? "/");
            if (url.IsEmpty()) return NoTab;
            var set = IsChrome(cmd) ? ChromeSettings.SetCookie(url, cookie) : IEUtil.SetCookie(url, cookie);
            return set ? CustomError.Success : BaseResult.ErrorResult(CustomError.Sys_Exception.Code, "设置Cookie失败：" + cookie.Name);
        }

        /// <summary>
        /// Url 为空时读取目标标签页的 document.cookie，否则读取内核中该地址的 Cookie
        /// </summary>
        public BaseResult GetCookies(CookieCmd cmd)
        {
            if (cmd.Url.IsEmpty()) return RunScript(FindTab(cmd), "return document.cookie;");
            return BaseResult.SuccessResult(string.Join("; ", Cookies(cmd).Select(c => c.Name + "=" + c.Value)));
        }

        public BaseResult GetCookieModels(CookieCmd cmd)
        {
            return BaseResult.SuccessResult(Cookies(cmd));
        }

        /// <summary>
        /// Url 为空时清除目标标签页的 Cookie（脚本），否则删除内核中该地址的 Cookie
        /// </summary>
        public BaseResult ClearCookies(CookieCmd cmd)
        {
            if (!cmd.Url.IsEmpty())
            {
                return BaseResult.SuccessResult(IsChrome(cmd) ? ChromeSettings.DeleteCookies(cmd.Url) : IEUtil.DeleteCookies(cmd.Url));
            }
            return RunScript(FindTab(cmd), "var cs=document.cookie.split(';');for(var i=0;i<cs.length;i++){var n=cs[i].split('=')[0].replace(/^\\s+|\\s+$/g,'');if(n)document.cookie=n+'=;expires=Thu, 01 Jan 1970 00:00:00 GMT;path=/';}return '1';");
        }

        public BaseResult WaitDomElement(WaitDomElementCmd cmd)
        {
            return WaitScript(FindTab(cmd), DocJs(cmd.InnerFrameList) + ElementJs(cmd) + "return e?'1':null;", WaitTimeout);
        }

        public BaseResult WaitVariable(WaitVariableCmd cmd)
        {
            return WaitScript(FindTab(cmd), "var v=window.eval('" + Js(cmd.Variable) + "');return (typeof v=='undefined'||v===null)?null:''+v;", WaitTimeout);
        }

        public BaseResult GetDomInnerText(DomElementCmd cmd)
        {
            return RunScript(FindTab(cmd), DocJs(cmd.InnerFrameList) + ElementJs(cmd) + "return e?(e.innerText||e.textContent||''):null;");
        }

        public BaseResult TagDomList(TagDomListCmd cmd)
        {
            var result = RunScript(FindTab(cmd), DocJs(cmd.InnerFrameList) + "var p=" + (cmd.CssSelector.IsEmpty() ? "d" : "d.querySelector('" + Js(cmd.CssSelector) + "')") +
                ";var l=p.getElementsByTagName('" + Js(cmd.TagName.IsEmpty() ? "*" : cmd.TagName) + "'),a=[];for(var i=0;i<l.length;i++)a.push(l[i].outerHTML);return a.join('\\u0001');");
            if (result.Code == 0)
            {
                string list = (string)result.Data;
                result.Data = list == "" ? new List<string>() : list.Split('\u0001').ToList();
            }
            return result;
        }

        public BaseResult SetValue(SetDomValueCmd cmd)
        {
            string value = "'" + Js(cmd.Value) + "'";
            string set = cmd.ByJquery
                ? "(d.defaultView||d.parentWindow).jQuery(e).val(" + value + ");"
                : "e.value=" + value + ";";
            string events = cmd.ByEvent
                ? "var ns=['input','change','blur'];for(var i=0;i<ns.length;i++){var ev=d.createEvent('HTMLEvents');ev.initEvent(ns[i],true,true);e.dispatchEvent(ev);}"
                : "";
            return RunScript(FindTab(cmd), DocJs(cmd.InnerFrameList) + ElementJs(cmd.CssSelector) + "if(!e)return null;" + set + events + "return '1';");
        }

        public BaseResult FocusEvent(FocusEventCmd cmd)
        {
            return RunScript(FindTab(cmd), DocJs(cmd.InnerFrameList) + ElementJs(cmd.CssSelector) + "if(!e)return null;e." + (cmd.IsFocus ? "focus" : "blur") + "();return '1';");
        }

        public BaseResult Click(ClickDomCmd cmd)
        {
            var tab = FindTab(cmd);
            if (cmd.ByMouse)
            {
                return MouseAt(tab, DocJs(cmd.InnerFrameList) + ElementJs(cmd), 0, 0, 0, false);
            }
            return RunScript(tab, DocJs(cmd.InnerFrameList) + ElementJs(cmd) + "if(!e)return null;" + (cmd.IsAsync ? "setTimeout(function(){e.click();},0);" : "e.click();") + "return '1';");
        }

        /// <summary>
        /// 按住滑块，每步移动 Speed 像素，拖动 BlockWidth 像素后松开
        /// </summary>
        public BaseResult DragSlider(DragSliderCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            string elementJs = DocJs(cmd.InnerFrameList) + ElementJs(cmd.SliderSelector);
            var wait = WaitScript(tab, elementJs + "return e?'1':null;", cmd.MillisecondsTimeout);
            if (wait.Code != 0) return wait;
            var rect = ScreenRect(tab, elementJs);
            if (rect == null) return ScriptFailed;
            int x = rect.Value.X + rect.Value.Width / 2, y = rect.Value.Y + rect.Value.Height / 2;
            int step = Math.Max(1, cmd.Speed);
            SetCursorPos(x, y);
            mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
            for (int moved = 0; moved < cmd.BlockWidth; moved += step)
            {
                Thread.Sleep(10);
                SetCursorPos(x + Math.Min(moved + step, cmd.BlockWidth), y);
            }
            Thread.Sleep(10);
            mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
            return CustomError.Success;
        }

        public BaseResult Scroll(ScrollBarCmd cmd)
        {
            string js = cmd.ScrollType == ScrollType.ScrollIntoView
                ? ElementJs(cmd.Selector) + "if(!e)return null;e.scrollIntoView();"
                : "(d.defaultView||d.parentWindow).scrollTo(" + cmd.X + "," + cmd.Y + ");";
            return RunScript(FindTab(cmd), DocJs(cmd.InnerFrameList) + js + "return '1';");
        }

        /// <summary>
        /// 等待图片加载完成，经 canvas 转为 base64（不带 data: 前缀）
        /// </summary>
        public BaseResult GetImgBase64(DomImgBase64Cmd cmd)
        {
            var tab = FindTab(cmd);
            string elementJs = DocJs(cmd.InnerFrameList) + ElementJs(cmd.ImgSelector);
            var wait = WaitScript(tab, elementJs + "return e&&e.complete?'1':null;", cmd.MillisecondsTimeout);
            if (wait.Code != 0) return wait;
            return RunScript(tab, elementJs + "var c=d.createElement('canvas');c.width=e.naturalWidth||e.width;c.height=e.naturalHeight||e.height;c.getContext('2d').drawImage(e,0,0);var u=c.toDataURL('image/" +
                Js(cmd.Imgext.IsEmpty() ? "png" : cmd.Imgext) + "');return u.substring(u.indexOf(',')+1);");
        }

        public BaseResult AjaxGet(AjaxGetCmd cmd)
        {
            return RunScript(FindTab(cmd), "var x=new XMLHttpRequest();x.open('GET','" + Js(cmd.Url) + "',false);x.send(null);return x.responseText;");
        }

        /// <summary>
        /// Headers 为“key:value|key:value”，Datas 原样作为请求体
        /// </summary>
        public BaseResult AjaxPost(AjaxPostCmd cmd)
        {
            var js = new StringBuilder("var x=new XMLHttpRequest();x.open('POST','" + Js(cmd.Url) + "',false);");
            js.Append("x.setRequestHeader('Content-Type','" + (cmd.ContentType == ContentTypes.Json ? "application/json;charset=UTF-8" : "application/x-www-form-urlencoded;charset=UTF-8") + "');");
            foreach (var header in (cmd.Headers ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = header.IndexOf(':');
                if (index > 0)
                {
                    js.Append("x.setRequestHeader('" + Js(header.Substring(0, index).Trim()) + "','" + Js(header.Substring(index + 1).Trim()) + "');");
                }
            }
            js.Append("x.send('" + Js(cmd.Datas) + "');return x.responseText;");
            return RunScript(FindTab(cmd), js.ToString());
        }

        /// <summary>
        /// 元素在桌面上的位置（WPF单位）
        /// </summary>
        public BaseResult<BoundingRect> GetDomPostion(DomElementCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return BaseResult<BoundingRect>.ErrorResult(NoTab.Code, NoTab.Msg);
            var rect = PageRect(tab, DocJs(cmd.InnerFrameList) + ElementJs(cmd));
            if (rect == null) return BaseResult<BoundingRect>.ErrorResult(ScriptFailed.Code, ScriptFailed.Msg);
            return BaseResult<BoundingRect>.SuccessResult(rect);
        }

        /// <summary>
        /// 截取元素所在的屏幕区域，DLeft/DTop/DRight/DBottom 为四边外扩的像素
        /// </summary>
        public BaseResult<ImageInfo> CaptureDom(CaptureDomCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return BaseResult<ImageInfo>.ErrorResult(NoTab.Code, NoTab.Msg);
            var rect = ScreenRect(tab, DocJs(cmd.InnerFrameList) + ElementJs(cmd));
            if (rect == null) return BaseResult<ImageInfo>.ErrorResult(ScriptFailed.Code, ScriptFailed.Msg);
            int width = Math.Max(1, rect.Value.Width + cmd.DLeft + cmd.DRight), height = Math.Max(1, rect.Value.Height + cmd.DTop + cmd.DBottom);
            var info = new ImageInfo { Width = width, Height = height, ImgFile = Path.Combine(Path.GetTempPath(), "CaptureDom_" + Guid.NewGuid().ToString("N") + ".png") };
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(rect.Value.X - cmd.DLeft, rect.Value.Y - cmd.DTop, 0, 0, bitmap.Size);
                }
                bitmap.Save(info.ImgFile, ImageFormat.Png);
            }
            info.ImgBase64 = Convert.ToBase64String(File.ReadAllBytes(info.ImgFile));
            return BaseResult<ImageInfo>.SuccessResult(info);
        }

        #endregion

        #region 浏览器标签页面相关

        public BaseResult<List<HtmlDocumentInfo>> GetAllTabs(BrowserActionCmd cmd)
        {
            var mw = Window;
            if (mw == null) return BaseResult<List<HtmlDocumentInfo>>.ErrorResult(NoTab.Code, NoTab.Msg);
            return BaseResult<List<HtmlDocumentInfo>>.SuccessResult(mw.Dispatcher.Invoke(() => mw.GetAllTabViews().Select(t => t.GetDocumentInfo()).ToList()));
        }

        /// <summary>
        /// 按 TabId，或 Url/Title 包含的文字切换到标签页
        /// </summary>
        public BaseResult<HtmlDocumentInfo> SwitchTab(SwitchTabCmd cmd)
        {
            var mw = Window;
            var tab = cmd.TabId != 0
                ? mw?.GetSelectedTabView(cmd.TabId.ToString())
                : FindTab(new BrowserActionCmd { Page = new TargetPage { Url = cmd.Url, Title = cmd.Title } });
            if (tab == null) return BaseResult<HtmlDocumentInfo>.ErrorResult(NoTab.Code, NoTab.Msg);
            mw.SelectTabByTabView(tab);
            return BaseResult<HtmlDocumentInfo>.SuccessResult(tab.GetDocumentInfo());
        }

        #endregion

        #region 扩展功能

        /// <summary>
        /// 目标标签页此后的请求使用 UserAgent，为空时恢复内核默认的
        /// </summary>
        public BaseResult SetUserAgent(SetUserAgentCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.BaseBrowser.UserAgent = cmd.UserAgent;
            return CustomError.Success;
        }

        /// <summary>
        /// 读取图片地址，带页面的Cookie下载后转为 base64
        /// </summary>
        public BaseResult GetImgBase64BySrc(DomImgBase64Cmd cmd)
        {
            var tab = FindTab(cmd);
            var src = RunScript(tab, DocJs(cmd.InnerFrameList) + ElementJs(cmd.ImgSelector) + "return e?e.src+'\\u0001'+d.cookie:null;");
            if (src.Code != 0) return src;
            var parts = ((string)src.Data).Split('\u0001');
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Cookie] = parts[1];
                return BaseResult.SuccessResult(Convert.ToBase64String(client.DownloadData(parts[0])));
            }
        }

        /// <summary>
        /// 整页截图：逐屏滚动页面，截取网页区域拼接
        /// </summary>
        public BaseResult ScrollCaptureWebPage(BrowserActionCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            var size = Eval(tab, "var h=document.documentElement;return Math.max(h.scrollHeight,document.body?document.body.scrollHeight:0)+','+h.clientHeight;");
            var view = ScreenRect(tab, "var d=document,e={getBoundingClientRect:function(){var h=d.documentElement;return {left:0,top:0,right:h.clientWidth,bottom:h.clientHeight};}};");
            if (size == null || view == null) return ScriptFailed;
            var heights = size.Split(',').Select(int.Parse).ToArray();
            // 页面高度（CSS像素）换算为屏幕像素
            double scale = view.Value.Height / (double)Math.Max(1, heights[1]);
            var info = new ImageInfo { Width = view.Value.Width, Height = Math.Max(1, (int)(heights[0] * scale)), ImgFile = Path.Combine(Path.GetTempPath(), "ScrollCapture_" + Guid.NewGuid().ToString("N") + ".png") };
            using (var bitmap = new Bitmap(info.Width, info.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    for (int y = 0; y < heights[0]; y += Math.Max(1, heights[1]))
                    {
                        // 最后一屏滚不到 y 时按实际滚动位置放置
                        var top = Eval(tab, "window.scrollTo(0," + y + ");return ''+(window.pageYOffset||document.documentElement.scrollTop);");
                        Thread.Sleep(200);
                        graphics.CopyFromScreen(view.Value.X, view.Value.Y, 0, (int)(double.Parse(top ?? "0", CultureInfo.InvariantCulture) * scale), view.Value.Size);
                    }
                }
                bitmap.Save(info.ImgFile, ImageFormat.Png);
            }
            info.ImgBase64 = Convert.ToBase64String(File.ReadAllBytes(info.ImgFile));
            return BaseResult.SuccessResult(info);
        }

        /// <summary>
        /// 把目标标签页打印为 PDF（Chrome 内核）
        /// </summary>
        public BaseResult PrintToPdf(PrintToPdfCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            return tab.BaseBrowser.PrintToPdf(cmd.Path, cmd.ScaleFactor, cmd.Landscape, cmd.BackgroundsEnabled)
                ? BaseResult.SuccessResult(cmd.Path)
                : BaseResult.ErrorResult(CustomError.Sys_Exception.Code, "打印PDF失败：" + cmd.Path);
        }

        /// <summary>
        /// 等待页面打开的新窗口（新标签页被选中），CreateNew 为 1 时等不到就新建标签页，CloseOld 时关闭原标签页
        /// </summary>
        public BaseResult GetNewBrowser(GetNewBrowserCmd cmd)
        {
            var mw = Window;
            var old = FindTab(cmd);
            if (mw == null || old == null) return NoTab;
            TabView newTab = null;
            FuncExcuteHelper.WaitBool(() =>
            {
                newTab = mw.GetSelectedTabView();
                if (newTab == old) Thread.Sleep(100);
                return newTab != old;
            }, cmd.WaitNewTimeout);
            if (newTab == old && cmd.CreateNew == 1)
            {
                newTab = TabControlsManager.CreateNewTabView(old.BrowserType);
            }
            if (newTab == old || newTab == null)
            {
                return BaseResult.ErrorResult(NoTab.Code, "未出现新窗口");
            }
            if (cmd.CloseOld)
            {
                mw.Dispatcher.Invoke(() => mw.CloseTabsByTabContent(CloseTabType.CloseCurrentTab, old));
            }
            return BaseResult.SuccessResult(newTab.GetDocumentInfo());
        }

        /// <summary>
        /// 调用 SapAPI 的同名静态方法，MethodParms 按参数类型转换
        /// </summary>
        public BaseResult RequestSapApi(RequestSapApiCmd cmd)
        {
            var parms = cmd.MethodParms ?? new object[0];
            var method = Type.GetType("Browser.SapApi.SapAPI, Browser.SapApi", true).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == cmd.MethodName && m.GetParameters().Length == parms.Length);
            if (method == null)
            {
                return BaseResult.ErrorResult(CustomError.SAPAPI_Fail.Code, "SapAPI没有方法：" + cmd.MethodName);
            }
            var args = method.GetParameters().Select((p, i) => parms[i] == null ? null : JToken.FromObject(parms[i]).ToObject(p.ParameterType)).ToArray();
            var result = method.Invoke(null, args);
            return result as BaseResult ?? BaseResult.SuccessResult(result);
        }

        /// <summary>
        /// 系统鼠标作用于元素：X、Y 为元素内的坐标（都为0时取中心）；MouseBehavior 1按下 2松开 4移入 5移出 6移动 7相对移动，其他为点击
        /// </summary>
        public BaseResult SendMouseBySelector(MouseOptionCmd cmd)
        {
            return MouseAt(FindTab(cmd), DocJs(cmd.InnerFrameList) + ElementJs(cmd), cmd.X, cmd.Y, cmd.MouseBehavior, cmd.IsRight);
        }

        /// <summary>
        /// 激活窗口后发送系统按键，Key 为 System.Windows.Input.Key 的值
        /// </summary>
        public BaseResult SendKeys(SendKeysCmd cmd)
        {
            var active = ActiveMainWindow(cmd);
            if (active.Code != 0) return active;
            byte vk = (byte)KeyInterop.VirtualKeyFromKey((Key)cmd.Key);
            keybd_event(vk, 0, 0, 0);
            keybd_event(vk, 0, KEYEVENTF_KEYUP, 0);
            return CustomError.Success;
        }

        #endregion

        #region 收集器配置

        /// <summary>
        /// 目标标签页收集地址包含 Url 的响应内容（Chrome 内核）
        /// </summary>
        public BaseResult AddRequestFilter(BaseRequestFilterCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.BaseBrowser.AddRequestFilter(cmd.Url);
            return CustomError.Success;
        }

        /// <summary>
        /// 收集到的响应内容，AutoRemove 时取后移除收集器
        /// </summary>
        public BaseResult GetRequestFilter(GetRequestFilterCmd cmd)
        {
            var bodies = FindTab(cmd)?.BaseBrowser.GetRequestFilter(cmd.Url, cmd.AutoRemove);
            return bodies == null ? BaseResult.ErrorResult(CustomError.Sys_Exception.Code, "没有此收集器：" + cmd.Url) : BaseResult.SuccessResult(bodies);
        }

        public BaseResult RemoveRequestFilter(BaseRequestFilterCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            return BaseResult.SuccessResult(tab.BaseBrowser.RemoveRequestFilter(cmd.Url));
        }

        /// <summary>
        /// 目标标签页中地址包含 Url 的页面开始加载时执行脚本
        /// </summary>
        public BaseResult AddLoadStartExecJs(LoadStartExecJsCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            tab.BaseBrowser.AddLoadStartExecJs(cmd.Url, cmd.JScriptCode);
            return CustomError.Success;
        }

        public BaseResult RemoveLoadStartExecJs(LoadStartExecJsCmd cmd)
        {
            var tab = FindTab(cmd);
            if (tab == null) return NoTab;
            return BaseResult.SuccessResult(tab.BaseBrowser.RemoveLoadStartExecJs(cmd.Url));
        }

        #endregion

        #region 本地服务 /Tax/* 的请求

        /// <summary>
        /// 外部进程调用（/Tax/ProcessCall）：页面脚本以“关闭密码自动填充框”关闭自动填充弹框
        /// </summary>
        public BaseResult ProcessCall(ProcessCallArg arg)
        {
            if (arg.TaskName == "关闭密码自动填充框")
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (WindowContent.RememberContentAutoFillPopup != null)
                    {
                        WindowContent.RememberContentAutoFillPopup.IsOpen = false;
                    }
                }));
                return CustomError.Success;
            }
            LogManager.WriteLogEx(LOGLEVEL.WARN, "浏览器未处理的外部调用：" + arg.TaskName);
            return NotDone("ProcessCall：浏览器没有此任务的处理：" + arg.TaskName);
        }

        #endregion

        #region 私有方法

        private static MainWindow Window => BrowserData.ActiveMainWindow ?? BrowserData.MainWindows.FirstOrDefault();

        private static CysaliaBrowserType DefaultBrowserType => BrowserData.AppSettings?.DefaultBrowser == "Chrome" ? CysaliaBrowserType.Chrome : CysaliaBrowserType.IE;

        private static bool IsChrome(BrowserActionCmd cmd) => (FindTab(cmd)?.BrowserType ?? DefaultBrowserType) == CysaliaBrowserType.Chrome;

        /// <summary>
        /// 内核中 CookieCmd.Url 的 Cookie
        /// </summary>
        private static List<CookieModel> Cookies(CookieCmd cmd) => IsChrome(cmd) ? ChromeSettings.GetCookies(cmd.Url) : IEUtil.GetCookies(cmd.Url);

        private static BaseResult NoTab => BaseResult.ErrorResult(CustomError.Sys_Exception.Code, "未找到浏览器窗口或目标标签页");

        private static BaseResult ScriptFailed => BaseResult.ErrorResult(CustomError.Script_Error.Code, "脚本执行失败或未找到元素");

        private static BaseResult NotDone(string msg) => BaseResult.ErrorResult(CustomError.NotImplemented.Code, msg);

        /// <summary>
        /// 目标标签页：Page.WorkTabID；或 Url、Title 包含的文字；未指定时为当前标签页
        /// </summary>
        private static TabView FindTab(BrowserActionCmd cmd)
        {
            var mw = Window;
            var page = cmd?.Page;
            if (mw == null)
            {
                return null;
            }
            if (page == null || (page.WorkTabID.IsEmpty() && page.Url.IsEmpty() && page.Title.IsEmpty()))
            {
                return mw.GetSelectedTabView();
            }
            if (!page.WorkTabID.IsEmpty())
            {
                return mw.GetSelectedTabView(page.WorkTabID);
            }
            return mw.Dispatcher.Invoke(() => mw.GetAllTabViews()).FirstOrDefault(t =>
                (page.Url.IsEmpty() || (t.BaseBrowser.LocationURL ?? "").Contains(page.Url)) &&
                (page.Title.IsEmpty() || (t.BaseBrowser.Title ?? "").Contains(page.Title)));
        }

        private static BaseResult Navigate(TabView tab, NavigateCmd cmd)
        {
            if (tab == null) return NoTab;
            if (cmd.IsWaitComplete)
            {
                tab.BaseBrowser.Navigate(cmd.Url);
            }
            else
            {
                tab.BaseBrowser.NavigateNoWait(cmd.Url);
            }
            return BaseResult.SuccessResult(tab.GetDocumentInfo());
        }

        private static string Js(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text ?? "");
        }

        /// <summary>
        /// 脚本：变量 d 为 InnerFrameList 逐层进入的框架文档（每项为框架的选择器或 name）
        /// </summary>
        private static string DocJs(List<string> frames)
        {
            var js = new StringBuilder("var d=document;");
            foreach (var frame in frames ?? new List<string>())
            {
                js.Append("d=(d.querySelector('" + Js(frame) + "')||d.getElementsByName('" + Js(frame) + "')[0]).contentWindow.document;");
            }
            return js.ToString();
        }

        /// <summary>
        /// 脚本：变量 e 为 d 中按 CssSelector、Id 或 ClassName 找到的元素
        /// </summary>
        private static string ElementJs(DomElementCmd cmd)
        {
            if (!cmd.CssSelector.IsEmpty()) return ElementJs(cmd.CssSelector);
            if (!cmd.Id.IsEmpty()) return "var e=d.getElementById('" + Js(cmd.Id) + "');";
            return "var e=d.getElementsByClassName('" + Js(cmd.ClassName) + "')[0];";
        }

        private static string ElementJs(string selector)
        {
            return "var e=d.querySelector('" + Js(selector) + "');";
        }

        /// <summary>
        /// 在标签页中执行脚本（函数体），返回其值的文本；脚本出错或返回 null 时为 null
        /// </summary>
        private static string Eval(TabView tab, string body)
        {
            var result = tab.BaseBrowser.EavaJScript(FunctionName, "function " + FunctionName + "(){try{" + body + "}catch(ex){return null;}}");
            return result == null ? null : Convert.ToString(result, CultureInfo.InvariantCulture);
        }

        private static BaseResult RunScript(TabView tab, string body)
        {
            if (tab == null) return NoTab;
            var result = Eval(tab, body);
            return result == null ? ScriptFailed : BaseResult.SuccessResult(result);
        }

        private static BaseResult WaitScript(TabView tab, string body, int timeout)
        {
            if (tab == null) return NoTab;
            string result = null;
            FuncExcuteHelper.WaitBool(() =>
            {
                result = Eval(tab, body);
                if (result == null) Thread.Sleep(200);
                return result != null;
            }, timeout);
            return result == null ? BaseResult.ErrorResult(CustomError.RPA_NavPage_Timeout.Code, "等待超时") : BaseResult.SuccessResult(result);
        }

        /// <summary>
        /// 元素 e 在桌面上的位置（WPF单位）：页面内位置（含所在框架的偏移）加网页容器的位置
        /// </summary>
        private static BoundingRect PageRect(TabView tab, string elementJs)
        {
            var text = Eval(tab, elementJs + "if(!e)return null;var r=e.getBoundingClientRect(),l=r.left,t=r.top,w=d.defaultView||d.parentWindow;" +
                "while(w.frameElement){var f=w.frameElement.getBoundingClientRect();l+=f.left;t+=f.top;w=w.parent;}return l+','+t+','+(r.right-r.left)+','+(r.bottom-r.top);");
            if (text == null) return null;
            var values = text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var origin = tab.Dispatcher.Invoke(() => tab.GetWebViewContainerPostion());
            return new BoundingRect { left = origin.X + values[0], top = origin.Y + values[1], width = values[2], height = values[3] };
        }

        /// <summary>
        /// 元素 e 在屏幕上的位置（像素）
        /// </summary>
        private static Rectangle? ScreenRect(TabView tab, string elementJs)
        {
            var rect = PageRect(tab, elementJs);
            if (rect == null) return null;
            var toDevice = tab.Dispatcher.Invoke(() => PresentationSource.FromVisual(tab)?.CompositionTarget?.TransformToDevice) ?? System.Windows.Media.Matrix.Identity;
            return new Rectangle((int)(rect.left * toDevice.M11), (int)(rect.top * toDevice.M22), (int)(rect.width * toDevice.M11), (int)(rect.height * toDevice.M22));
        }

        private static BaseResult MouseAt(TabView tab, string elementJs, int x, int y, int behavior, bool isRight)
        {
            if (tab == null) return NoTab;
            var rect = ScreenRect(tab, elementJs);
            if (rect == null) return ScriptFailed;
            var point = x == 0 && y == 0
                ? new System.Drawing.Point(rect.Value.X + rect.Value.Width / 2, rect.Value.Y + rect.Value.Height / 2)
                : new System.Drawing.Point(rect.Value.X + x, rect.Value.Y + y);
            int down = isRight ? MOUSEEVENTF_RIGHTDOWN : MOUSEEVENTF_LEFTDOWN, up = isRight ? MOUSEEVENTF_RIGHTUP : MOUSEEVENTF_LEFTUP;
            switch (behavior)
            {
                case 1:
                    SetCursorPos(point.X, point.Y);
                    mouse_event(down, 0, 0, 0, 0);
                    break;
                case 2:
                    SetCursorPos(point.X, point.Y);
                    mouse_event(up, 0, 0, 0, 0);
                    break;
                case 4:
                case 6:
                    SetCursorPos(point.X, point.Y);
                    break;
                case 5:
                    SetCursorPos(rect.Value.X - 1, rect.Value.Y - 1);
                    break;
                case 7:
                    mouse_event(MOUSEEVENTF_MOVE, x, y, 0, 0);
                    break;
                default:
                    SetCursorPos(point.X, point.Y);
                    mouse_event(down, 0, 0, 0, 0);
                    mouse_event(up, 0, 0, 0, 0);
                    break;
            }
            return CustomError.Success;
        }

        #endregion
    }
}
