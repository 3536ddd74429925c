namespace Browser.Models.ApiModels
{
    /// <summary>
    /// 中台用户（登录账号、令牌与所属机构）
    /// </summary>
    public class SapUser
    {
        public string UserId { get; set; }
        public string TmpUserId { get; set; }
        public string Token { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string UserFullName { get; set; }
        public string MtNo { get; set; }
        public string ZjjgName { get; set; }
        public string ZjjgId { get; set; }

        /// <summary>
        /// 只复制登录凭据与令牌
        /// </summary>
        public SapUser DeepCopy()
        {
            return new SapUser()
            {
                LoginName = this.LoginName,
                Password = this.Password,
                Token = this.Token
            };
        }
    }
}
