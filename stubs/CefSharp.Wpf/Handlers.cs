// Stand-in for the CefSharp handler interfaces and the types they pass (the desktop host implements the handlers; without an engine nothing calls them).

namespace CefSharp
{
    /// <summary>
    /// Only Address here; CefSharp's IWebBrowser also has navigation, script and event members.
    /// </summary>
    public interface IWebBrowser
    {
        string Address { get; set; }
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IFrame
    {
        string Url { get; }
    }

    public interface IPopupFeatures { }

    public interface IWindowInfo { }

    public interface IBrowserSettings { }

    public interface IContextMenuParams { }

    public interface IRunContextMenuCallback { }

    public interface IDownloadItemCallback { }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public class DownloadItem
    {
        public bool IsComplete { get; set; }

        public string FullPath { get; set; }

        public string MimeType { get; set; }
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow
    }

    public enum CefMenuCommand
    {
        /// <summary>
        /// Only this member; CefSharp's enum names each built-in menu command.
        /// </summary>
        NotFound = -1
    }

    public enum CefEventFlags
    {
        /// <summary>
        /// Only None; CefSharp's is a flags enum of key and mouse states.
        /// </summary>
        None = 0
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
            WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo,
            IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);

        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);

        bool DoClose(IWebBrowser browserControl, IBrowser browser);

        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters,
            CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters,
            IMenuModel model, IRunContextMenuCallback callback);
    }
}
