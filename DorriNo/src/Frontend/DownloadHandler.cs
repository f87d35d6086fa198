using CefSharp;
using System.Diagnostics;

namespace DorriNo.StandaloneApp.Frontend
{
    /// <summary>
    /// Class to handle resource downloading in our browser
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        /// <summary>
        /// Invoked before a file is downloaded
        /// </summary>
        void IDownloadHandler.OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {            
            // RTF files are saved without a prompt; every other file shows the save dialog.
            callback.Continue("", showDialog:!IsRtf(downloadItem));
        }

        /// <summary>
        /// Called when we download a file
        /// </summary>
        void IDownloadHandler.OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // Updates arrive repeatedly while downloading; act only on the completed file.
            if (!downloadItem.IsComplete)
            {
                return;
            }

            if (IsRtf(downloadItem))
            {
                // Opens the file with its associated application.
                Process.Start(downloadItem.FullPath);
                return;
            }
            
            ExplorerUtils.SelectFile(downloadItem.FullPath);
        }        

        private static bool IsRtf(DownloadItem downloadItem)
        {
            // Exact match, so a MIME type with parameters or different casing is not treated as
            // RTF.
            return downloadItem.MimeType == "application/rtf";
        }
    }
}
