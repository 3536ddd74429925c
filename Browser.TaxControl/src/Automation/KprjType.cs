namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// 开票软件类型
    /// </summary>
    public enum KprjType
    {
        /// <summary>
        /// 金税盘版（航信）
        /// </summary>
        JSP,
        /// <summary>
        /// 税控盘版（百旺）
        /// </summary>
        CYRERIO,
        /// <summary>
        /// 税务UKey版
        /// </summary>
        SWUkey,
        /// <summary>
        /// 税控盘版[票字版]（新百旺）
        /// </summary>
        SKPNEW
    }
}
