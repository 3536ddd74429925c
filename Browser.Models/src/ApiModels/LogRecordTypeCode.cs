namespace Browser.Models.ApiModels
{
    /// <summary>
    /// 埋点日志类型（上传时作为 logType）
    /// </summary>
    public class LogRecordTypeCode
    {
        /// <summary>
        /// 应用程序崩溃
        /// </summary>
        public static readonly LogRecordTypeCode ApplicationCrashCode = new LogRecordTypeCode("BROWSER_APPLICATION_CRASH", "应用程序崩溃");
        /// <summary>
        /// 菜单点击次数
        /// </summary>
        public static readonly LogRecordTypeCode MenuClickTimesCode = new LogRecordTypeCode("BROWSER_MENU_CLICK_TIMES", "菜单点击次数");

        public string Code { get; }
        public string Name { get; }

        public LogRecordTypeCode(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public override string ToString() => Code;
    }
}
