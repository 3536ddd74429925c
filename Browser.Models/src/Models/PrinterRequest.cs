using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Browser.Models.Models
{
    /// <summary>
    /// 打印类型（打印控件的 ProcessCallArg.TypeCode）
    /// </summary>
    public enum PrinterType
    {
        /// <summary>
        /// 发票（带印章）打印
        /// </summary>
        印章打印,
        /// <summary>
        /// 销售清单打印
        /// </summary>
        报文清单打印
    }

    /// <summary>
    /// Web端调度发票打印的请求：原样转给打印控件（Printer\Browser.PrinterControl.exe），此处只校验必填项
    /// </summary>
    public class PrinterRequest
    {
        /// <summary>
        /// 发票号码
        /// </summary>
        public string fphm { get; set; }

        /// <summary>
        /// 其余打印内容
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }

        /// <summary>
        /// 缺少发票号码时为 true
        /// </summary>
        public bool Invalid()
        {
            return string.IsNullOrWhiteSpace(fphm);
        }
    }

    /// <summary>
    /// Web端调度销售清单打印的请求：原样转给打印控件，此处只校验必填项
    /// </summary>
    public class PrinterQdRequest
    {
        /// <summary>
        /// 所属发票号码
        /// </summary>
        public string fphm { get; set; }

        /// <summary>
        /// 其余打印内容
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }

        /// <summary>
        /// 缺少发票号码时为 true
        /// </summary>
        public bool Invalid()
        {
            return string.IsNullOrWhiteSpace(fphm);
        }
    }
}
