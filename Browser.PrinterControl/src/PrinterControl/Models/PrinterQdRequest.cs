using System;
using System.Collections.Generic;

namespace Browser.PrinterControl.Models
{
    /// <summary>
    /// Web端调度打印命令的请求
    /// </summary>
    public class PrinterQdRequest
    {
        //收方名称
        public string buyerName { get; set; }
        //付方名称
        public string sellerName { get; set; }
        public string type { get; set; }

        public string fpdm { get; set; }
        public string fphm { get; set; }
        public List<InvoiceGoodVO> goods { get; set; }
        public String totalPrice { get; set; }

        /// <summary>
        /// The xj and zk totals sit alongside totalPrice and taxPrice and are filled separately.
        /// </summary>
        public string xjTotalPrice { get; set; }
        public string zkTotalPrice { get; set; }
        public String taxPrice { get; set; }

        public string xjTaxPrice { get; set; }
        public string zkTaxPrice { get; set; }
        public string comment { get; set; }
        public string publishTime { get; set; }
    }
}
