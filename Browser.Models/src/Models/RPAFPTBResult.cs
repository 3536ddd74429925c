using System.Collections.Generic;

namespace Browser.Models.Models
{
    /// <summary>
    /// 发票同步结果
    /// </summary>
    public class RPAFPTBResult
    {
        public List<object> invoices { get; set; }
    }
}
