namespace DorriNo.Common.Web.Exceptions
{
    /// <summary>
    /// An application error of the web services (007's library controller aliases
    /// System.ApplicationException because of this name).
    /// </summary>
    public class ApplicationException : System.Exception
    {
    }
}
