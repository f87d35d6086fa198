using System;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace DorriNo.Common.Web.Registration
{
    /// <summary>
    /// Finds only the controllers of the given assembly, so a service hosted beside others in one
    /// process (the standalone app) does not expose theirs.
    /// </summary>
    public class HttpControllerTypeResolver : DefaultHttpControllerTypeResolver
    {
        public HttpControllerTypeResolver(Assembly assembly)
            : base(t => t != null && t.Assembly == assembly && t.IsClass && t.IsVisible && !t.IsAbstract
                && typeof(IHttpController).IsAssignableFrom(t)
                && t.Name.EndsWith(DefaultHttpControllerSelector.ControllerSuffix, StringComparison.OrdinalIgnoreCase))
        {
        }
    }
}
