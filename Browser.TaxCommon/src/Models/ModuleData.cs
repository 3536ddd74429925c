namespace Browser.TaxCommon.Models
{
    /// <summary>
    /// 插件共用的模块数据
    /// </summary>
    public static class ModuleData
    {
        /// <summary>
        /// 服务端下发的浏览器功能配置；未下发时为空配置（不切换内核、不改静默）
        /// </summary>
        public static BrowserBossConfig BossConfigs { get; set; } = new BrowserBossConfig();
    }
}
