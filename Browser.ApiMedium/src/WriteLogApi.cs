/*
 * Every log call is sent either to YCLogHelper, when serverType is BFIP, or to CyroriaLogHelper
 * otherwise, so OPEN uses the same helper as CYRORIA. Each method returns right after the BFIP
 * call, so exactly one helper runs per call. Immediate, waiting and re-send forms exist, and the
 * first two take either an MdLogContent or a plain string.
 */
using Browser.Models.ApiModels;
using Browser.SapApi;
using Browser.YCApi;

namespace Browser.ApiMedium
{
    /// <summary>
    /// Sends activity logs to the log helper of the selected server family. Every overload defaults
    /// to CYRORIA when serverType is not given.
    /// </summary>
    public static class WriteLogApi
    {
        /// <summary>
        /// 上传录入日志，会自动获取请求主体
        /// </summary>
        /// <param name="logType">记录类型</param>
        /// <param name="content">记录信息</param>
        public static void WriteLogToServer(this ApiForCall api, LogRecordTypeCode logType, Browser.Models.MdLogContent content, ServerType serverType = ServerType.CYRORIA)
        {
            // The MdLogContent and string overloads differ only in the content type handed to the
            // helper; logType passes through unchanged.
            if (serverType == ServerType.BFIP)
            {
                YCLogHelper.WriteLogToServer(logType, content);
                return;
            }
            CyroriaLogHelper.WriteLogToServer(logType, content);
        }

        /// <summary>
        /// 上传录入日志，会自动获取请求主体
        /// </summary>
        /// <param name="logType">记录类型</param>
        /// <param name="content">记录信息</param>
        /// <returns></returns>
        public static void WriteLogToServer(this ApiForCall api, LogRecordTypeCode logType, string content, ServerType serverType = ServerType.CYRORIA)
        {
            if (serverType == ServerType.BFIP)
            {
                YCLogHelper.WriteLogToServer(logType, content);
                return;
            }
            CyroriaLogHelper.WriteLogToServer(logType, content);
        }

        /// <summary>
        /// 上传录入日志，会自动获取请求主体
        /// </summary>
        /// <param name="logType">记录类型</param>
        /// <param name="content">记录信息</param>
        public static void WaitWriteLogToServer(this ApiForCall api, LogRecordTypeCode logType, Browser.Models.MdLogContent content, bool isWait = true, ServerType serverType = ServerType.CYRORIA)
        {
            // isWait is forwarded unchanged to whichever helper is chosen; this layer adds no
            // waiting of its own.
            if (serverType == ServerType.BFIP)
            {
                YCLogHelper.WaitWriteLogToServer(logType, content, isWait);
                return;
            }
            CyroriaLogHelper.WaitWriteLogToServer(logType, content, isWait);
        }

        /// <summary>
        /// 上传录入日志，会自动获取请求主体
        /// </summary>
        /// <param name="logType">记录类型</param>
        /// <param name="content">记录信息</param>
        public static void WaitWriteLogToServer(this ApiForCall api, LogRecordTypeCode logType, string content, bool isWait = true, ServerType serverType = ServerType.CYRORIA)
        {
            // String form of the waiting call, with the same routing and isWait forwarding as the
            // MdLogContent form above.
            if (serverType == ServerType.BFIP)
            {
                YCLogHelper.WaitWriteLogToServer(logType, content, isWait);
                return;
            }
            CyroriaLogHelper.WaitWriteLogToServer(logType, content, isWait);
        }

        /// <summary>
        /// Takes no content; it only asks the chosen helper to run its own ReWriteLogToServer.
        /// </summary>
        public static void ReWriteLogToServer(this ApiForCall api, ServerType serverType = ServerType.CYRORIA)
        {
            if (serverType == ServerType.BFIP)
            {
                YCLogHelper.ReWriteLogToServer();
                return;
            }
            CyroriaLogHelper.ReWriteLogToServer();
        }
    }
}
