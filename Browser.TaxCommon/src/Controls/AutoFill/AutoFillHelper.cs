using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserUI.Helpers;
using Browser.TaxCommon.Models;
using Dapper;
using System.Data;
using System.Web;

namespace Browser.TaxCommon.Controls.AutoFill
{
    /// <summary>
    /// 记住密码与自动填充的当前目标：登录框所在框架、站点、用户名与密码输入框的选择器，以及最近读到的账号密码
    /// </summary>
    public class AutoFillHelper
    {
        /// <summary>
        /// 获得焦点的输入框类型；Unknow 表示当前没有填充目标
        /// </summary>
        public ValueType CurrentValueType { get; set; } = ValueType.Unknow;
        public string FrameName { get; set; }
        /// <summary>
        /// 用户名输入框选择器，已按 JS 单引号字符串转义
        /// </summary>
        public string UsernameQueryJS { get; set; }
        /// <summary>
        /// 密码输入框选择器，已按 JS 单引号字符串转义
        /// </summary>
        public string PasswordQueryJS { get; set; }
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// true：该站点该用户已保存，提示更新密码；false：提示保存密码
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// 记下页面上读到的账号密码
        /// </summary>
        public void CacheAccount(string username, string password)
        {
            Username = username;
            Password = password;
        }

        /// <summary>
        /// 记下内核报告的登录框，作为之后读取账号密码的目标
        /// </summary>
        public void InitAutoFill(AutoFillAccount_EventArgs e)
        {
            CurrentValueType = e.NodeType == "password" ? ValueType.Password : ValueType.Username;
            FrameName = e.FrameName;
            Host = e.Host;
            UsernameQueryJS = HttpUtility.JavaScriptStringEncode(e.UsernameQuery);
            PasswordQueryJS = HttpUtility.JavaScriptStringEncode(e.PasswordQuery);
        }

        /// <summary>
        /// 保存账号到 AutoAccounts；IsUpdate 时更新该站点该用户的密码。返回受影响的行数
        /// </summary>
        public int SaveAccount(AutoAccountsModel model)
        {
            var row = new { model.Host, model.Username, model.Password, Title = model.Title ?? "", ImgUrl = model.ImgUrl ?? "", Address = model.Address ?? "" };
            using (IDbConnection conn = BrowserDbBusiness.BrowserDb.SQLiteConn())
            {
                if (IsUpdate)
                {
                    return conn.Execute("update AutoAccounts set Password = @Password, Title = @Title, ImgUrl = @ImgUrl, Address = @Address where Host = @Host and Username = @Username", row);
                }
                return conn.Execute("insert into AutoAccounts (Host, Username, Password, Title, ImgUrl, Address) values (@Host, @Username, @Password, @Title, @ImgUrl, @Address)", row);
            }
        }
    }
}
