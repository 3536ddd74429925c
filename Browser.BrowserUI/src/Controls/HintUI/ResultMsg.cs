/*
 * Static entry points for short-lived message popups. Each call queues a ResultMsgWindow on the
 * active main window's dispatcher at Background priority and returns at once, and the queued
 * callback then shows the window modally. ShowEx also attaches an action to run after the window
 * closes, and the exception overload passes the exception to the window.
 */
using System;
using System.Windows;

namespace Browser.BrowserUI.Controls.HintUI
{
    public sealed class ResultMsg
    {
        /// <summary>
        /// 系统提示信息
        /// </summary>
        /// <param name="Msg">msg消息内容</param>
        /// <param name="interval">多少ms后自动关闭</param>
        /// <param name="messageType">消息类型</param>
        public static void Show(string Msg, double interval = 3000, MessageType messageType = MessageType.WARNING_MESSAGE)
        {
            BrowserData.ActiveMainWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,new Action(()=>{
                new ResultMsgWindow(Msg, interval, messageType).ShowDialog();
            }));
        }

        public static void ShowEx(string Msg,Action action, double interval = 3000, MessageType messageType = MessageType.WARNING_MESSAGE)
        {
            BrowserData.ActiveMainWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                var window = new ResultMsgWindow(Msg, interval, messageType);
                // The action runs from ResultMsgWindow.OnClosed, after the popup has closed.
                window.CloseAfterAction += action;
                window.ShowDialog();
            }));
        }

        /// <summary>
        /// 显示异常信息消息
        /// </summary>
        /// <param name="exception"></param>
        public static void Show(Exception exception)
        {
            BrowserData.ActiveMainWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                new ResultMsgWindow(exception).ShowDialog();
            }));
        }
    }
}
