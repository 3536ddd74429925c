using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Browser.BrowserCore.IE
{
    /// <summary>
    /// WebBrowser 控件，其站点向 IE 提供下载管理服务，IE 的下载交给 IEDownloadHandler
    /// </summary>
    internal class IEWebBrowser : WebBrowser
    {
        private readonly IEDownloadHandler downloadHandler;

        public IEWebBrowser(IEDownloadHandler downloadHandler)
        {
            this.downloadHandler = downloadHandler;
        }

        protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
        {
            return new DownloadSite(this);
        }

        private class DownloadSite : WebBrowserSite, IServiceProvider
        {
            private static readonly Guid DownloadManagerId = typeof(IDownloadManager).GUID;
            private readonly IEWebBrowser host;

            internal DownloadSite(IEWebBrowser host) : base(host)
            {
                this.host = host;
            }

            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
            {
                if (guidService == DownloadManagerId && riid == DownloadManagerId)
                {
                    ppvObject = Marshal.GetComInterfaceForObject(host.downloadHandler, typeof(IDownloadManager));
                    return 0;
                }
                ppvObject = IntPtr.Zero;
                // E_NOINTERFACE
                return unchecked((int)0x80004002);
            }
        }
    }

    /// <summary>
    /// COM 的服务查询接口
    /// </summary>
    [ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IServiceProvider
    {
        [PreserveSig]
        int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
    }
}
