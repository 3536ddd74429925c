/*
 * Sends client log entries to the server and hands back to a failure cache whatever the upload
 * calls return. The object-based overloads stamp the entry with device details from
 * Device.Instance and the user's Zjjg values, serialize it to JSON, and delegate to the string
 * overloads. The string overloads call YCApiUtil and pass any non-empty returned string to
 * FailedLogCache.SendFailLogsHandler with id 0. ReWriteLogToServer reads back cached entries under
 * a lock, merges them and uploads them in one call.
 */
using Browser.Models.ApiModels;
using Browser.Utils.Extensions;
using Browser.Utils.Log;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Browser.YCApi
{
    /// <summary>
    /// 提供写日志到服务器的公共方法
    /// </summary>
    public class YCLogHelper
    {
        /// <summary>
        /// 写日志到服务器(不等待返回)
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="content"></param>
        public static void WriteLogToServer(LogRecordTypeCode logType, Models.MdLogContent content)
        {
            content.ClientIP = Device.Instance.ClientIP;
            content.Mac = Device.Instance.mac;
            content.Cpu = Device.Instance.cpu;
            content.OsVersion = Device.Instance.osVersion;
            content.Memory = Device.Instance.memory;
            content.Resolution = Device.Instance.resolution;
            content.FrameworkVersion = Device.Instance.frameworkVersion;
            content.CxzsVersion = Device.Instance.CszsVersion;
            // The null-coalescing keeps a ZjjgId or ZjjgName the caller already set and only falls
            // back to the current AppUser values when it is null.
            content.ZjjgId = content.ZjjgId ?? YCApiUtil.AppUser.ZjjgId;
            content.ZjjgName = content.ZjjgName ?? YCApiUtil.AppUser.ZjjgName;
            content.AreaCode = Device.Instance.ClientAreaCode;
            content.AreaName = Device.Instance.ClientArea;
            content.IEVersion = Device.Instance.LocalIEVersion;
            content.BrowserVersion = Device.Instance.BrowserVersion;
            WriteLogToServer(logType, content.ToJson());
        }

        /// <summary>
        /// 写日志到服务器(不等待返回)
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="content"></param>
        public static void WriteLogToServer(LogRecordTypeCode logType, string content)
        {
            // The result is a string, and only a non-empty one reaches the failure cache, so an
            // empty return means nothing further happens.
            var records = YCApiUtil.WriteLogToServer(logType, content, null, false);
            if (!records.IsEmpty())
                FailedLogCache.SendFailLogsHandler(0, ref records, false);
        }

        /// <summary>
        /// 写日志到服务器(支持等待或不等待)
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="content"></param>
        /// <param name="isWait">等待或不等待</param>
        public static void WaitWriteLogToServer(LogRecordTypeCode logType, Models.MdLogContent content, bool isWait = true)
        {
            content.ClientIP = Device.Instance.ClientIP;
            content.Mac = Device.Instance.mac;
            content.Cpu = Device.Instance.cpu;
            content.OsVersion = Device.Instance.osVersion;
            content.Memory = Device.Instance.memory;
            content.Resolution = Device.Instance.resolution;
            content.FrameworkVersion = Device.Instance.frameworkVersion;
            content.CxzsVersion = Device.Instance.CszsVersion;
            content.ZjjgId = content.ZjjgId ?? YCApiUtil.AppUser.ZjjgId;
            content.ZjjgName = content.ZjjgName ?? YCApiUtil.AppUser.ZjjgName;
            content.AreaCode = Device.Instance.ClientAreaCode;
            content.AreaName = Device.Instance.ClientArea;
            content.IEVersion = Device.Instance.LocalIEVersion;
            content.BrowserVersion = Device.Instance.BrowserVersion;
            // This overload serializes with JsonConvert directly, while the non-waiting one uses
            // the ToJson extension.
            WaitWriteLogToServer(logType, JsonConvert.SerializeObject(content), isWait);
        }

        /// <summary>
        /// 写日志到服务器(支持等待或不等待)
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="content"></param>
        /// <param name="isWait">等待或不等待</param>
        public static void WaitWriteLogToServer(LogRecordTypeCode logType, string content, bool isWait = true)
        {
            // isWait is forwarded unchanged, along with a fixed argument of 20, and the returned
            // string takes the same cache path as in the non-waiting overload.
            var records = YCApiUtil.WriteLogToServerWait(logType, content, isWait, 20);
            if (!records.IsEmpty())
                FailedLogCache.SendFailLogsHandler(0, ref records, false);
        }

        /// <summary>
        /// 重新写日志(自动执行，提供公开重试方法)
        /// </summary>
        public static void ReWriteLogToServer()
        {
            // Locking on the cache's FailLogDb object serializes retries against any other code
            // that locks the same object.
            lock (FailedLogCache.FailLogDb)
            {
                try
                {
                    // records starts empty and is passed by ref to the per-row handler calls, then
                    // is reassigned by the upload at 117.
                    var records = string.Empty;
                    var failLogs = FailedLogCache.GetUnReSendFailLogs();
                    //待重试上传的日志
                    if (failLogs != null && failLogs.Count > 0)
                    {
                        var dbLogRecords = new List<LogRecord>();
                        //更新重试时间
                        foreach (var item in failLogs)
                        {
                            // One cached row can hold several records, so for example rows of 3
                            // and 2 records produce a single upload of 5.
                            dbLogRecords.AddRange(JsonConvert.DeserializeObject<List<LogRecord>>(item.LogRecord));
                            //更新日志上传重试次数
                            FailedLogCache.SendFailLogsHandler(item.Id, ref records, true);
                        }
                        // The logged count is of individual records, not cached rows.
                        LogManager.WriteLogEx(LOGLEVEL.INFO, "需重试上传日志条数：" + dbLogRecords.Count);
                        if (dbLogRecords.Count > 0)
                        {
                            records = YCApiUtil.WriteLogToServer(null, null, dbLogRecords, true);
                            if (!records.IsEmpty())
                                FailedLogCache.SendFailLogsHandler(0, ref records, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so a row with unreadable JSON stops the
                    // batch. Handler calls already made for earlier rows are not undone.
                    LogManager.WriteException(LOGLEVEL.ERROR, "重试上传日志异常：", ex, 0);
                }
            }
        }
    }
}
