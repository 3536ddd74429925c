using System;
using System.Windows.Input;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 委托命令：执行 CommandAction，CanExecuteFunc 为空时总可执行
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public Action<object> CommandAction { get; set; }

        public Func<object, bool> CanExecuteFunc { get; set; }

        public DelegateCommand()
        {
        }

        public DelegateCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            CanExecuteFunc = canExecute;
            CommandAction = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return CanExecuteFunc == null || CanExecuteFunc(parameter);
        }

        public void Execute(object parameter)
        {
            CommandAction?.Invoke(parameter);
        }
    }
}
