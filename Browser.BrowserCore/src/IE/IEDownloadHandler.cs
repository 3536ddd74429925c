using Browser.BrowserCore.Models;
using Browser.Utils.Files;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Browser.BrowserCore.IE
{
    /// <summary>
    /// IE 的下载管理服务：IE 把下载交给本类，本类带上页面的 Cookie 下载，与 Chrome 内核一样转为下载前、下载中事件，并按 Id 取消、暂停、继续
    /// </summary>
    internal class IEDownloadHandler : IDownloadManager
    {
        private static int lastId;

        private readonly Func<DownloadModel, DownloadResult> beforeDownload;
        private readonly Func<DownloadModel, DownloadResult> downloading;

        /// <summary>
        /// 进行中的下载：Id → 继续信号（暂停时复位），取消时移除
        /// </summary>
        private readonly ConcurrentDictionary<string, ManualResetEventSlim> running = new ConcurrentDictionary<string, ManualResetEventSlim>();

        internal IEDownloadHandler(Func<DownloadModel, DownloadResult> beforeDownload, Func<DownloadModel, DownloadResult> downloading)
        {
            this.beforeDownload = beforeDownload;
            this.downloading = downloading;
        }

        public int Download(IMoniker pmk, IBindCtx pbc, uint dwBindVerb, int grfBINDF, IntPtr pBindInfo, string pszHeaders, string pszRedir, uint uiCP)
        {
            pmk.GetDisplayName(pbc, null, out string url);
            Task.Run(() => Start(url));
            return 0;
        }

        /// <summary>
        /// 下载 url：下载前事件给出保存路径（取消或没有路径时不下载），下载中每半秒及结束时报告
        /// </summary>
        internal void Start(string url)
        {
            var model = new DownloadModel { Id = "IE" + Interlocked.Increment(ref lastId), Url = url, OriginalUrl = url };
            try
            {
                var request = WebRequest.Create(url);
                request.Headers[HttpRequestHeader.Cookie] = PageCookies(url);
                using (var response = request.GetResponse())
                {
                    model.FullPath = FileName(response);
                    model.MimeType = response.ContentType;
                    model.TotalBytes = response.ContentLength;
                    var result = beforeDownload(model);
                    if (result == null || result.IsCancel || StringEx.IsEmpty(result.FullPath))
                    {
                        LogManager.WriteLogEx(LOGLEVEL.INFO, "取消下载：" + url);
                        return;
                    }
                    model.FullPath = result.FullPath;
                    model.StartTime = DateTime.Now;
                    model.IsInProgress = true;
                    var resume = running[model.Id] = new ManualResetEventSlim(true);
                    Copy(response, model, resume);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "IE下载异常：" + url, ex);
                model.IsCancelled = true;
            }
            running.TryRemove(model.Id, out _);
            if (model.StartTime == null)
            {
                return;
            }
            model.IsInProgress = false;
            model.IsComplete = !model.IsCancelled;
            model.PercentComplete = model.IsComplete ? 100 : model.PercentComplete;
            model.EndTime = DateTime.Now;
            if (model.IsCancelled)
            {
                FileUtil.DeleteFile(model.FullPath);
            }
            downloading(model);
        }

        private void Copy(WebResponse response, DownloadModel model, ManualResetEventSlim resume)
        {
            using (var input = response.GetResponseStream())
            using (var output = File.Create(model.FullPath))
            {
                var buffer = new byte[81920];
                var reported = DateTime.Now;
                long reportedBytes = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    model.ReceivedBytes += read;
                    var seconds = (DateTime.Now - reported).TotalSeconds;
                    if (seconds >= 0.5)
                    {
                        model.CurrentSpeed = (long)((model.ReceivedBytes - reportedBytes) / seconds);
                        model.PercentComplete = model.TotalBytes > 0 ? (int)(model.ReceivedBytes * 100 / model.TotalBytes) : 0;
                        reported = DateTime.Now;
                        reportedBytes = model.ReceivedBytes;
                        if (downloading(model)?.IsCancel == true)
                        {
                            Cancel(model.Id);
                        }
                    }
                    resume.Wait();
                    if (!running.ContainsKey(model.Id))
                    {
                        model.IsCancelled = true;
                        break;
                    }
                }
            }
        }

        public void Cancel(string id)
        {
            if (running.TryRemove(id ?? "", out var resume))
            {
                resume.Set();
            }
        }

        public void Pause(string id)
        {
            if (running.TryGetValue(id ?? "", out var resume))
            {
                resume.Reset();
            }
        }

        public void Resume(string id)
        {
            if (running.TryGetValue(id ?? "", out var resume))
            {
                resume.Set();
            }
        }

        /// <summary>
        /// 文件名：响应头 Content-Disposition 给出的，否则取地址的最后一段
        /// </summary>
        private static string FileName(WebResponse response)
        {
            var match = Regex.Match(response.Headers["Content-Disposition"] ?? "", @"filename\*?=(?:UTF-8'')?""?([^"";]+)", RegexOptions.IgnoreCase);
            var name = match.Success ? match.Groups[1].Value : response.ResponseUri.Segments.Last();
            name = Uri.UnescapeDataString(name).Trim('/');
            return StringEx.IsEmpty(name) ? "download" : name;
        }

        /// <summary>
        /// IE 中该地址的 Cookie；读取失败时为空
        /// </summary>
        private static string PageCookies(string url)
        {
            try
            {
                return string.Join("; ", IEUtil.GetCookies(url).Select(c => c.Name + "=" + c.Value));
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "读取IE Cookie失败：" + ex.Message);
                return "";
            }
        }
    }

    /// <summary>
    /// IE 的下载管理接口
    /// </summary>
    [ComImport, Guid("988934A4-064B-11D3-BB80-00104B35E7F9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDownloadManager
    {
        [PreserveSig]
        int Download(IMoniker pmk, IBindCtx pbc, uint dwBindVerb, int grfBINDF, IntPtr pBindInfo,
            [MarshalAs(UnmanagedType.LPWStr)] string pszHeaders, [MarshalAs(UnmanagedType.LPWStr)] string pszRedir, uint uiCP);
    }
}
