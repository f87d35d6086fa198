/*
 * Hosts the embedded browser in a ribbon window and points it at the frontend served on localhost
 * at the configured web port. The constructor wires the browser's handlers for context menus,
 * popups, downloads, console and error logging, and load state. It also exposes this window to
 * page script as "mainWindow", so the page can open the system report dialog. A finished load with
 * a non-empty address closes the splash screen, and closing the application's main window asks for
 * confirmation first.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting.Channels;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp;
using CefSharp.Internals;
using DorriNo.StandaloneApp.Backend.Services;
using log4net;

namespace DorriNo.StandaloneApp.Frontend
{
    using System.Windows;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using Properties;
    using SystemReport;

    public partial class MainWindow : Fluent.RibbonWindow
    {
        private readonly ILog log;

        public MainWindow()
        {
            InitializeComponent();

            Browser.MenuHandler = new NoContextMenuHandler();
            Browser.ConsoleMessage += BrowserOnConsoleMessage;
            Browser.LoadError += BrowserOnLoadError;
            Browser.LifeSpanHandler = new LifeSpanHandler();
            Browser.LoadingStateChanged += BrowserOnLoadingStateChanged;
            Browser.DownloadHandler = new DownloadHandler();

            // Set before RegisterJsObject, which uses this legacy binding mode.
            CefSharpSettings.LegacyJavascriptBindingEnabled = true;
            Browser.RegisterJsObject("mainWindow", this);

            // Popup windows made through the other constructor replace this address with their
            // target.
            Browser.Address = $@"http://localhost:{AppSettings.WebPort}/";

            SystemReportCommand = new RelayCommand(ViewSystemReportDialog);
            this.DataContext = this;

            log = LogManager.GetLogger(typeof(MainWindow));
        }

        public void ViewSystemReportDialog()
        {
            // Queued on the dispatcher, so the call returns at once and the dialog is built on the
            // UI thread, whichever thread calls it, including calls from page script.
            Dispatcher.BeginInvoke(
                (Action)(() => DialogHelper.ShowDialog<SystemReportViewModel, SystemReportWindow>(this)));
        }


        public ICommand BackCommand => Browser.BackCommand;

        public ICommand ForwardCommand => Browser.ForwardCommand;

        public ICommand ReloadCommand => Browser.ReloadCommand;

        public ICommand SystemReportCommand { get; }

        private void BrowserOnLoadingStateChanged(object sender,
            LoadingStateChangedEventArgs loadingStateChangedEventArgs)
        {
            var address = loadingStateChangedEventArgs.Browser.MainFrame.Url;
            log.Debug($"Address: {address} IsLoading: {loadingStateChangedEventArgs.IsLoading}");
            // Runs after every completed load, not just the first, and in popup windows too, so
            // CloseSplash is called repeatedly.
            if (!string.IsNullOrWhiteSpace(address) && !loadingStateChangedEventArgs.IsLoading)
            {
                var app = (App) Application.Current;
                app.CloseSplash();
            }
        }

        public MainWindow(string targetUrl) : this()
        {
            Browser.Address = targetUrl;
        }

        private void BrowserOnLoadError(object sender, LoadErrorEventArgs args)
        {
            log.Error($"Load Error {args.ErrorCode} {args.ErrorText}, URL: {args.FailedUrl}");
        }

        private void BrowserOnConsoleMessage(object sender, ConsoleMessageEventArgs args)
        {
            log.Debug($"Browser {args.Source}({args.Line}): {args.Message}");
        }

        private void Grid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops WPF from opening a context menu over the grid.
            e.Handled = true;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Only the application's main window asks; popup windows close without a prompt, and
            // Cancel keeps the window open.
            if (Application.Current?.MainWindow != null && Application.Current.MainWindow.Equals(this))
            {
                var result = MessageBox.Show(this,
                    string.Format(Properties.Resources.Do_you_really_want_to_close_X, "Lab Dashboard Suite")
                    + Environment.NewLine
                    + Environment.NewLine
                    + Properties.Resources.All_unsaved_changes_will_be_lost
                    + Environment.NewLine
                    + Properties.Resources.Devices_will_not_be_able_to_connect_or_process_any_pending_commands,
                    string.Format(Properties.Resources.Close_X, "Lab Dashboard Suite"),
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning);

                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }
    }

    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Set from outside. SystemReportViewModel uses it to own its progress dialog and closes it
        /// when done, so it must be set before Execute runs.
        /// </summary>
        public Window Window;
    }
}
