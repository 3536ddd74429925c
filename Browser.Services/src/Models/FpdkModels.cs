using System.Collections.Generic;

namespace Browser.Services.Models
{
    /// <summary>
    /// 助手准备状态
    /// </summary>
    public class FstpRPAStateModel
    {
        /// <summary>
        /// 是否支持税控盘
        /// </summary>
        public bool IsCYRERIO { get; set; }
        /// <summary>
        /// 助手是否空闲
        /// </summary>
        public bool IsRPA { get; set; }
        /// <summary>
        /// IE版本是否满足（IE9及以上）
        /// </summary>
        public bool IsIE { get; set; }
    }

    /// <summary>
    /// 确认勾选查询类型
    /// </summary>
    public enum QrgyCxType
    {
        /// <summary>
        /// 申报信息
        /// </summary>
        SBXX
    }

    /// <summary>
    /// 抵扣统计任务类型
    /// </summary>
    public enum KPSTJType
    {
        /// <summary>
        /// 抵扣统计查询
        /// </summary>
        DKTJCX,
        /// <summary>
        /// 撤销统计
        /// </summary>
        CXTJ
    }

    /// <summary>
    /// 勾选平台登录（企业档案信息接入）
    /// </summary>
    public class FpdkUserInfo
    {
        public string nsrsbh { get; set; }
        /// <summary>
        /// 证书口令
        /// </summary>
        public string mm { get; set; }
    }

    /// <summary>
    /// 勾选发票查询条件
    /// </summary>
    public class RPAFPTBRequest
    {
        /// <summary>
        /// 开票日期起（yyyy-MM-dd）
        /// </summary>
        public string kprqq { get; set; }
        /// <summary>
        /// 开票日期止（yyyy-MM-dd）
        /// </summary>
        public string kprqz { get; set; }
        /// <summary>
        /// 勾选状态：0 未勾选，1 已勾选，空为全部
        /// </summary>
        public string gxzt { get; set; }
    }

    /// <summary>
    /// 抵扣勾选：gxzt 为 1 勾选，0 撤销勾选
    /// </summary>
    public class RPAFPRZRequest
    {
        public string gxzt { get; set; }
        public List<DpcxQueryModel> invoices { get; set; }
    }

    /// <summary>
    /// 统计申请/撤销
    /// </summary>
    public class RPATJSQResult
    {
        public string taskType { get; set; }
    }

    /// <summary>
    /// 统计确认
    /// </summary>
    public class RPATJqrRequest
    {
        /// <summary>
        /// 勾选统计确认密码
        /// </summary>
        public string qrmm { get; set; }
    }

    /// <summary>
    /// 单张发票（发票代码、号码）
    /// </summary>
    public class DpcxQueryModel
    {
        public string fpdm { get; set; }
        public string fphm { get; set; }
    }

    /// <summary>
    /// 进销项发票下载查询
    /// </summary>
    public class RPAFpDowndRequest
    {
    }
}
