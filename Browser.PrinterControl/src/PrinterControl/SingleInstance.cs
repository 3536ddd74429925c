using System.Threading;

namespace Browser.PrinterControl
{
    /// <summary>
    /// 单实例：以命名互斥量保证只有一个打印控件在运行
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex mutex;
        private static bool owned;

        /// <summary>
        /// 创建命名互斥量，本进程首个取得时返回true
        /// </summary>
        public static bool CreateMutex(string name)
        {
            mutex = new Mutex(true, name, out owned);
            return owned;
        }

        /// <summary>
        /// 释放互斥量（仅本进程持有时释放）
        /// </summary>
        public static void ReleaseMutex()
        {
            if (mutex == null) return;
            if (owned)
            {
                mutex.ReleaseMutex();
                owned = false;
            }
            mutex.Close();
            mutex = null;
        }
    }
}
