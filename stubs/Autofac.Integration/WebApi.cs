// Stand-in for Autofac.WebApi2: controller registration and the Web API dependency resolver.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using Autofac.Builder;
using Autofac.Core.Lifetime;
using Autofac.Features.Scanning;

namespace Autofac.Integration.WebApi
{
    public static class RegistrationExtensions
    {
        /// <summary>Registers every concrete ...Controller of the assemblies, one instance per request.</summary>
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterApiControllers(this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IHttpController).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller"))
                .InstancePerRequest();
        }
    }

    /// <summary>
    /// Services come from the container; each request scope is a child scope tagged
    /// "AutofacWebRequest", unless UseAutofacWebApi handed Web API the OWIN request's scope.
    /// </summary>
    public class AutofacWebApiDependencyResolver : IDependencyResolver
    {
        private readonly ILifetimeScope container;
        private readonly AutofacWebApiDependencyScope root;

        public AutofacWebApiDependencyResolver(ILifetimeScope container)
        {
            this.container = container;
            root = new AutofacWebApiDependencyScope(container, false);
        }

        public object GetService(System.Type serviceType) => root.GetService(serviceType);

        public IEnumerable<object> GetServices(System.Type serviceType) => root.GetServices(serviceType);

        public IDependencyScope BeginScope()
        {
            return new AutofacWebApiDependencyScope(container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag), true);
        }

        /// <summary>
        /// Does nothing in this stub. Autofac's resolver disposes its root dependency scope here,
        /// and with it the container it was given.
        /// </summary>
        public void Dispose() { }
    }

    internal class AutofacWebApiDependencyScope : IDependencyScope
    {
        private readonly ILifetimeScope scope;
        private readonly bool owned;

        public AutofacWebApiDependencyScope(ILifetimeScope scope, bool owned)
        {
            this.scope = scope;
            this.owned = owned;
        }

        public object GetService(System.Type serviceType) => scope.ResolveOptional(serviceType);

        public IEnumerable<object> GetServices(System.Type serviceType)
        {
            return scope.IsRegistered(serviceType)
                ? (IEnumerable<object>)scope.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))
                : Enumerable.Empty<object>();
        }

        public void Dispose()
        {
            if (owned)
            {
                scope.Dispose();
            }
        }
    }
}
