// The hosting of the stand-in services (AuthorizationService, TenantService, ContentServer), linked into each.
using System;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Microsoft.Owin.Hosting;
using Owin;

namespace StandIns
{
    internal static class StandInHost
    {
        /// <summary>Serves the attribute routes of TProgram's assembly at url, JSON only.</summary>
        public static IDisposable Start<TProgram>(string url) => WebApp.Start(new StartOptions(url), app =>
        {
            var config = new HttpConfiguration();
            // Only this assembly's controllers, so it can share a process with other services.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(t =>
                t.Assembly == typeof(TProgram).Assembly && t.IsPublic && !t.IsAbstract && typeof(IHttpController).IsAssignableFrom(t)));
            config.MapHttpAttributeRoutes();
            config.Formatters.Remove(config.Formatters.XmlFormatter);
            app.UseWebApi(config);
        });
    }
}
