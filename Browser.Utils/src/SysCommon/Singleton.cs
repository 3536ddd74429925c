namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// 单例
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static readonly object LockHelper = new object();
        private static T instance;

        public static T getInstance()
        {
            if (instance == null)
            {
                lock (LockHelper)
                {
                    if (instance == null)
                    {
                        instance = new T();
                    }
                }
            }
            return instance;
        }
    }
}
