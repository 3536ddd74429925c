namespace Browser.Robot.BusinessModules.Models
{
    /// <summary>
    /// 报关单查询条件（中国电子口岸）
    /// </summary>
    public class CustomsDeclarationModel
    {
        /// <summary>
        /// 企业统一社会信用代码
        /// </summary>
        public string nsrsbh { get; set; }
        /// <summary>
        /// 出口日期起（yyyy-MM-dd）
        /// </summary>
        public string startDate { get; set; }
        /// <summary>
        /// 出口日期止（yyyy-MM-dd）
        /// </summary>
        public string endDate { get; set; }
    }
}
