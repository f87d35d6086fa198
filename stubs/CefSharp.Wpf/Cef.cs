// Stand-in for CefSharp's start-up API (Cef, CefSettings, CefSharpSettings): records the settings; there is no engine to start.

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            IsInitialized = true;
            return true;
        }
    }

    public class CefSettings
    {
        public bool IgnoreCertificateErrors { get; set; }

        public bool OffScreenRenderingBestPerformance { get; private set; }

        public void SetOffScreenRenderingBestPerformanceArgs()
        {
            OffScreenRenderingBestPerformance = true;
        }
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }
}
