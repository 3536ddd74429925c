/*
 * Conversion helpers. The JToken extensions return a default for a null token and otherwise pass
 * its text to StringEx parsers. ToJson and IsEmpty treat null and empty inputs alike, and two
 * helpers move data between streams and byte arrays.
 */
using Browser.Utils.SysCommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Browser.Utils.Extensions
{
    /// <summary>
    /// 类型转换
    /// </summary>
    public static class ConvertEx
    {
        // 字符串转JToken转string类型
        public static string ToStr(this JToken s, string defVal = "")
        {
            if (s == null)
            {
                return defVal;
            }
            // For a string value this is the raw text; for objects and arrays it is indented JSON.
            return s.ToString();
        }

        // 字符串转JToken转Array类型
        public static JToken[] ToArr(this JToken s)
        {
            if (s == null)
            {
                return new JToken[] { };
            }
            // Returns the token's direct children, for example an array's elements or an object's
            // properties.
            return s.ToArray();
        }

        // 字符串转JToken转int类型
        public static int ToInt32(this JToken s, int defVal = 0)
        {
            if (s == null)
            {
                return defVal;
            }
            return StringEx.ToInt32(s.ToString(), defVal);
        }

        // 字符串转JToken转decimal类型
        public static decimal ToDecimal(this JToken s, decimal defVal = 0)
        {
            if (s == null)
            {
                return defVal;
            }
            return StringEx.ToDecimal(s.ToString(), defVal);
        }

        // 字符串转JToken转bool类型
        public static bool ToBool(this JToken s, bool defVal = false)
        {
            if (s == null)
            {
                return defVal;
            }
            return StringEx.ToBool(s.ToString(), false);
        }

        /// <summary>
        /// This overload binds only when the argument's static type is IList&lt;T&gt;. A
        /// List&lt;T&gt; variable binds to the generic overload below, which serializes an empty
        /// list as [].
        /// </summary>
        public static string ToJson<T>(this IList<T> ts)
        {
            if (ts == null || ts.Count == 0)
            {
                return "";
            }
            return JsonConvert.SerializeObject(ts);
        }

        /// <summary>
        /// Null gives an empty string, not the JSON literal null.
        /// </summary>
        public static string ToJson<T>(this T t)
        {
            if (t == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(t);
        }

        public static bool IsEmpty<T>(this IList<T> ts)
        {
            if (ts == null || ts.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算base 64方式时
        /// 3byte <=> 4 char
        /// Stream <=> byte[] <=> base 64 string
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static byte[] StreamToBytes(Stream stream)
        {
            // Needs a stream that reports Length. The position is reset to 0 afterwards so the
            // caller can read the stream again.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            // 设置当前流的位置  
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }

        public static Stream BytesToStream(byte[] bytes)
        {
            // The returned stream wraps the given array.
            return new MemoryStream(bytes);
        }
    }
}
