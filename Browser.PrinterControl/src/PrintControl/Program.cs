/*
 * Runs the print-settings window as a single instance: the first command-line argument, when
 * present, is logged and parsed as JSON into a ProcessCallArg that is handed to FrmPrintSetting. A
 * later launch that cannot take the named mutex logs the repeat and exits.
 */
using Browser.PrinterControl;
using Browser.PrinterControl.Models;
using Browser.PrinterControl.Utils;
using Newtonsoft.Json;
using System;
using System.Security.Principal;
using System.Windows.Forms;

namespace Browser.PrintControl
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (SingleInstance.CreateMutex("Browser.PrintControl20230912"))
            {
                try
                {

                    ProcessCallArg processCallArg = null;
                    // With no arguments the empty string skips parsing, so the form receives null.
                    string arg = args.Length>0?args[0]:"";
                    if (arg!=null && !string.IsNullOrEmpty(arg))
                    {
                        LogManager.WriteLogEx(LOGLEVEL.DEBUG, "入参：" + arg);
                        processCallArg = JsonConvert.DeserializeObject<ProcessCallArg>(arg);
                    }
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new FrmPrintSetting(processCallArg));
                }
                catch (Exception ex)
                {
                    // JSON parse errors and exceptions escaping the form's message loop end here
                    // and are only logged.
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "程序异常=>" + ex.Message + ex.StackTrace);
                }
            }
            else
            {
                //释放锁资源
                SingleInstance.ReleaseMutex();
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "打印控件重复启动...");
                // A duplicate launch still exits with code 0.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 判断当前应用程序是否是以管理员权限运行
        /// </summary>
        public static bool IsAdmin()
        {
            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // True only when the current Windows identity belongs to the built-in Administrators
            // role.
            bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);
            return hasAdministrativeRight;
        }
    }
}
