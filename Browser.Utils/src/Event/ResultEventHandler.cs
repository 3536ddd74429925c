namespace Browser.Utils.Event
{
    /// <summary>
    /// 主要用于生成知道的泛型，with return result
    /// </summary>
    /// <typeparam name="TEventArgs"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public delegate TResult ResultEventHandler<TEventArgs, TResult>(object sender, TEventArgs e);
}
