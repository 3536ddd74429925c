using Browser.Models.Models;
using System.Collections.Generic;

namespace Browser.Models.Convert
{
    /// <summary>
    /// 实体转换
    /// </summary>
    public static class EnityConvert
    {
        /// <summary>
        /// 地区的四位行政区划代码（省级为 xx00）
        /// </summary>
        private static readonly Dictionary<FpdkAreaType, string> AreaCodes = new Dictionary<FpdkAreaType, string>
        {
            { FpdkAreaType.扬州, "3210" },
        };

        /// <summary>
        /// 地区类型转四位地区编码，未知地区返回空串
        /// </summary>
        public static string TypeToAreaCode(FpdkAreaType type)
        {
            return AreaCodes.TryGetValue(type, out var code) ? code : "";
        }
    }
}
