namespace Browser.PrinterControl.Models
{
    /// <summary>
    /// Kinds of element a print item can draw.
    /// </summary>
    public enum PrintType
    {
        //文本
        Text,
        //表格
        Table,
        //图片
        Bmp,
        //二维码
        QrCode,
        //线条
        Line
    }
}
