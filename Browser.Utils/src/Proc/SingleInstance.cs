using System.Threading;

namespace Browser.Utils.Proc
{
    /// <summary>
    /// 单实例：用命名互斥量保证同名程序只运行一个
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex mutex;

        /// <summary>
        /// 创建互斥量，本进程是第一个实例时返回 true
        /// </summary>
        public static bool CreateMutex(string name)
        {
            mutex = new Mutex(true, name, out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                mutex = null;
            }
            return createdNew;
        }

        /// <summary>
        /// 释放互斥量
        /// </summary>
        public static void ReleaseMutex()
        {
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
                mutex = null;
            }
        }
    }
}
