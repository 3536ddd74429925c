using System;

namespace Browser.Utils
{
    /// <summary>
    /// 带一个数据的事件参数
    /// </summary>
    public class ServiceEventArgs<T> : EventArgs
    {
        public T Data { get; }

        public ServiceEventArgs(T data)
        {
            Data = data;
        }
    }
}
