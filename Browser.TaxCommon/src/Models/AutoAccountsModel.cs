namespace Browser.TaxCommon.Models
{
    /// <summary>
    /// 保存的登录账号（browserDB.db 表 AutoAccounts 的一行）
    /// </summary>
    public class AutoAccountsModel
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Title { get; set; }
        public string ImgUrl { get; set; }
        public string Address { get; set; }
    }
}
