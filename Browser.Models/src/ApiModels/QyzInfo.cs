namespace Browser.Models.ApiModels
{
    /// <summary>
    /// 企业组/客户下拉项
    /// </summary>
    public class QyzInfo
    {
        public string khxxId { get; set; }
        public string khMc { get; set; }
        public string nsrsbh { get; set; }
    }
}
