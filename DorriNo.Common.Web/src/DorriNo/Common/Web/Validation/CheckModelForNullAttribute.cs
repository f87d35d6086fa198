using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace DorriNo.Common.Web.Validation
{
    /// <summary>
    /// Answers 400 when an action argument is null, e.g. a missing or unreadable body.
    /// </summary>
    public class CheckModelForNullAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var name = actionContext.ActionArguments.FirstOrDefault(a => a.Value == null).Key;

            if (name != null)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, $"The argument '{name}' cannot be null.");
            }
        }
    }
}
