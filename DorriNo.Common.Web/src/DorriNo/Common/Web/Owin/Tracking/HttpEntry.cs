namespace DorriNo.Common.Web.Owin.Tracking
{
    /// <summary>
    /// One tracked HTTP exchange, the record an IHttpTrackingStore keeps.
    /// </summary>
    public class HttpEntry
    {
    }
}
