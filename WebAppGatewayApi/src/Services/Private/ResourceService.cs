/*
 * Opens resources embedded in this assembly under the WebAppGatewayApi.Resources prefix and reads
 * language-specific templates as text.
 */
using DorriNo.Common.Autofac;
using System.IO;
using System.Reflection;

namespace WebAppGatewayApi.Services.Private
{
    [SingleInstance]
    public class ResourceService : IResourceService
    {
        readonly Assembly exe;

        public ResourceService()
        {
            exe = Assembly.GetExecutingAssembly();
        }

        public Stream GetResourceStream(string name)
        {
            return exe.GetManifestResourceStream($"WebAppGatewayApi.Resources.{name}");
        }

        public string ReadResourceStream(string template, string language = "en_gb")
        {
            // Template "x.html" with the default language resolves to
            // WebAppGatewayApi.Resources.en_gb.x.html. A missing resource yields a null stream,
            // which StreamReader rejects.
            return new StreamReader(GetResourceStream($"{language}.{template}")).ReadToEnd();
        }
    }
}
