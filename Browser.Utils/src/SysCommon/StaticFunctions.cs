using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Browser.Utils.SysCommon
{
    public static class StaticFunctions
    {
        /// <summary>
        /// 点击日志上报（代码，内容），由主程序挂接
        /// </summary>
        public static Action<int, string> WriteClickLogToServer;

        /// <summary>
        /// 把按钮图片换成主程序资源里的 png
        /// </summary>
        public static void ChangeButtonImage(string png, Image image)
        {
            image.Source = new BitmapImage(new Uri(@"pack://application:,,,/Browser.TaxBrowser;component/Resources/" + png));
        }

        /// <summary>
        /// 执行 func，超时（ms）或 cancel 返回 true 时不再等待，返回 null
        /// </summary>
        public static object WaitTimeOutContinue(Func<object> func, Func<bool> cancel, int ms = 3000)
        {
            var task = Task.Run(func);
            var start = DateTime.Now;
            while (!task.Wait(50))
            {
                if ((DateTime.Now - start).TotalMilliseconds >= ms || (cancel?.Invoke() ?? false))
                {
                    return null;
                }
            }
            return task.Result;
        }
    }
}
