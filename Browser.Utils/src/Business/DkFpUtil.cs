/*
 * Inspects invoice fields (seller name, seller tax number and a free-text digest) to detect
 * invoices issued on a seller's behalf and to pull the actual seller's name or ID out of the
 * digest. IsDk decides whether a record is such an invoice. The GetDK methods then extract a
 * company's name and tax number, and the GetGrDK methods an individual's name and ID, by locating
 * a label in the digest and cutting at the markers that follow it. When the label is absent, the
 * extraction methods return the value passed in. Each method with a try block returns that
 * fallback, or false, on any exception, such as a null argument.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Browser.Utils.Business
{
     public static class DkFpUtil
    {
        /// <summary>
        /// 是否是代开标识（销方名称，销方税号不可为空）
        /// </summary>
        /// <param name="xfmc">销方名称</param>
        /// <param name="xfsh">销方税号</param>
        /// <param name="digest">摘要</param>
        /// <returns></returns>
        public static bool IsDk(string xfmc, string xfsh, string digest)
        {
            try
            {
                string dkTeshuName = "税务局";
                string dkTeshuName2 = "代开";
                string strDk = "DK";
                // Any one of three signals is enough: the name contains 税务局 or 代开, or the digest
                // contains 代开. A null name or digest throws, and the catch returns false.
                bool dkTeshu1 = xfmc.Contains(dkTeshuName) || xfmc.Contains(dkTeshuName2);
                bool dkTeshu2 = digest.Contains(dkTeshuName2);
                bool dkTeshu3 = false;//销方税号　15位长度　代开，税号第9-10位以DK则判定为代开发票
                if (xfsh.Length == 15)
                {
                    // Indexes 8 and 9 are compared after ToUpper, so "12345678DK12345" and
                    // "12345678dk12345" both count. Tax numbers of any other length skip this
                    // check.
                    string segxfsh = xfsh.Substring(8, 2);
                    dkTeshu3 = strDk == segxfsh.ToUpper();
                }
                return dkTeshu1 || dkTeshu2 || dkTeshu3;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取企业代开的基础名称
        /// </summary>
        /// <param name="xfmc"></param>
        /// <param name="digest"></param>
        /// <returns></returns>
        public static string GetDKXfmc(string xfmc, string digest)
        {
            try
            {
                string dkxfmc = xfmc;
                // Both the ASCII-colon and full-width-colon labels are accepted; if both occur,
                // the ASCII form is used.
                if (digest.Contains("代开企业名称:") || digest.Contains("代开企业名称："))
                {
                    string str = digest.Contains("代开企业名称:") ? "代开企业名称:" : "代开企业名称：";

                    dkxfmc = digest.Substring(digest.IndexOf(str) + str.Length);
                    if (dkxfmc != null)
                    {
                        if (dkxfmc.Contains("开户") || dkxfmc.Contains(" ") || dkxfmc.Contains(Environment.NewLine))
                        {
                            if (dkxfmc.Contains("开户"))
                            {
                                str = "开户";
                            }
                            else
                            {
                                str = dkxfmc.Contains(" ") ? " " : Environment.NewLine;
                            }

                            // Text after the label is cut at 开户 if present, else at the first
                            // space, else at the first newline. A newline can still precede 开户,
                            // hence the second cut. For example, "甲公司\r\n地址 开户行" becomes
                            // "甲公司\r\n地址 " and then "甲公司" (on a platform whose Environment.NewLine
                            // is \r\n).
                            dkxfmc = dkxfmc.Substring(0, dkxfmc.IndexOf(str));
                            if (dkxfmc.Contains(Environment.NewLine))
                            {
                                str = Environment.NewLine;
                                dkxfmc = dkxfmc.Substring(0, dkxfmc.IndexOf(str));
                            }

                        }
                    }

                    // A name containing 公司 but running past it is cut back to its last 公司, which
                    // is then re-added: "甲公司分部" becomes "甲" and then "甲公司". 经营部 gets the same
                    // treatment, but only when the 公司 case does not apply.
                    str = "公司";
                    if (dkxfmc != null && dkxfmc.Contains(str) && !dkxfmc.EndsWith(str))
                    {
                        dkxfmc = dkxfmc.Substring(0, dkxfmc.LastIndexOf(str));
                        if (!dkxfmc.EndsWith(str))
                        {
                            dkxfmc += str;
                        }
                    }
                    else if (dkxfmc != null && dkxfmc.Contains("经营部") && !dkxfmc.EndsWith("经营部"))
                    {
                        str = "经营部";
                        dkxfmc = dkxfmc.Substring(0, dkxfmc.LastIndexOf(str));
                        if (!dkxfmc.EndsWith(str))
                        {
                            dkxfmc += str;
                        }
                    }
                }
                return dkxfmc;
            }
            catch (Exception)
            {
                return xfmc;
            }

        }

        /// <summary>
        /// Works only when the digest contains both 代开 and a 姓名 label (ASCII or full-width colon).
        /// Otherwise it returns xfmc. For example, "代开 姓名:甲，电话123" leaves "甲，" after the cut at 电话,
        /// and punctuation removal gives "甲".
        /// </summary>
        public static string GetGrDKXfmc(string xfmc,string digest) {
            try
            {
                string value = xfmc;
                if (digest.Contains("代开") && (digest.Contains("姓名:") || digest.Contains("姓名：")))
                {
                    string str = digest.Contains("姓名:") ? "姓名:" : "姓名：";
                    value = digest.Substring(digest.IndexOf(str) + str.Length);
                    if (value != null)
                    {
                        if (value.Contains("承运人身份证") || value.Contains("代开人身份证") || value.Contains("电话") || value.Contains(Environment.NewLine))
                        {
                            if (value.Contains("承运人身份证"))
                            {
                                str = value.Contains("承运人身份证") ? "承运人身份证" : " ";
                            }
                            else if (value.Contains("代开人身份证"))
                            {
                                str = value.Contains("代开人身份证") ? "代开人身份证" : " ";
                            }
                            else if (value.Contains("电话"))
                            {
                                str = value.Contains("电话") ? "电话" : " ";
                            }
                            else
                            {
                                str = Environment.NewLine;
                            }

                            // The value is cut at the first marker found: a carrier ID, an issuer
                            // ID, a phone number, or a newline. Punctuation is then stripped from what
                            // remains.
                            value = value.Substring(0, value.IndexOf(str));
                            value = new string((from c in value
                                                where !Char.IsPunctuation(c)
                                                select c).ToArray());
                            // Char.IsPunctuation does not match \r or \n, so a newline before a
                            // later marker survives the filter and is cut here.
                            if (value.Contains(Environment.NewLine))
                            {
                                str = Environment.NewLine;
                                value = value.Substring(0, value.IndexOf(str));
                            }
                        }
                    }
                }
                return value;
            }
            catch (Exception)
            {
                // Any failure, including a null digest, returns the seller name unchanged.
                return xfmc;
            }
        }

        /// <summary>
        /// 获取企业代开的基础纳税人识别号
        /// </summary>
        /// <param name="xfzh"></param>
        /// <param name="digest"></param>
        /// <returns></returns>
        public static string GetDKXfzh(string xfzh, string digest)
        {
            try
            {
                if (string.IsNullOrEmpty(digest))
                {
                    return xfzh;
                }
                // Takes the first run of 15 or more ASCII letters or digits. It is accepted only
                // if it is shorter than 22 characters and the first 税号 occurs before it.
                // "税号:91110000ABCDEFGH12" yields the 18-character run. No match gives an empty
                // value, which falls back to xfzh.
                Regex r = new Regex("[0-9a-zA-Z]{15,}");
                string value = r.Match(digest).Groups[0].Value;
                if (value.Length > 14 && value.Length < 22 && digest.IndexOf("税号") != -1 && digest.IndexOf(value) != -1 && digest.IndexOf("税号") < digest.IndexOf(value))
                {
                    return value;
                }
                return xfzh;
            }
            catch (Exception)
            {
                return xfzh;
            }
        }

        public static string GetGrDKXfzh(string xfzh, string digest) {
            try
            {
                if (string.IsNullOrEmpty(digest))
                {
                    return xfzh;
                }
                // Without 身份证, str is empty, IndexOf("") is 0, and the whole digest is searched.
                string str = digest.Contains("身份证") ? "身份证" : "";
                if (string.IsNullOrEmpty(digest))
                {
                    return xfzh;
                }
                digest = digest.Substring(digest.IndexOf(str) + str.Length);
                // The * lets masked IDs match. Runs are capped at 18 characters, so a longer run
                // yields its first 18. With the length check, only matches of 15 to 18 characters
                // are returned, and a 14-character match falls back to xfzh.
                Regex r = new Regex("[0-9*a-zA-Z]{14,18}");
                string value = r.Match(digest).Groups[0].Value;
                if (value.Length > 14 && value.Length < 22)
                {
                    return value;
                }
                return xfzh;
            }
            catch (Exception)
            {
                return xfzh;
            }
        }

        public static decimal FpJe(decimal pmTotalJe, decimal sl)
        {
            return decimal.Zero;

        }

    }
}
