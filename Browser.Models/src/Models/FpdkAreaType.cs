namespace Browser.Models.Models
{
    /// <summary>
    /// 地区
    /// </summary>
    public enum FpdkAreaType
    {
        unKnow,
        扬州
    }
}
