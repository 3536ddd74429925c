/*
 * Loads a flat key=value configuration file into a static dictionary and answers typed lookups
 * from it. InitBPProperties reads the file line by line as UTF-8 and hands each line to ParseKV.
 * ParseKV splits the line into a trimmed key and a comma-separated list of trimmed values, and
 * drops anything after '#'. The list is stored under its key, and a later line with the same key
 * replaces an earlier one. Every getter reads the shared kvMap and falls back to a default when
 * the key, position or value is missing, so lookups made before loading just return defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Browser.Utils.SysCommon;

namespace Browser.Utils.Config
{
    /// <summary>
    /// 配置文件管理
    /// </summary>
    public class CysaliaProperties
    {
        /// <summary>
        /// Does nothing when the file is absent. The map is not cleared first, so repeated calls
        /// add to and overwrite earlier entries, and a read error stops the loop with the lines
        /// read so far kept.
        /// </summary>
        public static void InitBPProperties(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileStream file = null;
                StreamReader sr = null;
                try
                {
                    file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(file, System.Text.Encoding.UTF8);
                    file.Seek(0, SeekOrigin.Begin);
                    string lineContent = sr.ReadLine();
                    while(lineContent != null)
                    {
                        string keyStr = String.Empty;
                        List<string> listVal = new List<string>();
                        ParseKV(lineContent, ref keyStr, listVal);
                        // Lines that yield no key are skipped, such as blank lines, "# note" lines
                        // or lines starting with '='.
                        if (!String.IsNullOrEmpty(keyStr))
                        {
                            kvMap[keyStr] = listVal;
                        }

                        lineContent = sr.ReadLine();
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    if(file != null)
                    {
                        file.Close();
                    }

                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 判断配置的有没有指定的key值
        /// </summary>
        /// <param name="key">key值</param>
        public static Boolean HasKey(string key)
        {
            return kvMap.ContainsKey(key);
        }

        /// <summary>
        /// Returns the first value, or defaultVal when the key is absent, its list is empty, or
        /// StringEx.IsEmpty reports the value empty.
        /// </summary>
        public static string GetWstr(string key, string defaultVal = "")
        {
            var v = GetWStrByIndex(key, defaultVal);
            if (StringEx.IsEmpty(v))
            {
                return defaultVal;
            }
            return v;
        }

        /// <summary>
        /// Always returns true, so a missing key shows only as value being "".
        /// </summary>
        public static bool GetPropertiesValueByKey(string key, ref string value)
        {
            value = CysaliaProperties.GetWstr(key, "");
            return true;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes show up in later lookups; an
        /// unknown key gives a new empty list.
        /// </summary>
        public static List<string> GetAllWStrVal(string key)
        {
            if (!kvMap.ContainsKey(key))
            {
                return new List<string>();
            }
            return kvMap[key];
        }

        /// <summary>
        /// A missing or empty first value yields defaultVal (-1 unless given), while text such as
        /// "abc" makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public static int GetInt(string key, int defaultVal = -1)
        {
            return GetIntByIndex(key, defaultVal);
        }

        //获取double类型的配置
        public static double GetDouble(string key, double defaultVal = -1)
        {
            return GetDoubleByIndex(key, defaultVal);
        }

        /// <summary>
        /// Makes one pass in which the first '=' ends the key, each ',' ends a value and '#' stops
        /// parsing. For "a = 1, 2 # c" the key is "a", "1" is added at the comma and "2" at '#',
        /// giving ["1","2"]. "flag" gives a key with no values, and "a=b=c" gives ["b=c"] because
        /// only the first '=' splits.
        /// </summary>
        private static void ParseKV(string lineContent,ref string keyStr, List<string> listVal)
        {
            int begin = 0;
            bool bKey = true;
            var count = lineContent.Length;
            int idx = 0;
            for(; idx < count;++idx)
            {
                char c = lineContent[idx];
                if ('=' == c)
                {
                    if(bKey)
                    {
                        keyStr = lineContent.Substring(begin, idx - begin).Trim();
                        begin = idx + 1;
                        bKey = false;
                        continue;
                    }
                }
                else if (',' == c)
                {
                    string value = lineContent.Substring(begin, idx - begin).Trim();
                    listVal.Add(value);
                    begin = idx + 1;
                    continue;
                }
                else if ('#' == c)
                {
                    if (idx-begin == 0)
                    {
                        begin = idx;
                        break;
                    }
                    string value = lineContent.Substring(begin, idx - begin).Trim();
                    if (bKey)
                    {
                        keyStr = value;
                        bKey = false;
                    }
                    else
                    {
                        listVal.Add(value);
                    }
                    // Moving begin up to idx makes the tail check below see zero length, so text
                    // after '#' is never added.
                    begin = idx;
                    break;
                }
            }
            // Stores the text after the last separator; "a=1," has an empty tail here and so gives
            // ["1"], not ["1",""].
            if(idx - begin != 0)
            {
                string value = lineContent.Substring(begin, idx - begin).Trim();
                if (bKey)
                {
                    keyStr = value;
                }
                else
                {
                    listVal.Add(value);
                }
            }
        }

        private static string GetWStrByIndex(string key, string defaultVal, int index = 0)
        {
            if (!kvMap.ContainsKey(key))
            {
                return defaultVal;
            }

            var keyVal = kvMap[key];
            // For values ["1","2"], index 1 returns "2", but index 2 fails Count < index+1 and
            // returns defaultVal.
            if(null == keyVal || keyVal.Count == 0 || keyVal.Count<index+1)
            {
                return defaultVal;
            }
            return keyVal[index];
        }

        private static int GetIntByIndex(string key, int defaultVal, int index = 0)
        {
            var v = GetWStrByIndex(key, "", index);
            if (String.IsNullOrEmpty(v))
            {
                return defaultVal;
            }
            return Convert.ToInt32(v);
        }

        private static double GetDoubleByIndex(string key,double defaultVal, int index = 0)
        {
            var v = GetWStrByIndex(key, "", index);
            if (String.IsNullOrEmpty(v))
            {
                return defaultVal;
            }
            return Convert.ToDouble(v);
        }

        private static Dictionary<string, List<string>> kvMap = new Dictionary<string, List<string>>();
    }
}
