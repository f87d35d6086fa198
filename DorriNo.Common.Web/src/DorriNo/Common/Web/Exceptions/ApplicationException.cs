namespace DorriNo.Common.Web.Exceptions
{
    /// <summary>
    /// An application error of the web services (WebAppGatewayApi's library controller aliases
    /// System.ApplicationException because of this name).
    /// </summary>
    public class ApplicationException : System.Exception
    {
    }
}
