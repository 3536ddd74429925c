using System;
using System.Diagnostics;

namespace Browser.Utils
{
    public static class FuncExcuteHelper
    {
        /// <summary>
        /// 反复执行 func 直到返回 true 或超过 ms 毫秒；返回是否成功
        /// </summary>
        public static bool WaitBool(Func<bool> func, int ms)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                if (func.Invoke())
                {
                    return true;
                }
            } while (watch.ElapsedMilliseconds <= ms);
            return false;
        }
    }
}
