/*
 * Opens modal windows for the frontend. One binds a view model, resolved from a per-dialog Autofac
 * scope, to a new window; the other shows a progress window while a task runs and offers to cancel
 * it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using DorriNo.StandaloneApp.Frontend.Progress;

namespace DorriNo.StandaloneApp.Frontend
{
    static class DialogHelper
    {
        public static bool? ShowDialog<TViewModel, TWindow>(Window owner) where TViewModel : ViewModelBase where TWindow : Window, new()
        {
            using (var scope = ((App)Application.Current).RootContainer.BeginLifetimeScope("AutofacWebRequest"))
            {
                var viewModel = scope.Resolve<TViewModel>();
                viewModel.Window = new TWindow()
                {
                    DataContext = viewModel, Owner = owner
                };

                var dialogResult = viewModel.Window.ShowDialog();

                // Cleared once the modal loop ends; the scope, and everything resolved in it, is
                // disposed when the method returns.
                viewModel.Window = null;

                return dialogResult;
            }
        }

        public static bool? ShowProgress(Window owner, string text, Task task, CancellationTokenSource cts)
        {
            var window = new ProgressWindow()
            {
                Owner = owner,
                HeaderTextBlock = {Text = text}
            };
            window.CancelButton.Click += (sender, args) =>
            {
                cts.Cancel(true);
            };

            Exception exception = null;
            // The continuation records the task's AggregateException, if any, and closes the
            // window on the UI thread, which ends the ShowDialog call below.
            task.ContinueWith((t, o) => {
                exception = t.Exception;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    window.Close();
                }));
            }, null, cts.Token);
            window.ShowDialog();

            if (exception != null)
            {
                // The first inner exception is rethrown so callers see the original error; the
                // result is false once cancellation has been requested.
                throw exception.InnerException ?? exception;
            }

            return !cts.IsCancellationRequested;
        }
    }
}
