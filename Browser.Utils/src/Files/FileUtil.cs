using Browser.Utils.SysCommon;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Browser.Utils.Files
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// 删除文件，不存在时不做任何事
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 下载文件到本地路径，成功返回 true
        /// </summary>
        public static bool DownloadFile(string url, string savePath)
        {
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(savePath));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, savePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, $"下载文件失败 {url} =>{savePath}：{ex.Message}");
                DeleteFile(savePath);
                return false;
            }
        }

        /// <summary>
        /// 读取文本（UTF-8），文件不存在返回空串
        /// </summary>
        public static string ReadAllText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : "";
        }

        /// <summary>
        /// 写入文本（UTF-8），目录不存在时创建
        /// </summary>
        public static void WriteAllText(string path, string text)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(path, text, Encoding.UTF8);
        }

        /// <summary>
        /// 文件已存在时返回 "名称(1).扩展名"、"名称(2).扩展名" … 中第一个不存在的路径
        /// </summary>
        public static string GetNewPathForDupes(string path)
        {
            var dir = Path.GetDirectoryName(path);
            var name = Path.GetFileNameWithoutExtension(path);
            var ext = Path.GetExtension(path);
            var newPath = path;
            for (int i = 1; File.Exists(newPath); i++)
            {
                newPath = Path.Combine(dir, $"{name}({i}){ext}");
            }
            return newPath;
        }

        /// <summary>
        /// 磁盘剩余空间（字节），driveName 为盘符，如 "D"
        /// </summary>
        public static long GetHardDiskSpace(string driveName)
        {
            var name = driveName.Length == 1 ? driveName + ":\\" : driveName;
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (string.Equals(drive.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return drive.TotalFreeSpace;
                }
            }
            return 0;
        }

        /// <summary>
        /// 字节数转为带单位的文本，如 "1.50GB"、"20.00MB"
        /// </summary>
        public static string ConvertFileSize(long size)
        {
            if (size >= 1L << 30)
            {
                return (size / (double)(1L << 30)).ToString("0.00") + "GB";
            }
            if (size >= 1L << 20)
            {
                return (size / (double)(1L << 20)).ToString("0.00") + "MB";
            }
            if (size >= 1L << 10)
            {
                return (size / 1024.0).ToString("0.00") + "KB";
            }
            return size + "B";
        }
    }
}
