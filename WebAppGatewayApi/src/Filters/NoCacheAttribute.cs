namespace WebAppGatewayApi.Filters
{
    /// <summary>
    /// Marks the gateway's answers as not to be cached (the common no-cache filter).
    /// </summary>
    public class NoCacheAttribute : DorriNo.Common.Web.Filters.NoCacheAttribute
    {
    }
}
