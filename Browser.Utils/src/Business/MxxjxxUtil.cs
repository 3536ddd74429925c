/*
 * Reconciles invoice detail rows with their totals. IsMxXjqd decides whether a goods-name row is a
 * summary or see-attached-list line to leave out of calculation, and IsMxEqualJshj checks whether
 * the summed detail amount plus tax agrees with the invoice total. IsMxEmpty flags an invoice that
 * has totals and status 0 but no detail rows. Every method catches its own exceptions and logs
 * them, then returns a fixed answer: false for the first two and true for the third.
 */
using System;
using System.Linq;
using Browser.Utils.Extensions;
using Browser.Utils.SysCommon;
using Newtonsoft.Json.Linq;

namespace Browser.Utils.Business
{
    /// <summary>
    /// 电局明细信息
    /// </summary>
    public static class MxxjxxUtil
    {
        /// <summary>
        /// 明细详见信息过滤
        /// </summary>
        /// <param name="jxx">：em_customJxCategory</param>
        /// <param name="hwmc">：em_customName</param>
        /// <param name="fpdm">：em_fpdm</param>
        /// <param name="fphm">：em_fphm</param>
        /// <returns></returns>
        public static bool IsMxXjqd(string jxx, string hwmc, string fpdm, string fphm)
        {
            try
            {
                if (string.IsNullOrEmpty(hwmc))
                {
                    return false;
                }
                // A name holding 合计, 小计 or 折扣 together with an asterisk is kept before any
                // category check. The asterisk does not exempt names that only match the 详见…清单
                // patterns.
                if (hwmc.Contains("合计") || hwmc.Contains("小计") || hwmc.Contains("折扣"))
                {
                    if (hwmc.Contains("*"))
                    {
                        LogManager.WriteLogEx(LOGLEVEL.INFO, $"明细详见信息=>{hwmc}，字样出现【*】，不过滤明细，发票代码：{fpdm}，发票号码：{fphm}");
                        return false;
                    }
                }

                // In category 1 only 原价合计, 折扣额合计 and list-reference names are skipped, so a plain
                // 小计 or 折扣 row still counts.
                if (jxx == "1")
                {
                    // The generic test needs both 详见 and 清单 and rejects names that also contain
                    // 正数发票. For example, 详见销货清单 already matches through its own clause.
                    if (hwmc.Contains("原价合计") || hwmc.Contains("折扣额合计") || hwmc.Contains("详见销货清单") || (hwmc.Contains("详见") && hwmc.Contains("清单") && !hwmc.Contains("正数发票")))
                    {
                        LogManager.WriteLogEx(LOGLEVEL.INFO, $"明细详见信息=>{hwmc}，采购发票跳过此项计算，发票代码：{fpdm}，发票号码：{fphm}");
                        return true;
                    }
                }
                // Category 0 is broader and skips any name containing 小计, 折扣 or 合计. Any category
                // value other than 0 or 1 falls through to false.
                if (jxx == "0")
                {
                    if (hwmc.Contains("小计") || hwmc.Contains("折扣") || hwmc.Contains("合计") || hwmc.Contains("详见销货清单") || (hwmc.Contains("详见") && hwmc.Contains("清单") && !hwmc.Contains("正数发票")))
                    {
                        LogManager.WriteLogEx(LOGLEVEL.INFO, $"明细详见信息=>{hwmc}，销售发票跳过此项计算，发票代码：{fpdm}，发票号码：{fphm}");
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, $"明细详见信息异常=>{ex.Message}{ex.StackTrace}");
                return false;
            }

        }

        /// <summary>
        /// 金税价税合计与明细价税合计对比判断，是否相等
        /// </summary>
        /// <param name="jehj">电局明细：J29.JEHJ</param>
        /// <param name="sehj">电局明细：J29.SEHJ</param>
        /// <param name="mxlist">明细行数据</param>
        /// <param name="sjhj">实际计算价税合计</param>
        /// <param name="detialSjhj"></param>
        /// <returns></returns>
        public static bool IsMxEqualJshj(string jehj, string sehj,object mxlist,out decimal sjhj,out decimal detialSjhj)
        {             
            // The expected total is computed before the try, so the out value is set even when the
            // rows fail to parse. For example, jehj 100 and sehj 13 give 113.
            sjhj = StringEx.ToDecimal(jehj, 0) + StringEx.ToDecimal(sehj, 0);
            detialSjhj = 0;
            try
            {
                // mxlist is turned back into text and parsed as a JSON array. A null list or
                // non-array text ends in the catch and returns false.
                var jArray = JArray.Parse(mxlist.ToString());
                foreach (var it in jArray)
                {
                    var je = it?["je"]?.ToStr();
                    var se = it?["se"]?.ToStr();
                    // A row lacking either je or se contributes nothing, rather than half a sum.
                    if (!StringEx.IsEmpty(je) && !StringEx.IsEmpty(se))
                    {
                        detialSjhj += StringEx.ToDecimal(je, 0) + StringEx.ToDecimal(se, 0);
                    }
                }

                // The row sum may lie within 0.1 of one, two or three times the expected total.
                // For example, with sjhj 113 a row sum of 226.05 is 0.05 from 226, so the result
                // is true.
                var tempMath = Math.Abs(detialSjhj - sjhj) <= (decimal)0.1;
                var tempMath2 = Math.Abs(detialSjhj - sjhj * 2) <= (decimal)0.1; //乘2倍的误差
                var tempMath3 = Math.Abs(detialSjhj - sjhj * 3) <= (decimal)0.1; //乘3倍的误差
                return tempMath || tempMath2 || tempMath3;

            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, $"价税合计异常=>{ex.Message}{ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// 空明细判断：金额与税额不为空，且状态正常而无明细
        /// </summary>
        /// <param name="jehj"></param>
        /// <param name="sehj"></param>
        /// <param name="zfzt"></param>
        /// <param name="mxCount"></param>
        /// <returns></returns>
        public static bool IsMxEmpty(string jehj, string sehj, string zfzt, int mxCount)
        {
            try
            {
                //全票价税不能空
                if (StringEx.IsEmpty(jehj) || StringEx.IsEmpty(sehj))
                {
                    // Without both totals the invoice is never treated as empty.
                    return false;
                }

                //空明细
                if (zfzt == "0" && mxCount == 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, $"空明细异常=>{ex.Message}{ex.StackTrace}");
                // Unlike the other two methods, a failure here reports the invoice as empty.
                return true;
            }
        }
    }
}
