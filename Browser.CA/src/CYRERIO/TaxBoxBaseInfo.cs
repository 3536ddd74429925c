namespace Browser.CYRERIO
{
    /// <summary>
    /// Shared taxpayer fields for a tax device; every string starts as PlaceHold rather than null,
    /// while TaxboxType starts as "9".
    /// </summary>
    public class TaxBoxBase
    {
        protected static readonly string PlaceHold = "";

        /// <summary>
        /// 纳税人
        /// </summary>
        public string NsrName { get; set; } = PlaceHold;
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string Nsrsbh { get; set; } = PlaceHold;

        /// <summary>
        /// Taxpayer type values for NsrLx; nothing shown here assigns them to it.
        /// </summary>
        protected static readonly string NsrLx_XGM = "小规模纳税人";
        protected static readonly string NsrLx_YB = "一般纳税人";

        /// <summary>
        /// 纳税人类型
        /// </summary>
        public string NsrLx { get; set; } = PlaceHold;

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Pwd { get; set; } = PlaceHold;
        /// <summary>
        /// 证书
        /// </summary>
        public string Cert { get; set; } = PlaceHold;

        /// <summary>
        /// 税控盘类型
        /// </summary>
        public string TaxboxType { get; set; } = "9";
    }

    public class TaxBox : TaxBoxBase
    {
        /// <summary>
        /// Bounds for SlotIndex; the setter does not enforce them, so callers must check the range
        /// themselves.
        /// </summary>
        public static readonly int MaxSlotIndex = 128;
        public static readonly int MinSlotIndex = 0;

        /// <summary>
        /// 插槽地址
        /// </summary>
        public int SlotIndex { get; set; }
        /// <summary>
        /// 连接状态
        /// </summary>
        public string ConnectState { get; set; }

        /// <summary>
        /// 发票采集  设备状态 发票采集有发票未上传 发票采集无未上传发票 、 发票采集不存在、 发票采集(发票池不存在)
        /// </summary>
        public string InvoiceExtractState { get; set; } = TaxBoxBase.PlaceHold;
        /// <summary>
        /// 数据拷贝在线状态 数据拷贝器 未插入 DEV_NOTFOUND 
        /// </summary>
        public string TaxCopyState { get; set; } = TaxBoxBase.PlaceHold;

        /// <summary>
        /// 待清卡发票
        /// </summary>
        public string CleanCardState { get; set; } = TaxBoxBase.PlaceHold;

    }
}
