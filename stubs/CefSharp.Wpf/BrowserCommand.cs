// Stand-in for the command type behind ChromiumWebBrowser's Back, Forward and Reload commands (namespace CefSharp.Internals).
using System;
using System.Windows.Input;

namespace CefSharp.Internals
{
    public class BrowserCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public BrowserCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => canExecute();

        public void Execute(object parameter) => execute();
    }
}
