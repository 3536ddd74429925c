namespace Browser.Models
{
    /// <summary>
    /// 埋点日志内容（设备信息与所属机构，由日志帮助类补齐后上传）
    /// </summary>
    public class MdLogContent
    {
        public string ClientIP { get; set; }
        public string Mac { get; set; }
        public string Cpu { get; set; }
        public string OsVersion { get; set; }
        public string Memory { get; set; }
        public string Resolution { get; set; }
        public string FrameworkVersion { get; set; }
        /// <summary>
        /// 财税助手版本号
        /// </summary>
        public string CxzsVersion { get; set; }
        public string ZjjgId { get; set; }
        public string ZjjgName { get; set; }
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
        public int IEVersion { get; set; }
        public string BrowserVersion { get; set; }
        /// <summary>
        /// 菜单/功能名称
        /// </summary>
        public string MenuName { get; set; }
    }
}
