/*
 * Routes links that open a new window. Addresses outside the local machine open through
 * Process.Start in the system's default handler, and loopback addresses open in a new MainWindow.
 * The other lifespan callbacks leave CefSharp's default behavior.
 */
using System;
using System.Diagnostics;
using System.Windows;
using CefSharp;

namespace DorriNo.StandaloneApp.Frontend
{
    class LifeSpanHandler : ILifeSpanHandler
    {
        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
            WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // A target that is not an absolute URI makes this constructor throw.
            var url = new Uri(targetUrl);

            if (!url.IsLoopback)
            {
                Process.Start(targetUrl);
                newBrowser = null;
                return true;
            }

            // The window is created on the WPF dispatcher thread, and its browser is returned to
            // CefSharp as the popup's browser.
            newBrowser =
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var window = new MainWindow(targetUrl);
                    window.Show();
                    return window.Browser.WebBrowser;
                });

            return true;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }
    }
}
