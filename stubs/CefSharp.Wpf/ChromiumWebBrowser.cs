// Stand-in for CefSharp.Wpf's ChromiumWebBrowser: a WPF control with the browser's settings, events and navigation; nothing renders, so setting an address completes its load at once.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp.Internals;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly List<string> history = new List<string>();
        private readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();
        private int current = -1;

        public ChromiumWebBrowser()
        {
            BackCommand = new BrowserCommand(() => Navigate(current - 1), () => current > 0);
            ForwardCommand = new BrowserCommand(() => Navigate(current + 1), () => current < history.Count - 1);
            ReloadCommand = new BrowserCommand(() => Navigate(current), () => current >= 0);
        }

#pragma warning disable CS0067 // raised by a renderer; there is none here
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public event EventHandler<LoadErrorEventArgs> LoadError;
#pragma warning restore CS0067

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public IContextMenuHandler MenuHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IWebBrowser WebBrowser => this;

        public ICommand BackCommand { get; }

        public ICommand ForwardCommand { get; }

        public ICommand ReloadCommand { get; }

        public string Address
        {
            get => current >= 0 ? history[current] : null;
            set
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(value);
                Navigate(history.Count - 1);
            }
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            // Only stored; no script can reach it here.
            jsObjects.Add(name, objectToBind);
        }

        private void Navigate(int index)
        {
            current = index;
            // Raised once, on the caller's thread, with IsLoading false; CefSharp raises it from a
            // CEF thread, true when a load starts and false when it ends.
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(new Browser(Address), false));
        }

        private class Browser : IBrowser, IFrame
        {
            public Browser(string url)
            {
                Url = url;
            }

            public IFrame MainFrame => this;

            public string Url { get; }
        }
    }
}
