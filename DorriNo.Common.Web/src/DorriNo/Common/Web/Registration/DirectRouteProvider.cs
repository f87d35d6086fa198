/*
 * A Web API route provider that builds attribute routes only for controllers in one given
 * assembly.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;

namespace DorriNo.Common.Web.Registration
{
    /// <summary>
    /// Attribute routes only of the given assembly's controllers.
    /// </summary>
    public class DirectRouteProvider : DefaultDirectRouteProvider
    {
        private readonly Assembly assembly;

        public DirectRouteProvider(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public override IReadOnlyList<RouteEntry> GetDirectRoutes(HttpControllerDescriptor controllerDescriptor, IReadOnlyList<HttpActionDescriptor> actionDescriptors, IInlineConstraintResolver constraintResolver)
        {
            // Compares the controller type's assembly by reference. A controller from any other
            // assembly gets an empty route list, so its attribute routes are never registered even
            // though it is loaded.
            if (controllerDescriptor.ControllerType.Assembly != assembly)
            {
                return new RouteEntry[0];
            }

            return base.GetDirectRoutes(controllerDescriptor, actionDescriptors, constraintResolver);
        }
    }
}
