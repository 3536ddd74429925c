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
            { FpdkAreaType.北京市, "1100" }, { FpdkAreaType.天津市, "1200" }, { FpdkAreaType.河北省, "1300" },
            { FpdkAreaType.山西省, "1400" }, { FpdkAreaType.内蒙古自治区, "1500" }, { FpdkAreaType.辽宁省, "2100" },
            { FpdkAreaType.大连市, "2102" }, { FpdkAreaType.吉林省, "2200" }, { FpdkAreaType.黑龙江省, "2300" },
            { FpdkAreaType.上海市, "3100" }, { FpdkAreaType.江苏省, "3200" }, { FpdkAreaType.扬州, "3210" },
            { FpdkAreaType.浙江省, "3300" }, { FpdkAreaType.宁波市, "3302" }, { FpdkAreaType.安徽省, "3400" },
            { FpdkAreaType.福建省, "3500" }, { FpdkAreaType.厦门市, "3502" }, { FpdkAreaType.江西省, "3600" },
            { FpdkAreaType.山东省, "3700" }, { FpdkAreaType.青岛市, "3702" }, { FpdkAreaType.河南省, "4100" },
            { FpdkAreaType.湖北省, "4200" }, { FpdkAreaType.湖南省, "4300" }, { FpdkAreaType.广东省, "4400" },
            { FpdkAreaType.深圳市, "4403" }, { FpdkAreaType.广西壮族自治区, "4500" }, { FpdkAreaType.海南省, "4600" },
            { FpdkAreaType.重庆市, "5000" }, { FpdkAreaType.四川省, "5100" }, { FpdkAreaType.贵州省, "5200" },
            { FpdkAreaType.云南省, "5300" }, { FpdkAreaType.西藏自治区, "5400" }, { FpdkAreaType.陕西省, "6100" },
            { FpdkAreaType.甘肃省, "6200" }, { FpdkAreaType.青海省, "6300" }, { FpdkAreaType.宁夏回族自治区, "6400" },
            { FpdkAreaType.新疆维吾尔自治区, "6500" },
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
