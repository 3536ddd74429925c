/*
 * Starts the capture form after setting up logging for unhandled exceptions, checking that the
 * first argument matches a fixed token, and copying name=value settings from the second argument
 * onto CallParms. Every path ends in Environment.Exit: 0 on a normal end or a refused start, and
 * -1 after a logged exception.
 */
using System;
using System.Windows.Forms;

namespace ScreenCaptureTool
{
    static class Program
    {
        [STAThread]
        static void Main(string[] Args)
        {
            try
            {
                // This must run before any control is created, or WinForms throws. CatchException
                // sends UI-thread exceptions to ThreadException instead of the default error
                // dialog.
                System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                System.Windows.Forms.Application.ThreadException += Application_ThreadException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;


                CallParms oCallParms = new CallParms();
                // Without the exact token, the process exits quietly with code 0 before any window
                // appears.
                if ((Args == null) || (Args.Length == 0) || (Args[0] != "CysaliaCall20230206"))
                {
                    Environment.Exit(0);
                    return;
                }

                ReadCallParms(oCallParms, Args);

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.Run(new FrmCapture(oCallParms));

                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                LogManager.Error("主线程异常", ex);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// 第二个参数（URL 编码的 Name=Value&amp;...）按属性名写入 CallParms
        /// </summary>
        internal static void ReadCallParms(CallParms oCallParms, string[] Args)
        {
            try
            {
                if (Args.Length > 1)
                {
                    // The whole argument is decoded before it is split, so an encoded & or =
                    // inside a value also acts as a separator. For example, A=x&B=true sets A from
                    // "x" (as an enum or a string) and sets B to the bool true.
                    foreach (var x in System.Web.HttpUtility.UrlDecode(Args[1]).Split('&'))
                    {
                        var sx = x.Split('=');
                        // An unknown name leaves p null, and a pair without '=' has no sx[1].
                        // Either case throws, and the empty catch then ends the loop, keeping the
                        // pairs already applied.
                        System.Reflection.PropertyInfo p = oCallParms.GetType().GetProperty(sx[0]);
                        if (p.PropertyType.BaseType == typeof(System.Enum))
                            p.SetValue(oCallParms, Enum.Parse(p.PropertyType, sx[1]), null);
                        else if(p.PropertyType == typeof(Boolean))
                            p.SetValue(oCallParms, Boolean.Parse(sx[1]), null);
                        else
                            p.SetValue(oCallParms, sx[1], null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogManager.Error("CurrentDomain_UnhandledException", e.ExceptionObject as Exception);
            Environment.Exit(-1);
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            LogManager.Error("Application_ThreadException", e.Exception);
            Environment.Exit(-1);
        }
    }
}
