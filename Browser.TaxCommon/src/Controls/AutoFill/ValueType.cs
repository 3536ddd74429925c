namespace Browser.TaxCommon
{
    /// <summary>
    /// 自动填充目标输入框的类型（声明在 Browser.TaxCommon 中，插件内的名称先于 System.ValueType 找到它）
    /// </summary>
    public enum ValueType
    {
        Unknow,
        Username,
        Password
    }
}
