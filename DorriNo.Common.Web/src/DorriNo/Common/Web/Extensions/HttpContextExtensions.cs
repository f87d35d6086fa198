/*
 * Resolves a service of type T from the request's Web API dependency scope and casts it to T.
 */
using System.Web.Http;
using System.Net.Http;
using System.Web.Http.Controllers;

namespace DorriNo.Common.Web.Extensions {
    public static class HttpContextExtensions {
        public static T Resolve<T>(this HttpActionContext htpHttpActionContext) {
            return (T)htpHttpActionContext.Request.GetDependencyScope().GetService(typeof(T));
        }
    }
}
