using System;
using System.IO;

namespace Browser.Utils.SysCommon
{
    public static class KnownFolder
    {
        /// <summary>
        /// 默认下载目录：用户目录下的 Downloads
        /// </summary>
        public static string DefDownloadsPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }
    }
}
