// A plain stand-in for CefSharp (the Chromium renderer): the global Cef entry points. It starts no
// Chromium process; it records that it was initialised and keeps the cookies set through it.
namespace CefSharp
{
    public static class Cef
    {
        private static readonly ICookieManager cookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            if (IsInitialized)
            {
                return false;
            }
            IsInitialized = settings != null;
            return IsInitialized;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return cookieManager;
        }
    }
}
