/*
 * Keeps the base addresses for the YC, CSP and OBNELIX backends and the active server type in
 * static state, fills them in InitUrl from configured values or an environment-string mapping, and
 * reads them back through static getters. CSP and OBNELIX addresses are stored twice, once on
 * SapAPI and once on YCApiUtil, and the two copies can hold different values. The upload method
 * reads the SapAPI CSP address at call time, so it sees whatever InitUrl last set.
 */
namespace Browser.ApiMedium
{
    public class ApiForCall
    {
        /// <summary>
        /// Created lazily on the first read of Instance and reused after that.
        /// </summary>
        private static ApiForCall instance;
        public static ApiForCall Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ApiForCall();
                }
                return instance;
            }
        }

        /// <summary>
        /// Stays CYRORIA until InitUrl receives showUIType "3".
        /// </summary>
        public static ServerType Server { get; set; } = ServerType.CYRORIA;

        public static void InitUrl(string environmentString, string showUIType)
        {
            // The configured CSP address is read first; the environment mapping is used only when
            // this is null, empty or whitespace.
            SapApi.SapAPI.CspBaseUrl = YCApi.YCApiUtil.GetEnvironmentCspAPIUrl();
            // The SAP OBNELIX address always comes from the environment mapping, while the CSP
            // address prefers the configured value.
            SapApi.SapAPI.ObnelixBaseUrl = Models.ApiEnvironment.ToObnelixAPIUrl(environmentString);
            if (string.IsNullOrWhiteSpace(SapApi.SapAPI.CspBaseUrl))
            {
                SapApi.SapAPI.CspBaseUrl = Models.ApiEnvironment.ToCspAPIUrl(environmentString);
            }
            // Any other showUIType, including null, leaves Server unchanged, so it stays CYRORIA
            // unless an earlier call set it.
            if (showUIType == "1")
            {
                Server = ServerType.CYRORIA;
            }
            else if (showUIType == "3")
            {
                Server = ServerType.BFIP;
            }
            // Each YCApiUtil address takes its configured value first and falls back to the
            // environment mapping only when that value is blank.
            YCApi.YCApiUtil.YcBaseUrl = YCApi.YCApiUtil.GetEnvironmentYcAPIUrl();
            YCApi.YCApiUtil.CspBaseUrl = YCApi.YCApiUtil.GetEnvironmentCspAPIUrl();
            YCApi.YCApiUtil.ObnelixBaseUrl = YCApi.YCApiUtil.GetEnvironmentObnelixAPIUrl();
            if (string.IsNullOrWhiteSpace(YCApi.YCApiUtil.ObnelixBaseUrl))
            {
                YCApi.YCApiUtil.ObnelixBaseUrl = Models.ApiEnvironment.ToObnelixAPIUrl(environmentString);
            }
            if (string.IsNullOrWhiteSpace(YCApi.YCApiUtil.CspBaseUrl))
            {
                YCApi.YCApiUtil.CspBaseUrl = Models.ApiEnvironment.ToCspAPIUrl(environmentString);
            }
            if (string.IsNullOrWhiteSpace(YCApi.YCApiUtil.YcBaseUrl))
            {
                YCApi.YCApiUtil.YcBaseUrl = Models.ApiEnvironment.ToYcAPIUrl(environmentString);
            }
        }
        public static string GetYcBaseUrl() => YCApi.YCApiUtil.YcBaseUrl;
        /// <summary>
        /// This can differ from YCApiUtil.ObnelixBaseUrl when a configured OBNELIX address exists.
        /// </summary>
        public static string GetObnelixBaseUrl() => SapApi.SapAPI.ObnelixBaseUrl;

        public static string GetCspBaseUrl() => SapApi.SapAPI.CspBaseUrl;
        /// <summary>
        /// Sends the file to the SapAPI CSP address as it stands now, not as it stood when the
        /// instance was created.
        /// </summary>
        public Utils.Models.BaseResult CspReImgFileUploadPost(Browser.Models.Models.UploadFileInfo fileInfo)
        {
            return SapApi.SapAPI.CspReImgFileUploadPost(SapApi.SapAPI.CspBaseUrl, fileInfo, 0);
        }
    }
}
