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

        Task<int> DeleteCookiesAsync(string url = null, string name = null);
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
                cookies.Add(new Cookie { Name = cookie.Name, Value = cookie.Value, Domain = domain, Path = cookie.Path ?? "/", Expires = cookie.Expires, HttpOnly = cookie.HttpOnly, Secure = cookie.Secure });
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
                var list = cookies.Where(c => OnHost(c, uri.Host) && (includeHttpOnly || !c.HttpOnly)).ToList();
                return Task.FromResult(list);
            }
        }

        /// <summary>Deletes the cookies of the URL's host (all of them without a URL), those named name only when it is given.</summary>
        public Task<int> DeleteCookiesAsync(string url = null, string name = null)
        {
            Uri uri = null;
            if (url != null && !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return Task.FromResult(0);
            }
            lock (cookies)
            {
                return Task.FromResult(cookies.RemoveAll(c => (uri == null || OnHost(c, uri.Host)) && (name == null || c.Name == name)));
            }
        }

        private static bool OnHost(Cookie cookie, string host)
        {
            var domain = cookie.Domain.TrimStart('.');
            return host == domain || host.EndsWith("." + domain);
        }
    }
}
