using Browser.BrowserCore.AllEventArgs;
using System;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// 绑定给页面脚本的对象（cysaliaLoginForm）：页面加载完成后注入的脚本查找登录框，报告有无登录框和输入框获得焦点，与 IE 内核相同：
    /// 第一个密码框与它前面最近的文本框为登录框
    /// </summary>
    internal class ChromeLoginForm
    {
        public const string Name = "cysaliaLoginForm";

        /// <summary>
        /// 查找登录框的脚本（输入框的属性选择器按 id，其次 name，否则 type）
        /// </summary>
        public const string Script = "(function(){var ins=document.getElementsByTagName('input'),p=null,u=null;" +
            "for(var i=0;i<ins.length;i++){var t=(ins[i].getAttribute('type')||'').toLowerCase();if(t=='password'){p=ins[i];break;}if(['','text','email','tel'].indexOf(t)>=0)u=ins[i];}" +
            "function q(e){return e.id?'id=\"'+e.id+'\"':(e.name?'name=\"'+e.name+'\"':'type=\"'+e.getAttribute('type')+'\"');}" +
            "CefSharp.BindObjectAsync('" + Name + "').then(function(){var f=window['" + Name + "'];if(!p||!u){f.watch(false);return;}f.watch(true);" +
            "u.addEventListener('focus',function(){f.focus('text',q(u),q(p));});p.addEventListener('focus',function(){f.focus('password',q(u),q(p));});});})();";

        private readonly Action<bool> watched;
        private readonly Action<AutoFillAccount_EventArgs> focused;
        private readonly Func<string> url;

        public ChromeLoginForm(Action<bool> watched, Action<AutoFillAccount_EventArgs> focused, Func<string> url)
        {
            this.watched = watched;
            this.focused = focused;
            this.url = url;
        }

        /// <summary>
        /// 页面有无登录框；没有时报告 null
        /// </summary>
        public void Watch(bool hasLoginForm)
        {
            watched(hasLoginForm);
            if (!hasLoginForm)
            {
                focused(null);
            }
        }

        /// <summary>
        /// 登录框的输入框获得焦点，nodeType 为 text 或 password
        /// </summary>
        public void Focus(string nodeType, string usernameQuery, string passwordQuery)
        {
            var host = Uri.TryCreate(url(), UriKind.Absolute, out Uri uri) ? uri.Host : "";
            focused(new AutoFillAccount_EventArgs { FrameName = "", Host = host, NodeType = nodeType, UsernameQuery = usernameQuery, PasswordQuery = passwordQuery });
        }
    }
}
