using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Browser.Utils
{
    /// <summary>
    /// 压缩包工具
    /// </summary>
    public static class ZipUtil
    {
        /// <summary>
        /// 解压到目标目录并覆盖同名文件；中途失败时恢复被覆盖的文件、删除新写入的文件，返回 false
        /// </summary>
        public static bool UnZipWithFailRollback(string zipFile, string targetDir)
        {
            var backupDir = Path.Combine(Path.GetTempPath(), "UnZipBackup_" + Guid.NewGuid().ToString("N"));
            var replaced = new List<string>();
            var created = new List<string>();
            try
            {
                using (var archive = ZipFile.OpenRead(zipFile))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var dest = Path.GetFullPath(Path.Combine(targetDir, entry.FullName));
                        if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                        {
                            Directory.CreateDirectory(dest);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        if (File.Exists(dest))
                        {
                            var backup = Path.Combine(backupDir, replaced.Count.ToString());
                            Directory.CreateDirectory(backupDir);
                            File.Copy(dest, backup);
                            replaced.Add(dest);
                        }
                        else
                        {
                            created.Add(dest);
                        }
                        entry.ExtractToFile(dest, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, $"解压{zipFile}失败，回滚：{ex.Message}");
                for (int i = 0; i < replaced.Count; i++)
                {
                    try { File.Copy(Path.Combine(backupDir, i.ToString()), replaced[i], true); } catch { }
                }
                foreach (var file in created)
                {
                    try { File.Delete(file); } catch { }
                }
                return false;
            }
            finally
            {
                try { if (Directory.Exists(backupDir)) Directory.Delete(backupDir, true); } catch { }
            }
        }
    }
}
