using System;
using System.Collections.Generic;

namespace Browser.PrinterControl.Models
{
    /// <summary>
    /// Web端调度打印命令的请求
    /// </summary>
    public class PrinterRequest
    {
        /// <summary>
        /// The lower-case member names match the JSON keys the web side sends. Renaming them breaks
        /// binding.
        /// </summary>
        public string path { get; set; }
        public string sdzpQrcodeUrl { get; set; }
        public string sdzpQrcodeBase64 { get; set; }
        public string type { get; set; }
        public string fpdm { get; set; }
        public string fphm { get; set; }
        public string publishTime { get; set; }
        public InvoiceCompanyVO buy { get; set; }
        public string eZzFpHm { get; set; }
        public List<InvoiceGoodVO> goods { get; set; }
        public string totalPrice { get; set; }
        public string taxPrice { get; set; }
        public string totalPriceWithTaxCN { get; set; }
        public string totalPriceWithTax { get; set; }
        public InvoiceCompanyVO sell { get; set; }
        public string comment { get; set; }


        public string skr { get; set; }
        public string fhr { get; set; }
        public string kpr { get; set; }

        public string tdyw { get; set; }

    }

    public class InvoiceCompanyVO
    {
        public String companyName { get; set; }
        public String taxPayerNumber { get; set; }
        public String address { get; set; }
        public String bankAccount { get; set; }
    }

    public class InvoiceGoodVO
    {
        public String name { get; set; }
        public String type { get; set; }
        public String unit { get; set; }
        public String count { get; set; }
        public String price { get; set; }
        public String totalPrice { get; set; }
        public String taxRate { get; set; }
        public String taxPrice { get; set; }

        /// <summary>
        /// The only numeric field here. The other amounts stay as text as received.
        /// </summary>
        public int zkhLx { get; set; }
      
    }
}
