using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Browser.Models.ApiModels
{
    /// <summary>
    /// 一条埋点日志
    /// </summary>
    public class LogRecord
    {
        public string seq { get; set; }
        public string logType { get; set; }
        public string logTime { get; set; }
        public string content { get; set; }

        /// <summary>
        /// 待上传的日志：没有传入日志时由 logType、content 组成一条；重传时 JSON 内容加上 IsReSend 标记
        /// </summary>
        public static List<LogRecord> ForUpload(LogRecordTypeCode logType, string content, List<LogRecord> logs, bool isReSend)
        {
            if (null == logs)
            {
                logs = new List<LogRecord>()
                {
                    new LogRecord{seq= Guid.NewGuid().ToString("N"), logTime=DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), logType=logType?.Code, content=content}
                };
            }
            if (isReSend)
            {
                logs.ForEach(x =>
                {
                    try
                    {
                        JObject json = JObject.Parse(x.content.Trim());
                        x.content = "{\"IsReSend\":true," + x.content.Trim().Substring(1);
                    }
                    catch { }
                });
            }
            return logs;
        }
    }
}
