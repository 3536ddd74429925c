using Browser.Models.Models;
using System;
using System.Collections.Generic;
using System.Web.Util;

namespace Browser.TaxCommon.Models
{
    /// <summary>
    /// Server-pushed feature configuration. Address lists such as JustChromeUrl and JustIEUrl are
    /// comma-separated prefix strings. Area lists hold region names that gate features and buttons.
    /// </summary>
    public class BrowserBossConfig
    {
        /// <summary>
        /// 强制指定为chrome
        /// </summary>
        public string JustChrome { get; set; }
        /// <summary>
        /// 强制指定为IE
        /// </summary>
        public string JustIE { get; set; }
        /// <summary>
        /// 区域列表，指定这些区域强制使用chrome
        /// </summary>
        public List<string> DontSupportList { get; set; } = new List<string>();

        /// <summary>
        /// 支持申报清册按钮的地区
        /// </summary>
        public List<string> SupportSbqcButtonList { get; set; } = new List<string>();

        /// <summary>
        /// 支持所得税自动填报的地区
        /// </summary>
        public List<string> SupportQysdsAutoButtonList { get; set; } = new List<string>();

        /// <summary>
        /// 支持财务报表自动填报的地区
        /// </summary>
        public List<string> SupportCwbbAutoButtonList { get; set; } = new List<string>();
        /// <summary>
        /// 是强制使用chrome的url    
        /// </summary>
        public string JustChromeUrl { get; set; }
        /// <summary>
        /// IE自动操作完成后跳转到该URL对应的Chrome浏览器  
        /// </summary>
        public string IEDoneToChromeUrl { get; set; }

        /// <summary>
        /// Comma-separated URL prefixes that force the IE engine. BeforeNavigate matches them
        /// against the URL-decoded address.
        /// </summary>
        public string JustIEUrl { get; set; }

        public string FirstChromeLogin { get; set; }

        public string FirstIELogin { get; set; }

        /// <summary>
        /// IE环境下不静默的url
        /// </summary>
        public List<string> IENotSilentList { get; set; }
        /// <summary>
        /// 支持税控盘登录的地区
        /// </summary>
        public Tuple<List<string>, List<string>> SupportCyrerioLoginList { get; set; } = new Tuple<List<string>, List<string>>(new List<string>(), new List<string>());

        /// <summary>
        /// 支持需要跳转并可以用账号密码登陆的  移动专票 以及 国税非实名登陆的地区
        /// </summary>
        public Tuple<List<string>, List<string>> SupportMbiSzzsLoginList { get; set; } = new Tuple<List<string>, List<string>>(new List<string>(), new List<string>());

        /// <summary>
        /// 支持安心报的地区的地区
        /// </summary>
        public List<string> SupportCyvovikSzzsLoginList { get; set; }  = new List<string>();

        /// <summary>
        /// 支持非实名退税服务平台账号登陆的地区
        /// </summary>
        public Tuple<List<string>, List<string>> SupportTaskTpassLoginList { get; set; } = new Tuple<List<string>, List<string>>(new List<string>(), new List<string>());
        /// <summary>
        /// 支持代理做账申报系统-退税账号点击授权登录的地区
        /// </summary>
        public List<string> SupportAgentTaxAppLoginList { get; set; }  = new List<string>();
        /// <summary>
        /// 非实名登录去掉协议短信
        /// </summary>
        public bool IsCyvovikTaxAppSms { get; set; }
        /// <summary>
        /// 不支持虚拟税务盘操作的省列表
        /// </summary>
        public string NoVirtualTaxDisk { get; set; }
        /// <summary>
        /// 不支持增值税、企业所得税sdk实时采集的地区名
        /// </summary>
        public string NotCookiePoolAreas { get; set; }
        /// <summary>
        /// 支持利润表需要同步分行业数据的地区名
        /// </summary>
        public string FpxzSyncSupportAreaList { get; set; }
        /// <summary>
        /// true走新流程,false走旧流程
        /// </summary>
        public bool GjtysfyzptLogin { get; set; }
        /// <summary>
        /// 国际统一电子发票平台登录默认显示短信验证码重发按钮显示时间，默认60秒
        /// </summary>
        public int GjtysfyzptLoginTime { get; set; }

        /// <summary>
        /// 是否代理服务器
        /// </summary>
        public string IsUseProxy { get; set; }

        /// <summary>
        /// IE环境是否运行覆盖打开跳url的地址
        /// </summary>
        public bool IsIESilent { get; set; }
        /// <summary>
        /// 是否模拟税盘
        /// </summary>
        public int SimulatePlate { get; set; } = 0;
        /// <summary>
        /// 隔多少分钟同步一次  默认10分钟
        /// </summary>
        public int TimerMin { get; set; }= 10;
        /// <summary>
        /// 某个区域要同步的账期频率
        /// </summary>
        public Dictionary<FpdkAreaType, int> AreaSbqcSyncTimerMin { get; set; } = new Dictionary<FpdkAreaType, int>();

        /// <summary>
        /// 属于高拍仪地区
        /// </summary>
        public List<string> GTSSupportAreaList { get; set; } = new List<string>();

        /// <summary>
        /// 显示自动登录界面的地区，false的优先级高
        /// </summary>
        public Tuple<List<string>, List<string>> ShowAutoLoginUIAreaList { get; set; } = new Tuple<List<string>, List<string>>(new List<string>(), new List<string>());
        /// <summary>
        /// 不显示自动登录界面的地区
        /// </summary>
        public List<string> UnShowAutoLoginUIAreaList { get; set; }  = new List<string>();

        /// <summary>
        /// 不支持采集账期的城市区域
        /// </summary>
        public List<string> UnSupportSbqcSyncAreaList { get; set; }  = new List<string>();
        /// <summary>
        /// 支持按流程采集数量的城市区域
        /// </summary>
        public List<string> SbqcSyncSupportAmountAreaList { get; set; }  = new List<string>();
        /// <summary>
        /// 支持印花税账期采集的城市区域
        /// </summary>
        public List<string> SupportYhsSbqcSyncAreaList { get; set; }  = new List<string>();

        /// <summary>
        /// 支持短信按钮显示的城市区域
        /// </summary>
        public List<string> SMSButtonAreaList { get; set; }  = new List<string>();

        /// <summary>
        /// 不支持云手机功能的城市区域
        /// </summary>
        public List<string> DontSupportCloudPhoneAreaList { get; set; }  = new List<string>();

        /// <summary>
        /// 上海的柜台号列表
        /// </summary>
        public List<string> ShanghaiCabinetList { get; set; }  = new List<string>();
        /// <summary>
        /// 某地区的未登录采集配置
        /// </summary>
        public List<KeyValuePair<string, string>> NoLoginedSbqcSyncAreaList { get; set; }  = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// 登录满足条件地区可以点退出登录
        /// </summary>
        public Dictionary<int, List<string>> LoginingClickLogoutAreas { get; set; } = new Dictionary<int, List<string>> { { 1, new List<string>() }, { 2, new List<string>() } };

        /// <summary>
        /// 需要新开窗口的地址   不能用*
        /// </summary>
        public List<string> NewWindowReNavUrls { get; set; }  = new List<string>();
        /// <summary>
        /// 不能兼容代账审批大厅需要不要跑其他地方的配置
        /// </summary>
        public List<string> NoRunOtherBeforeKgTaxApp { get; set; }  = new List<string>();
    }
}
