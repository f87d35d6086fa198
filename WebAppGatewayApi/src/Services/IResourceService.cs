/*
 * Opens named resource streams and reads templates, using "en_gb" as the default language.
 */
using System.IO;

namespace WebAppGatewayApi.Services
{
    public interface IResourceService
    {
        Stream GetResourceStream( string name );
        string ReadResourceStream( string template, string language = "en_gb" );
    }
}
