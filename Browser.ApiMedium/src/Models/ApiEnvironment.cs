namespace Browser.ApiMedium.Models
{
    /// <summary>
    /// 各服务端按运行环境（RunEnvironment：DEV、TEST、TESTB、TESTC、PRE、PROD、DEMO、SIM）的地址。
    /// 环境串本身是地址（http:// 或 https:// 开头，如本机的服务端替身）时，各服务端都用该地址。
    /// </summary>
    public static class ApiEnvironment
    {
        public static string ToCspAPIUrl(string environmentString) => ToUrl(environmentString, "csp");

        public static string ToObnelixAPIUrl(string environmentString) => ToUrl(environmentString, "obnelix");

        public static string ToYcAPIUrl(string environmentString) => ToUrl(environmentString, "yc");

        /// <summary>
        /// 未知环境返回空串；DEMO 与 PROD 同址
        /// </summary>
        private static string ToUrl(string environmentString, string server)
        {
            if (string.IsNullOrWhiteSpace(environmentString))
            {
                return string.Empty;
            }
            environmentString = environmentString.Trim();
            if (environmentString.StartsWith("http://") || environmentString.StartsWith("https://"))
            {
                return environmentString.TrimEnd('/');
            }
            switch (environmentString.ToUpper())
            {
                case "DEV":
                case "TEST":
                case "TESTB":
                case "TESTC":
                case "PRE":
                case "SIM":
                    return "https://" + server + environmentString.ToLower() + ".platform.example";
                case "PROD":
                case "DEMO":
                    return "https://" + server + ".platform.example";
            }
            return string.Empty;
        }
    }
}
