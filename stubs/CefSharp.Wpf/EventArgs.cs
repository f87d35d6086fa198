// Stand-in for the CefSharp browser event arguments the desktop host reads.
using System;

namespace CefSharp
{
    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }

        public bool IsLoading { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// An int here; CefSharp types this as its CefErrorCode enum.
        /// </summary>
        public int ErrorCode { get; set; }

        public string ErrorText { get; set; }

        public string FailedUrl { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Source { get; set; }

        public int Line { get; set; }

        public string Message { get; set; }
    }
}
