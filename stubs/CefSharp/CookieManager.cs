// A plain stand-in for CefSharp (the Chromium renderer): the cookie store. Cookies set for a URL are
// kept in memory under the URL's host (or the cookie's own Domain) and handed back for URLs on that host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface ICookieManager
    {
        Task<bool> SetCookieAsync(string url, Cookie cookie);

        Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly);
    }

    internal class CookieManager : ICookieManager
    {
        private readonly List<Cookie> cookies = new List<Cookie>();

        public Task<bool> SetCookieAsync(string url, Cookie cookie)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || cookie == null || string.IsNullOrEmpty(cookie.Name))
            {
                return Task.FromResult(false);
            }
            var domain = string.IsNullOrEmpty(cookie.Domain) ? uri.Host : cookie.Domain;
            lock (cookies)
            {
                cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == domain);
                cookies.Add(new Cookie { Name = cookie.Name, Value = cookie.Value, Domain = domain, Path = cookie.Path ?? "/", Expires = cookie.Expires });
            }
            return Task.FromResult(true);
        }

        public Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return Task.FromResult(new List<Cookie>());
            }
            lock (cookies)
            {
                cookies.RemoveAll(c => c.Expires != null && c.Expires < DateTime.Now);
                var host = uri.Host;
                var list = cookies.Where(c => host == c.Domain.TrimStart('.') || host.EndsWith("." + c.Domain.TrimStart('.'))).ToList();
                return Task.FromResult(list);
            }
        }
    }
}
