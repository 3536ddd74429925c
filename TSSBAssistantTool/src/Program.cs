/*
 * Decrypts data through the native dataDecrypt2 export and prints the outcome as one JSON
 * ExeResponse line on standard output. Main checks the three arguments (password, data type,
 * input), takes the input either inline or from a file, and passes the text to DataDecrypt.
 * DataDecrypt turns numeric native replies into error messages. It sends any other reply through
 * ChangeToUtf8 and UnicodeToutf8 and returns the result as Data.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System.Text;
using TSSBAssistantTool.Models;
using System.IO;

namespace TSSBAssistantTool
{
    class Program
    {
        /// <summary>
        /// Strings are marshalled as ANSI, and DataDecrypt reads the returned pointer back as an
        /// ANSI string.
        /// </summary>
        [DllImport("EportCrypto.dll", CharSet = CharSet.Ansi, EntryPoint = "dataDecrypt2")]
        extern static IntPtr dataDecrypt2(string dzkak_pwd, string xml_in);
        static void Main(string[] args)
        {
            // Any argument count other than three yields code -1 before args is read.
            if(args.Length != 3)
            {
                Console.WriteLine(JsonConvert.SerializeObject(new ExeResponse() {  Code = -1, Msg = "参数不准确" }));
                return;
            }

            string dzkak_pwd = args[0];
            string dataType = args[1];
            string xml_in = args[2];

            // Only the exact value "1" treats args[2] as the data itself. Every other value treats
            // it as a file path.
            if (dataType == "1")
            {
                string xml_in_content = xml_in;
                if (String.IsNullOrWhiteSpace(xml_in_content))
                {
                    Console.WriteLine(JsonConvert.SerializeObject(new ExeResponse() { Code = -2, Msg = "需要解密的数据不能为空" }));
                    return;
                }

                Console.WriteLine(JsonConvert.SerializeObject(DataDecrypt(dzkak_pwd, xml_in_content)));
            }
            else
            {
                string xml_in_file = xml_in;
                // A missing file gives -3. A file whose text is empty or whitespace gives -2, the
                // same as blank inline data.
                if(File.Exists(xml_in_file))
                {
                    string xml_in_content = File.ReadAllText(xml_in_file);
                    if (String.IsNullOrWhiteSpace(xml_in_content))
                    {
                        Console.WriteLine(JsonConvert.SerializeObject(new ExeResponse() { Code = -2, Msg = "需要解密的数据不能为空" }));
                        return;
                    }

                    Console.WriteLine(JsonConvert.SerializeObject(DataDecrypt(dzkak_pwd, xml_in_content)));
                }
                else
                {
                    Console.WriteLine(JsonConvert.SerializeObject(new ExeResponse() { Code = -3, Msg = "需要解密的文件不存在" }));
                    return;
                }
            }
        }

        /// <summary>
        /// Returns code 0 with the converted text as Data, or the native error code with a message
        /// when the reply parses as an integer, or -9 with the exception message when anything
        /// throws.
        /// </summary>
        static ExeResponse DataDecrypt(string dzkak_pwd, string xml_in)
        {
            try
            {
                var decrypString = Marshal.PtrToStringAnsi(dataDecrypt2(dzkak_pwd, xml_in));
                int erroId;
                // A reply that is wholly an integer is taken as an error code rather than as
                // decrypted text.
                if (int.TryParse(decrypString, out erroId))
                {
                    string msg = "解析失败！";
                    if (erroId == 50140)
                    {
                        msg = "解析失败，读卡器中无卡！";
                    }
                    else if (erroId == 51680)
                    {
                        msg = "解析失败，口岸卡密码长度不正确！";
                    }
                    else if (erroId == 51070)
                    {
                        msg = "解析失败，口令无效！";
                    }
                    else if (erroId == 50200)
                    {
                        msg = "解析失败，打开读卡器失败！";
                    }
                    else if (erroId == 50410)
                    {
                        msg = "解析失败，读卡器未打开！";
                    }
                    else if (erroId == 51560)
                    {
                        msg = "解析失败，口岸卡密码被锁定！";
                    }
                    else if (erroId == 53850)
                    {
                        msg = "解析失败，缺失配置文件！";
                    }
                    else if (erroId > 51570 && erroId < 51576)
                    {
                        var lastnumber = int.Parse(decrypString.Substring(decrypString.Length - 1, 1)).ToString();
                        msg = $"解析失败，输入口岸卡密码错误，还可重试{lastnumber}次（最多重试5次）！";
                    }

                    // The code is returned in Code and also appended to the message text.
                    return new ExeResponse() { Code = erroId, Msg = msg + "错误码：" + erroId.ToString() };
                }

                return new ExeResponse() { Code = 0, Data = ChangeToUtf8(decrypString) };
            }
            catch (Exception ex)
            {
                return new ExeResponse() { Code = -9, Msg = ex.Message };
            }
        }

        /// <summary>
        /// Encodes the text as gb2312, converts the bytes to UTF-16 and decodes them. It then swaps
        /// each literal "gb2312" for "unicode" before passing the text on. Characters that gb2312
        /// cannot encode are replaced during GetBytes.
        /// </summary>
        static string ChangeToUtf8(string str)
        {
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            Encoding uni = Encoding.GetEncoding("unicode");
            byte[] bytes = gb2312.GetBytes(str);
            bytes = Encoding.Convert(gb2312, uni, bytes);
            return UnicodeToutf8(uni.GetString(bytes).Replace("gb2312", "unicode"));
        }
        /// <summary>
        /// Round-trips the text through UTF-16 and UTF-8 bytes, then replaces each literal
        /// "unicode" with "UTF-8". A "gb2312" label from ChangeToUtf8 therefore ends up as "UTF-8".
        /// </summary>
        static string UnicodeToutf8(string str)
        {
            Encoding uni = Encoding.GetEncoding("unicode");
            Encoding utf8 = Encoding.GetEncoding("utf-8");
            string strData = str;
            byte[] bytes = uni.GetBytes(strData);
            bytes = Encoding.Convert(uni, utf8, bytes);
            return utf8.GetString(bytes).Replace("unicode", "UTF-8");
        }
    }
}
