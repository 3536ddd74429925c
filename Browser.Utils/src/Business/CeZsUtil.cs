/*
 * Extracts a deduction amount from an invoice remark. It looks for one of three labels followed by
 * a full-width or ASCII colon, cuts the text after the first occurrence of that label, and returns
 * the first number found there as a string. It returns an empty string when the label is missing
 * or anything fails.
 */
using Browser.Utils.SysCommon;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Browser.Utils.Business
{
    /// <summary>
    /// 获取差额征收
    /// </summary>
    public static class CeZsUtil
    {
        /// <summary>
        /// 获取备注中的差额征收金额
        /// </summary>
        /// <param name="digest"></param>
        /// <returns></returns>
        public static string GetCeZsJe(string digest)
        {
            try
            {
                if (string.IsNullOrEmpty(digest))
                {
                    return "";
                }
                string tempStr = "";
                // Labels are tried in a fixed order. Once the remark contains 差额征税, the other two
                // labels are never examined, even if this one lacks a colon and a later label has
                // one.
                if (digest.Contains("差额征税"))
                {
                    // The full-width colon form is preferred; the ASCII colon form is tried only
                    // when the full-width one is absent.
                    tempStr = digest.Contains("差额征税：") ? "差额征税：" : "";
                    if (string.IsNullOrEmpty(tempStr))
                    {
                        tempStr = digest.Contains("差额征税:") ? "差额征税:" : "";
                    }
                }
                else if (digest.Contains("差额征收"))
                {
                    tempStr = digest.Contains("差额征收：") ? "差额征收：" : "";
                    if (string.IsNullOrEmpty(tempStr))
                    {
                        tempStr = digest.Contains("差额征收:") ? "差额征收:" : "";
                    }
                }
                else if (digest.Contains("扣除额"))
                {
                    tempStr = digest.Contains("扣除额：") ? "扣除额：" : "";
                    if (string.IsNullOrEmpty(tempStr))
                    {
                        tempStr = digest.Contains("扣除额:") ? "扣除额:" : "";
                    }
                }
                // An empty label here means none of the three words appeared, or the word found
                // had no colon directly after it.
                if (string.IsNullOrEmpty(tempStr))
                {
                    return "";
                }
                digest = digest.Substring(digest.IndexOf(tempStr) + tempStr.Length);
                // For 差额征税：100.50元 the remaining text is 100.50元 and the pattern matches 100.50; a
                // leading minus is kept, and text without digits yields an empty Value.
                Regex reg = new Regex(@"(-?\d+)(\.\d+)|(-?\d+)");
                return reg.Match(digest).Groups[0].Value;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, $"获取差额征税异常 ：{ex.Message} {ex.StackTrace}");
                return "";
            }
        }
    }
}
