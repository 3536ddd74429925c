using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// ini 配置文件读写（[节] 下的 键=值）
    /// </summary>
    public static class IniManager
    {
        private static readonly object IniLocker = new object();

        /// <summary>
        /// 读取值，文件、节或键不存在时返回 def
        /// </summary>
        public static string GetStringValue(this string iniPath, string section, string key, string def)
        {
            lock (IniLocker)
            {
                if (!File.Exists(iniPath))
                {
                    return def;
                }
                string current = null;
                foreach (var raw in File.ReadAllLines(iniPath, Encoding.Default))
                {
                    var line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(eq + 1).Trim();
                    }
                }
                return def;
            }
        }

        /// <summary>
        /// 写入值，文件、节或键不存在时创建
        /// </summary>
        public static void WriteValue(this string iniPath, string section, string key, string value)
        {
            lock (IniLocker)
            {
                var lines = File.Exists(iniPath) ? new List<string>(File.ReadAllLines(iniPath, Encoding.Default)) : new List<string>();
                string current = null;
                int sectionEnd = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i].Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    sectionEnd = i;
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(iniPath, lines, Encoding.Default);
                        return;
                    }
                }
                if (sectionEnd < 0)
                {
                    int header = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
                    if (header < 0)
                    {
                        lines.Add("[" + section + "]");
                        header = lines.Count - 1;
                    }
                    sectionEnd = header;
                }
                lines.Insert(sectionEnd + 1, key + "=" + value);
                var dir = Path.GetDirectoryName(Path.GetFullPath(iniPath));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllLines(iniPath, lines, Encoding.Default);
            }
        }
    }
}
