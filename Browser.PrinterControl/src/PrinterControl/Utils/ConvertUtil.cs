using Browser.PrintControl.Frm;

namespace Browser.PrinterControl.Utils
{
    /// <summary>
    /// 打印配置用的转换
    /// </summary>
    public static class ConvertUtil
    {
        /// <summary>
        /// 打印类型转为打印配置（PrinterConfig.type）中保存的文本
        /// </summary>
        public static string ConvertInvoiceType(FrmPrintType type)
        {
            return type.ToString();
        }

        /// <summary>
        /// 边距文本转为数字，空或非数字为0
        /// </summary>
        public static double ConverStringToDouble(string value)
        {
            double result;
            return double.TryParse(value?.Trim(), out result) ? result : 0;
        }
    }
}
