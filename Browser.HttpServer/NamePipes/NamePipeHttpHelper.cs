/*
 * Relays string requests over local named pipes to browser-process pipe servers named
 * MainServerName + "_" + serverID, and runs the thread that hosts the HTTP server. ClientPool
 * records each pipe name that Query or CheckThenQuery has been asked to reach, and QueryByAny
 * walks those names to find a server that answers. CheckThenQuery first sends a Connect probe and
 * drops the name from the pool unless the reply is "OK". Query methods report every failure as an
 * empty string rather than throwing. HttpThreadRun serves HTTP until no other process of the same
 * executable remains, then optionally clears the Chrome cache and ends the process.
 */
using System;
using Browser.BrowserUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Helpers.Http;
using Browser.Utils.NamePipe;
using Browser.Utils.SysCommon;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Browser.CoreModels.Models;
using Browser.Utils.Extensions;
using TechnologyLibrary.Encrypt;

namespace Browser.HttpServer.NamePipes
{
    public class NamePipeHttpHelper
    {
        public static string MainServerName = NamePipeServerHelper.MainServerName;

        public static string Session;
        /// <summary>
        /// Keys are full pipe names and values are always stored as null, so only the keys matter;
        /// this is the set of servers QueryByAny tries.
        /// </summary>
        private static ConcurrentDictionary<string, string> ClientPool = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// For serverID "7" the pipe is MainServerName_7; returns that server's reply, or "" if the
        /// add race is lost, the probe fails or anything throws.
        /// </summary>
        public static string CheckThenQuery(string serverID, string request)
        {
            string serverName = MainServerName + "_" + serverID;
            NamedPipeClient client = null;
            try
            {
                if (!ClientPool.ContainsKey(serverName))
                {
                    // TryAdd fails only if another thread added the same name after the
                    // ContainsKey check, in which case nothing is sent.
                    if (!ClientPool.TryAdd(serverName, null))
                    {
                        return "";
                    }
                }

                // "." addresses a pipe on the local machine.
                client = new NamedPipeClient(".", serverName);
                if (client.Query(new NamePipeRequest { RequestType = "Connect" }.ToJson()) != "OK")
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, "浏览器命名管道服务" + serverID + "已终止...访问参数：" + request.ToSimpleBase64(13));
                    // Once removed, QueryByAny skips this server until a later Query or
                    // CheckThenQuery call adds the name again.
                    ClientPool.TryRemove(serverName, out serverName);
                    return "";
                }

                // The real request travels on the same client that passed the probe.
                return client.Query(request);
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, serverID + "-CheckThenQuery：" + e.Message + e.StackTrace);
                return "";
            }
            finally
            {
                // Disposal has its own try so a failure there is logged without replacing the
                // value already chosen for return.
                try
                {
                    client?.Dispose();
                }
                catch (Exception e)
                {
                    LogManager.Error(serverID + "-CheckThenQuery释放异常", e);
                }
            }
        }

        /// <summary>
        /// Same as CheckThenQuery without the Connect probe, so an unreachable server stays in
        /// ClientPool; ConnectPipe uses it to register a server.
        /// </summary>
        public static string Query(string serverID, string request)
        {
            string serverName = MainServerName + "_" + serverID;
            NamedPipeClient client = null;
            try
            {
                if (!ClientPool.ContainsKey(serverName))
                {
                    if (!ClientPool.TryAdd(serverName, null))
                    {
                        return "";
                    }
                }

                client = new NamedPipeClient(".", serverName);
                return client.Query(request);
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, serverID + "-Query：" + e.Message + e.StackTrace);
                return "";
            }
            finally
            {
                try
                {
                    client?.Dispose();
                }
                catch (Exception e)
                {
                    LogManager.Error(serverID + "-Query释放异常", e);
                }
            }
        }

        /// <summary>
        /// Tries servers in the dictionary's enumeration order and returns the first non-empty
        /// reply, or "" if none answers; ConcurrentDictionary enumeration tolerates CheckThenQuery
        /// removing entries mid-loop.
        /// </summary>
        public static string QueryByAny(string request)
        {
            string id = "";
            try
            {
                if (ClientPool != null)
                {
                    foreach (var kp in ClientPool)
                    {
                        // Recovers the id from the key, e.g. "MainServerName_7" gives "7".
                        id = kp.Key.Replace(MainServerName + "_", "");
                        string result = CheckThenQuery(id, request);
                        if (!result.IsEmpty()) return result;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, id + "-QueryByAny：" + e.Message + e.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// Blocks for the life of the application and ends with Environment.Exit, including after a
        /// startup exception.
        /// </summary>
        public static void HttpThreadRun()
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, "启动Http服务：" + Process.GetCurrentProcess().Id);
            try
            {
                HttpServerHelper.Run(BrowserData.AppSettings.Url, BrowserData.AppSettings.Port, new NamePipeBrowserAction());
                while (true)
                {
                    // E.g. C:\app\Browser.exe becomes Browser.exe, then Browser, because
                    // GetProcessesByName expects the name without extension.
                    string exeName = Process.GetCurrentProcess().MainModule.FileName;
                    exeName = exeName.Substring((exeName.LastIndexOf("\\") + 1));
                    var processes = Process.GetProcessesByName(exeName.Substring(0, exeName.LastIndexOf(".")));
                    // A count of 1 means only this process is left, so the browsers it served have
                    // all closed.
                    if (processes.Length == 1)
                    {
                        HttpServerHelper.Stop();
                        LogManager.WriteLogEx(LOGLEVEL.INFO, "浏览器已全部关闭");
                        break;
                    }

                    // Polls every 100 ms.
                    Thread.Sleep(100);
                }

                // The cache is kept only when the Chrome section's UseCache value is exactly "1".
                if (IniManager.GetStringValue(BrowserData.ExeConfigPath, "Chrome", "UseCache", "") != "1")
                {
                    BrowserEnv.DeleteChromeCache();
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, $"Http服务{BrowserData.AppSettings.Port}启动异常：" + ex.Message + ex.StackTrace);
            }

            Environment.Exit(0);
        }
    }
}
