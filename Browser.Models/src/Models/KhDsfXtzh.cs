namespace Browser.Models.Models
{
    /// <summary>
    /// 客户第三方系统账号（代收费账户）
    /// </summary>
    public class KhDsfXtzh
    {
        public string khKhxxId { get; set; }
        /// <summary>
        /// 系统类型
        /// </summary>
        public string xtlx { get; set; }
        public string zh { get; set; }
        public string mm { get; set; }
        public string sjhm { get; set; }
    }
}
